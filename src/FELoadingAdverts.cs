/*
 * Picks one advert for the loading screen from a fixed list and shows it. It rotates through the
 * list starting after the one shown last and stores that choice. The currentAdvert field is the
 * shared state: IsShowing reads it, and Close clears it when the advert's button callback ends it.
 */
using System.Linq;
using UnityEngine;

public class FELoadingAdverts : MonoBehaviour
{
    public FELoadingAdvert[] adverts;

    private FELoadingAdvert currentAdvert;

    private bool initialized;

    /// <summary>
    /// Only acts while an advert is current. The advert receives the press state, plus Close as the
    /// callback to run when it finishes.
    /// </summary>
    private void OnButton(UIUser user)
    {
        if (currentAdvert != null)
        {
            currentAdvert.ButtonPressed(user.Pressed, new System.Action(Close));
        }
    }

    private void Close()
    {
        Debug.Log("FELoadingAdverts Close");

        currentAdvert = null;

        // If they came from a game then drop back into that, otherwise go back to main menu...
        if (UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader != FELoadingScreen.Loaders.MainMenu)
        {
            UtilsHistory.Instance.GoTo("EndlessPrerace", 0.0f, 0.5f);
        }
        else
        {
            Object[] mainMenu = FindObjectsOfType(typeof(FEMainMenuScreen));
            if (mainMenu != null && mainMenu.Length > 0)
            {
                FEMainMenuScreen mm = mainMenu[0] as FEMainMenuScreen;
                mm.FinishOnLoaded();
            }
        }
    }

    public bool Show(bool doShow = true)
    {
        if (!initialized)
        {
            initialized = true;
            for (int i = 0; i < adverts.Length; i++)
            {
                adverts[i].Init();
            }
        }

		// Start from the thing we showed last...
		int lastViewed = TDPlayerPrefs.GetInt("LastLoadingAdvertShown", 0) + 1;
		
        // An empty tank restarts the rotation at the first advert instead of the one after the
        // last shown.
        if (FEInfoBar.GetPetrol() == 0)
        {
            lastViewed = 0;
        }
		
        for (int i = 0; i < adverts.Length; i++)
        {
			// Each advert is tried at most once, wrapping round. With three adverts and 1 stored
			// as last shown, lastViewed is 2 and the order is 2, 0, 1.
			int index = (i + lastViewed) % adverts.Length;
            currentAdvert = adverts[index];
            if (currentAdvert.CanShow())
            {
                if (doShow)
				{
					TDPlayerPrefs.SetInt("LastLoadingAdvertShown", index);
                    currentAdvert.Show();
				}
				else
				{
                    // With doShow false this is only a probe: it reports that an advert could
                    // show, without showing it or storing the rotation.
                    currentAdvert = null;
				}
                return true;
            }
        }
        currentAdvert = null;
        return false;
    }
    
    public bool IsShowing()
    {
        return currentAdvert != null;
    }

    public void Interact()
    {
        // Needs a current advert; MainMenuLoaded checks IsShowing before calling this.
        currentAdvert.Interact();
    }
}
