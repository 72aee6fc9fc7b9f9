/*
 * Restores earlier purchases when the button is released. It shows a waiting dialog, records
 * metrics and asks Unibiller to restore. The result, delivered through IAPItems' static action,
 * closes the dialog, and ClosedQn then shows the outcome with an Ok button. The subscription added
 * in Start is removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class IAPRestorePurchases : MonoBehaviour
{
	void Start ()
	{
		IAPItems.unibillerOnTransactionsRestored += RestoreFinished;
	}
	
	void OnDestroy()
	{
		IAPItems.unibillerOnTransactionsRestored -= RestoreFinished;
	}
	
	void OnRelease(UIUser user)
	{
		UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(Language.Get("RestoringPurchases"), null, ClosedQn, null);
		
		TFMetrics.StartRestore();
		
		Unibiller.restoreTransactions();
	}
	
	IEnumerator DummyRestore()
	{
		yield return new WaitForSeconds(5.0f);
		RestoreFailed("You're not on an iPhone");
	}
	
	void RestoreFinished(bool success)
	{
		if (success == true)
		{
			RestoreSuccess();
		}
		else
		{
			RestoreFailed(Language.Get("RestoringFailed"));
		}
	}
	
	void RestoreFailed(string message)
	{
		// The message is passed as userData, so ClosedQn shows it once the dialog has closed.
		UtilsMonoSceneSingleton<FEQuestion>.Instance.Close(ClosedQn, message);
	}
	
	void RestoreSuccess()
	{
		UtilsMonoSceneSingleton<FEQuestion>.Instance.Close(ClosedQn, Language.Get("RestoringComplete"));
		TFMetrics.FinishRestore();
	}
	
	void ClosedQn(int Answer, object userData)
	{
		if (userData != null)
		{
			string message = userData as string;
			if (message != null)
			{
				UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(message, Language.Get("Ok"), null, null);
			}
		}
	}
}
