// Stands in for Unibill (Unibiller, UnibillState, PurchasableItem). There is no store here and
// billing always answers unpaid: Initialise reports the products a test added with
// AddProductForTest (none by default), a purchase raises onPurchaseFailed and a restore restores
// nothing, unless a test marked the product bought with MarkBoughtForTest; then its purchase
// completes through onPurchaseComplete, and a restore gives it back (a consumable is used up by its
// purchase and never restored, as stores do). Answers come on the next frame.
using System;
using System.Collections.Generic;

public enum UnibillState
{
	SUCCESS,
	CRITICAL_ERROR
}

public class PurchasableItem
{
	public string Id { get; private set; }
	public string localizedTitle { get; private set; }
	public string localizedDescription { get; private set; }
	public string localizedPriceString { get; private set; }

	internal PurchasableItem(string id, string title, string description, string price)
	{
		Id = id;
		localizedTitle = title;
		localizedDescription = description;
		localizedPriceString = price;
	}
}

public static class Unibiller
{
	static readonly List<PurchasableItem> products = new List<PurchasableItem>();
	static readonly HashSet<string> bought = new HashSet<string>();
	static readonly HashSet<string> consumables = new HashSet<string>();
	static bool initialised;

	/// <summary>Ids of the products whose purchase was started, in order, for tests to read.</summary>
	public static readonly List<string> PurchasesStarted = new List<string>();

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<bool> onTransactionsRestored;

	/// <summary>Test only: a product of the store's inventory.</summary>
	public static void AddProductForTest(string id, string title, string description, string price, bool consumable = false)
	{
		products.Add(new PurchasableItem(id, title, description, price));
		if (consumable)
			consumables.Add(id);
	}

	/// <summary>Test only: the account has paid for this product (a store id as given to
	/// AddProductForTest).</summary>
	public static void MarkBoughtForTest(string id)
	{
		bought.Add(id);
	}

	internal static void Reset()
	{
		products.Clear();
		bought.Clear();
		consumables.Clear();
		initialised = false;
		PurchasesStarted.Clear();
	}

	public static PurchasableItem[] AllPurchasableItems
	{
		get { return initialised ? products.ToArray() : new PurchasableItem[0]; }
	}

	public static void Initialise()
	{
		initialised = true;
		SdkCallbacks.Later(() => { if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS); });
	}

	public static void initiatePurchase(PurchasableItem item)
	{
		PurchasesStarted.Add(item.Id);
		bool paid = initialised && bought.Contains(item.Id);
		if (paid && consumables.Contains(item.Id))
			bought.Remove(item.Id);
		SdkCallbacks.Later(() =>
		{
			Action<PurchasableItem> e = paid ? onPurchaseComplete : onPurchaseFailed;
			if (e != null) e(item);
		});
	}

	public static void restoreTransactions()
	{
		List<PurchasableItem> restored = initialised ? products.FindAll(p => bought.Contains(p.Id) && !consumables.Contains(p.Id)) : new List<PurchasableItem>();
		bool ok = initialised;
		SdkCallbacks.Later(() =>
		{
			foreach (PurchasableItem p in restored)
				if (onPurchaseComplete != null) onPurchaseComplete(p);
			if (onTransactionsRestored != null) onTransactionsRestored(ok);
		});
	}
}
