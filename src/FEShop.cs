using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shop screen ("Shop" in the history). The scene holds a tree of ShopItem nodes: the home area
/// at the root, with the bikes, stunts and other areas below it. An area shows its visible child
/// items; buying goes through FEShopAreYouSure, which spends through FEInfoBar and unlocks the item.
/// </summary>
public class FEShop : MonoBehaviour
{
	public enum ShopAreas
	{
		Home,
		Bikes,
		Stunts,
		Max
	}

	public delegate void NeededPurchasedDelegate(object userData);

	/// <summary>
	/// A request to open the shop on some area with the items the player needs; neededCallback runs
	/// when one of them is bought, cantAfford when one is too dear (false: it dealt with it).
	/// </summary>
	public class OpenShopData
	{
		public delegate bool CantAffordNeededItemDelegate(ShopItem item);

		public ShopAreas root = ShopAreas.Home;
		public UIUser user;
		public TFBikeDefinition bike;
		public List<ShopItem> needed = new List<ShopItem>();
		public List<OpenShopPart> parts;
		public TFStunts.StuntDef stunt;
		public bool orThisEnabled;
		// The question answer that means "go to the shop".
		public int answer = 2;
		public System.Action callOnOpen;
		public NeededPurchasedDelegate neededCallback;
		public object neededUserData;
		public CantAffordNeededItemDelegate cantAfford;
	}

	public class OpenShopPart
	{
		public TFBikeDefinition.BikePart part;
		public int level;
		public bool betterAllowed;
	}

	public ShopItem homeArea;
	public ShopItemBikesArea bikesArea;
	public ShopItem stuntsArea;
	public ShopItem iapArea;
	// The list that shows the current area's items, one a page; the page in view is the current item.
	public TFPages pages;

	public List<ShopItem> items = new List<ShopItem>();
	public ShopItem currentItem;

	public static System.Action onIAPClosed;

	static FEShop instance;
	static ShopAreas shopRoot = ShopAreas.Home;
	static OpenShopData openData;
	static IAPItem.Areas openIAPArea = IAPItem.Areas.None;
	static bool moreNeeded;

	ShopItem currentArea;
	ShopItem nextArea;
	Stack<ShopItem> previousAreas = new Stack<ShopItem>();
	bool showing;
	ShopItem buying;

	static FEShop Shop
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(FEShop)) as FEShop;
			}
			// The bike items are made from the bike definitions the first time they are needed.
			ShopItemBike.CreateBikeItems(instance.bikesArea.transform);
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
		pages.setScrollPosEvent += OnSetScrollPos;
	}

	public static void GoToShop(OpenShopData data)
	{
		openData = data;
		shopRoot = data.root;
		openIAPArea = IAPItem.Areas.None;
		if (Shop.showing)
		{
			Shop.OnEnter();
		}
		else
		{
			UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("Shop", 0.0f, 0.5f);
		}
	}

	/// <summary>
	/// Question callback: only the answer the data names as "go" opens the shop.
	/// </summary>
	public static void GoToShop(int answer, object userData)
	{
		OpenShopData data = userData as OpenShopData;
		if (data != null && answer == data.answer)
		{
			GoToShop(data);
		}
	}

	public static void OpenIAPShop(IAPItem.Areas area)
	{
		openIAPArea = area;
		if (Shop.showing)
		{
			if (Shop.currentArea != Shop.iapArea)
			{
				Shop.previousAreas.Push(Shop.currentArea);
			}
			Shop.ShowIAPArea();
		}
		else
		{
			UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("Shop", 0.0f, 0.5f);
		}
	}

	public static void SetShopRoot(ShopAreas area)
	{
		shopRoot = area;
		openData = null;
		openIAPArea = IAPItem.Areas.None;
	}

	public static ShopItem GetBike(int id)
	{
		return Shop.bikesArea.FindBike(id);
	}

	public static List<ShopItem> GetTierBikes(int tier)
	{
		return Shop.bikesArea.FindTierBikes(tier);
	}

	public static ShopItem GetStunt(TFStunts.StuntDef def)
	{
		foreach (ShopItemStunt item in Shop.stuntsArea.GetComponentsInChildren<ShopItemStunt>(true))
		{
			if (def.rotation != TFBikeRotation.RotationType.none ? item.rotation == def.rotation : (item.stunt == def.stunt && item.stuntStage == def.stage))
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Number of items the player can afford now, for the shop button badges.
	/// </summary>
	public static int GetNumForBadge()
	{
		return Shop.homeArea.GetNumForBadge();
	}

	/// <summary>
	/// Tells the player once when a new most expensive item becomes affordable, and offers the shop.
	/// </summary>
	public static void ConsiderPurchasePrompt()
	{
		ShopItem item = Shop.homeArea.FindMostExpensiveItemWeCanBuy(null);
		if (item == null)
		{
			return;
		}
		string suggested = item.uniqueID + item.CurrentCost;
		if (TDPlayerPrefs.GetString("SuggestedPurchase", string.Empty) == suggested)
		{
			return;
		}
		TDPlayerPrefs.SetString("SuggestedPurchase", suggested);
		UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(item.SuggestPurchaseString(), Language.Get("Cancel"), Language.Get("Ok"), SuggestedPurchaseAnswer, item, true, item.GetSuggestCharacter());
	}

	static void SuggestedPurchaseAnswer(int answer, object userData)
	{
		ShopItem item = userData as ShopItem;
		OpenShopData data = new OpenShopData();
		data.root = (item is ShopItemBike || item is ShopItemBikePart) ? ShopAreas.Bikes : (item is ShopItemStunt ? ShopAreas.Stunts : ShopAreas.Home);
		data.needed.Add(item);
		GoToShop(answer, data);
	}

	/// <summary>
	/// Called after a needed item was bought when the level still needs more: the shop stays and
	/// shows what is needed now.
	/// </summary>
	public static void SetMoreNeeded()
	{
		moreNeeded = true;
		if (Shop.showing)
		{
			Shop.ShowNeeded();
		}
	}

	void OnEnter()
	{
		showing = true;
		ShopItemBike.CreateBikeItems(bikesArea.transform);
		previousAreas.Clear();
		SetArea(GetArea(shopRoot));
		if (openData != null)
		{
			ShowNeeded();
			if (openData.callOnOpen != null)
			{
				openData.callOnOpen();
			}
		}
		if (openIAPArea != IAPItem.Areas.None)
		{
			ShowIAPArea();
		}
	}

	void OnLeave()
	{
		showing = false;
	}

	void OnBack(UIUser user)
	{
		if (previousAreas.Count > 0)
		{
			bool leavingIAP = currentArea == iapArea;
			SetArea(previousAreas.Pop());
			if (leavingIAP)
			{
				IAPClosed();
			}
			return;
		}
		UtilsMonoSingleton<UtilsHistory>.Instance.GoBack(0.0f, 0.5f);
		if (currentArea == iapArea)
		{
			IAPClosed();
		}
	}

	static void IAPClosed()
	{
		openIAPArea = IAPItem.Areas.None;
		if (onIAPClosed != null)
		{
			System.Action closed = onIAPClosed;
			onIAPClosed = null;
			closed();
		}
	}

	ShopItem GetArea(ShopAreas area)
	{
		switch (area)
		{
		case ShopAreas.Bikes:
			return bikesArea;
		case ShopAreas.Stunts:
			return stuntsArea;
		}
		return homeArea;
	}

	void SetArea(ShopItem area)
	{
		if (currentArea != null && currentItem != null)
		{
			currentArea.LeaveArea(currentItem);
		}
		currentArea = area;
		currentItem = null;
		ItemsUpdated();
		area.EnterArea();
		if (items.Count > 0)
		{
			pages.SetScrollPos(area.FindFirstHighlight(this, 0));
		}
	}

	/// <summary>
	/// Scrolls to the needed bike or stunt, or opens the current bike's upgrades on the first needed
	/// part level.
	/// </summary>
	void ShowNeeded()
	{
		if (openData.parts != null && openData.parts.Count > 0)
		{
			ShopItemBike bikeItem = GetBike(TFBikeManager.Instance.CurrentBike.id) as ShopItemBike;
			if (currentArea != bikeItem)
			{
				SetNextArea(bikeItem);
				GoToNextArea();
			}
			foreach (ShopItemBikePart part in bikeItem.parts)
			{
				if (part.definition == openData.parts[0].part)
				{
					part.showLevel = openData.parts[0].level;
					part.UpdateState();
					pages.SetScrollPos(items.IndexOf(part));
				}
			}
		}
		else
		{
			// The bike the request names (the owned or first one of a tier), else the first need.
			ShopItem wanted = openData.bike != null ? GetBike(openData.bike.id) : (openData.needed != null && openData.needed.Count > 0 ? openData.needed[0] : null);
			if (wanted != null && items.Contains(wanted))
			{
				pages.SetScrollPos(items.IndexOf(wanted));
			}
		}
	}

	void ShowIAPArea()
	{
		List<Transform> old = new List<Transform>();
		foreach (Transform child in iapArea.transform)
		{
			old.Add(child);
		}
		foreach (Transform child in old)
		{
			child.parent = null;
			Destroy(child.gameObject);
		}
		foreach (IAPItem iap in UtilsMonoSceneSingleton<IAPItems>.Instance.validated)
		{
			if (iap.Area == openIAPArea && iap.IsAvailiable())
			{
				ShopItem item = new GameObject(iap.id, typeof(ShopItem)).GetComponent<ShopItem>();
				item.transform.parent = iapArea.transform;
				item.item = iap;
				item.uniqueID = iap.id;
				item.cashCost = iap.price;
				item.consumable = iap.Consumable;
				item.sortvalue = iap.SortValue;
				item.bitmap = iap.bitmap;
				item.overlay = iap.overlay;
				item.Title = iap.name;
				item.Description = iap.description;
			}
		}
		SetArea(iapArea);
	}

	public void SetNextArea(ShopItemBike bike)
	{
		nextArea = bike;
	}

	public void GoToNextArea()
	{
		if (nextArea != null)
		{
			previousAreas.Push(currentArea);
			ShopItem area = nextArea;
			nextArea = null;
			SetArea(area);
		}
	}

	public ShopItem GetItem(int index)
	{
		return items[index];
	}

	/// <summary>
	/// Rebuilds the list of the current area's visible items in sort order, its pages showing them,
	/// keeping the selection in view.
	/// </summary>
	public void ItemsUpdated()
	{
		items.Clear();
		foreach (Transform child in currentArea.transform)
		{
			ShopItem item = child.GetComponent<ShopItem>();
			if (item != null && child.gameObject.activeSelf && item.ShouldBeVisible())
			{
				items.Add(item);
			}
		}
		items.Sort();
		pages.numPages = items.Count;
		pages.ResendOnSetUpPage();
		if (items.Contains(currentItem))
		{
			pages.SetScrollPos(items.IndexOf(currentItem));
		}
		else
		{
			currentItem = null;
		}
	}

	/// <summary>
	/// The item on the page the list is scrolled or dragged to becomes the current one.
	/// </summary>
	void OnSetScrollPos(TFPages pages, float pos)
	{
		currentItem = items.Count > 0 ? items[Mathf.RoundToInt(pos)] : null;
	}

	/// <summary>
	/// The buy/use button: an owned or free item is used, a priced one bought, a cash one goes to
	/// the store.
	/// </summary>
	void OnBuy(UIUser user)
	{
		ShopItem item = currentItem;
		buying = item;
		if (item.item != null)
		{
			item.item.Purchase(IAPPurchased);
		}
		else if (item.GetType() == typeof(ShopItem) || item is ShopItemBikesArea)
		{
			// A plain node is an area of the shop: its items are shown.
			previousAreas.Push(currentArea);
			SetArea(item);
		}
		else if (item.CurrentCost <= 0 && item.CurrentCost2 <= 0)
		{
			item.SendMessage("SelectedInShop", this, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			if (openData != null && openData.cantAfford != null && IsNeeded(item) && !CanAfford(item) && !openData.cantAfford(item))
			{
				return;
			}
			if (item.RequireConfirmation())
			{
				UtilsMonoSceneSingleton<FEShopAreYouSure>.Instance.Ask(item, Bought);
			}
			else
			{
				Bought(FEShopAreYouSure.Purchase(item));
			}
		}
	}

	void IAPPurchased(bool success, string message, IAPItem iap)
	{
		ItemsUpdated();
	}

	static bool CanAfford(ShopItem item)
	{
		return (item.CurrentCost > 0 && item.CurrentCost <= FEInfoBar.Instance.Coins) || (item.CurrentCost2 > 0 && item.CurrentCost2 <= FEInfoBar.Instance.Coins2);
	}

	bool IsNeeded(ShopItem item)
	{
		if (openData.needed != null && openData.needed.Contains(item))
		{
			return true;
		}
		ShopItemBikePart part = item as ShopItemBikePart;
		if (part != null && openData.parts != null)
		{
			foreach (OpenShopPart needed in openData.parts)
			{
				if (needed.part == part.definition)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A bought item is put to use at once (a bike becomes current, a part is fitted); a needed one
	/// then tells whoever opened the shop.
	/// </summary>
	void Bought(bool bought)
	{
		if (!bought)
		{
			return;
		}
		ShopItem item = buying;
		item.SendMessage("SelectedInShop", this, SendMessageOptions.DontRequireReceiver);
		ShopItemBike.UpdateBikeItems();
		ItemsUpdated();
		if (openData != null && IsNeeded(item))
		{
			OpenShopData data = openData;
			moreNeeded = false;
			if (data.neededCallback != null)
			{
				data.neededCallback(data.neededUserData);
			}
			if (!moreNeeded && openData == data)
			{
				openData = null;
			}
		}
	}
}
