using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parses item IDs and provider specific data to provide information about the item that is needed to be known throughout the game.
/// </summary>
[System.Serializable]
public class IAPItem
{
	public string id;

	/// <summary>
	/// ID used on Android store
	/// </summary>
	public string androidID;

	/// <summary>
	/// ID used in AppleStore
	/// </summary>
	public string storeID;

	/// <summary>
	/// Set from id provided through constructor
	/// </summary>
	public bool valid;

	/// <summary>
	/// Only prefix supported at the moment
	/// </summary>
	public static string idPrefix = "SD";

	/// <summary>
	/// Areas of the store the item can be in
	/// </summary>
	public enum Areas
	{
		None,
		Petrol,
		Coins,
		PowerUps,
		Hidden,
		Coins2,
	}; // Hidden area used by tests

	/// <summary>
	/// Component items to fill up an area and group items to buy collections of items
	/// </summary>
	public enum Items
	{
		None,
		Coins,
		Petrol,
		CoinDoubler,
		PetrolDouble,
		PetrolPipeline,
		FreePetrol,
		SponsorCoins,
		OfferWall,
		WatchVideo,
		PowerUp,
		AllStunts,
		PetrolAdvert,
		InfiniteFuel,
		NoAdverts,
		Coins2,
		RefillTank,
		NumItems,
	};

	/// <summary>
	/// A callback for when a purchase/award is complete
	/// </summary>
	public delegate void PurchaseCompleteDelegate( bool success, string message, IAPItem item );

	/// <summary>
	/// User readable name
	/// </summary>
	public string name;

	/// <summary>
	/// User readable desc
	/// </summary>
	public string description;

	/// <summary>
	/// Price in form "$2" only used local to app if provider is not set up.  Don't localise - display only
	/// </summary>
	public string price;

	/// <summary>
	/// Where in the IAP menu this element will be positioned
	/// </summary>
	public int sorting;

	public int coins2;

	/// <summary>
	/// The icon for this pickup
	/// </summary>
	public TDBitmap bitmap;
	public TDBitmap overlay;

	public bool local;

	public int expectedReward; 

	public int disableAdvertDays;

	private PurchaseCompleteDelegate purchaseCompleteEvent;
	private Advertising.AdvertTypes sponsorAdvertType;

	private static System.Collections.Generic.Dictionary<string, int> db;
	private static System.Collections.Generic.Dictionary<string, int> dc;

	/// <summary>
	/// Constructor - usually by id passed in from store provider
	/// </summary>
	public IAPItem( string id, string androidID )
	{
		this.id = id;

		storeID = id;
		this.androidID = androidID;
		// Ids shorter than 25 characters or not starting with the idPrefix letters are left
		// invalid and skip all parsing, so every property that slices the id checks valid first;
		// Area, Item and the overlay fields read fixed positions up to index 24.
		valid = ( id != null && id.Length >= 25 && id[ 0 ] == 'S' && id[ 1 ] == 'D' );
		if( !valid )
		{
			return;
		}

		SetUpBitmaps();

		{
			// Character 17 is a single decimal sort digit, so '3' gives sorting 30; '0' leaves
			// sorting at 0 so SortValue falls back to ordering by item kind. A server value
			// "Sort"+id overrides either.
			if( id[ 17 ] != '0' )
			{
				sorting = ( id[ 17 ] - '0' ) * 10;
			}
			sorting = ServerStats.GetInt( "Sort" + id, sorting );
		}
	}

	private static Advertising.AdvertTypes[] sponsorAdvertTypes = new[]
	{
		Advertising.AdvertTypes.V4VC,
		Advertising.AdvertTypes.OfferWall,
		Advertising.AdvertTypes.MoreApps,
		Advertising.AdvertTypes.FullScreen,
		Advertising.AdvertTypes.FeaturedOffer
	};

	public string GetAndroidID()
	{
		if( androidID != null && androidID.Length > 0 )
		{
			return androidID;
		}
		return id.ToLower();
	}

	public bool Consumable
	{
		get
		{
			Items item = this.Item;
			return ( item == Items.Petrol || item == Items.RefillTank || item == Items.Coins || item == Items.Coins2 );
		}
	}

	public Areas Area
	{
		get
		{
			if( !valid )
			{
				return Areas.None;
			}

			switch( id[ 2 ] )
			{
			case 'P':
				return Areas.Petrol;

			case 'C':
				return Areas.Coins;

			case 'K':
				return Areas.Coins2;

			case 'U':
				return Areas.PowerUps;

			case 'H':
				return Areas.Hidden;
			}
			return Areas.None;
		}
	}

	public Items Item
	{
		get
		{
			if( !valid )
			{
				return Items.None;
			}

			// Characters 3-4 are the item kind in hex, so "0F" gives 15 (Coins2); values at or
			// past NumItems map to None. Reordering the Items enum changes what every existing id
			// means.
			int item = Convert.ToInt32( id.Substring( 3, 2 ), 16 );
			if( item >= 0 && item < (int)Items.NumItems )
			{
				return (Items)item;
			}

			return Items.None;
		}
	}

	public Vector2 OverlayPos
	{
		get
		{
			if( !valid )
			{
				return new Vector2( 0.5f, 0.5f );
			}

			// Characters 11-12 and 13-14 are hex offsets centred on 127, so "7F" gives 0.5
			// (centre) and each step of 100 moves one full unit.
			float x = ( Convert.ToInt32( id.Substring( 11, 2 ), 16 ) - 127.0f ) / 100.0f + 0.5f;
			float y = ( Convert.ToInt32( id.Substring( 13, 2 ), 16 ) - 127.0f ) / 100.0f + 0.5f;
			return new Vector2( x, y );
		}
	}

	public float OverlayScale
	{
		get
		{
			if( !valid )
			{
				return 1.0f;
			}

			// This reads the same characters 11-12 as the overlay x position, so x and scale are
			// coupled: "7F" (127) gives scale 1.0 and x 0.5.
			float scale = ( Convert.ToInt32( id.Substring( 11, 2 ), 16 ) - 27.0f ) / 100.0f;
			return scale;
		}
	}

	public int OfferLength
	{
		get
		{
			// Only ids of at least 31 characters carry an offer length in characters 29-30; -1
			// means the item is not a timed offer, which IsAvailiable treats as always available.
			if( !valid || id.Length < 31 )
			{
				return -1;
			}

			// Hex hours, so "18" gives 24 hours, returned as 86400 seconds. A server value
			// id+"Hours" overrides the encoded hours; 0 makes the offer neither timed nor
			// available.
			int hours = Convert.ToInt32( id.Substring( 29, 2 ), 16 );
			hours = ServerStats.GetInt( id + "Hours", hours );
			return hours * 3600;
		}
	}

	public string OverlayTextID
	{
		get
		{
			// This uses the 28-character bound, not valid, and reads characters 25-26 as the text
			// tag.
			if( id.Length < 28 )
			{
				return String.Empty;
			}

			return id.Substring( 25, 2 ).ToUpper();
		}
	}
	public string OverlayText
	{
		get
		{
			// A zero text scale comes from characters 27-28 being "1B" (27), which turns the
			// overlay text off.
			if( OverlayTextScale == 0.0f )
			{
				return string.Empty;
			}
			string tag = OverlayTextID;
			string text = null;
			// Text is looked up from the remote game configuration, per language first, then
			// without language, then from the local language table; the result can still be null
			// if none has it.
			if( FuseProvider.connected )
			{
				text = FuseAPI.GetGameConfigurationValue( "OfferOverlay_" + tag + "_" + Language.CurrentLanguage().ToString() );
				if( text == null || text.Length == 0 )
				{
					text = FuseAPI.GetGameConfigurationValue( "OfferOverlay_" + tag );
				}
			}
			if( text == null || text.Length == 0 )
			{
				if( Language.Has( "OfferOverlay_" + tag ) )
				{
					text = Language.Get( "OfferOverlay_" + tag );
				}
			}


			return text;
		}
	}
	public float OverlayTextScale
	{
		get
		{
			if( !valid || id.Length < 29 )
			{
				return 1.0f;
			}

			// Same encoding as OverlayScale but from characters 27-28, so "7F" gives 1.0.
			float scale = ( Convert.ToInt32( id.Substring( 27, 2 ), 16 ) - 27.0f ) / 100.0f;
			return scale;
		}
	}

	public int NumDrumsOfPetrol()
	{
		int drums = 0;
		if( this.Item == Items.Petrol )
		{
			// Petrol drum counts are keyed by the whole id after the prefix, so any change to
			// another field of a petrol id drops it to 0 drums and NumItems falls back to the raw
			// quantity field.
			string className = this.id.ToUpper().Substring( 2 );
			switch( className )
			{
			case "P02A160007F7F6400000032":
				drums = 1;
				break;
			case "P02A1D0007F7F6400000064":
				drums = 2;
				break;
			case "P02A170007F7F6400000096":
				drums = 3;
				break;
			case "P02A1C0007F7F6400000190":
				drums = 6;
				break;
			case "P02A1E0007F7F64000001F4":
				drums = 10;
				break;
			case "P02A180007F7F64000003E8":
				drums = 20;
				break;
			case "P02A190007F7F6400001388":
				// The pipeline pack reads its drum count from the server, with 100 as the default.
				drums = ServerStats.GetInt("PipelineNumDrums",100);
				break;
			}
		}
		return drums;
	}

	public int NumItems
	{
		get
		{
			if( !valid )
			{
				return 0;
			}

			int numDrums = NumDrumsOfPetrol();
			if( numDrums > 0 )
			{
				// Each drum is worth a server-set amount, 30 by default, so the 3-drum pack gives
				// 90.
				return numDrums * ServerStats.GetInt( "PetrolPerDrum", 30 );
			}

			// Coins2 packs return fixed amounts by exact id instead of the encoded quantity; the
			// trailing comments give the coin figure and bonus each pack is sold as.
			if( Item == Items.Coins2 )
			{
				string className = this.id.ToUpper().Substring( 2 );
				switch( className )
				{
				case "K0FA210007F7F640000001C": // 1000 (25%)
					return 25;
				case "K0FA220007F7F640000003E": // 2500 (20%)
					return 60;
				case "K0FA230007F7F640000009C": // 6000 (10%)
					return 150;
				case "K0FA240007F7F6400000177": // 15000 (5%)
					return 375;
				}
			}

			// Characters 19-24 hold the quantity as six hex digits, so "000032" gives 50.
			int numCollectable = Convert.ToInt32( id.Substring( 19, 6 ), 16 );
			if( this.Item == Items.PowerUp )
			{
				// For power-ups the first of those digits is the power-up kind (see Powerup), so
				// masking to the lower five digits leaves only the count.
				numCollectable &= 0xfffff;
			}

			return numCollectable;
		}
	}

	public TFPowerUpBase.powerUpType Powerup
	{
		get
		{
			if( !valid || Item != Items.PowerUp )
			{
				return TFPowerUpBase.powerUpType.max;
			}
			int num = Convert.ToInt32( id.Substring( 19, 1 ), 16 );
			// Kinds above 4 are clamped to 4 so a bad digit cannot cast to a value past the
			// power-up enum.
			if( num > 4 )
			{
				num = 4;
			}
			return (TFPowerUpBase.powerUpType)num;
		}
	}
	public string StampMessage
	{
		get
		{
			if( OfferLength > 0 )
			{
				return Language.Get( "OnceOnlyOffer" );
			}
			return string.Empty;
		}
	}

	public int SortValue
	{
		get
		{
			if( sorting == 0 )
			{
				// With no sort value, lower item kinds get higher values: Coins (1) gives 9,
				// PowerUp (10) gives 0.
				return 10 - (int)Item;
			}
			return sorting;
		}
	}

	public bool ValidID( string ID )
	{
		return ( ID[ 0 ] == 'S' && ID[ 1 ] == 'D' && ID.Length == 23 );  //Make sure it's one of ours with generic first two letters and is the right length
	}

	/// <summary>
	/// Set up the icon and overlay using texture ID given through store provider.  Defaults to reasonable place holders.
	/// </summary>
	private TDBitmap GetBitmap( string id )
	{
		TDBitmap bitmap = null;

		// Texture ids are three characters: 'A' then atlas file then tile name; '0' means no
		// image.
		switch( id[ 0 ] )
		{
		case 'A': // an atlas element
			// A1D
			// A = atlas
			// 1 = file to open
			// D = particular tile to get
			TDAtlas atlas = UnityEngine.Resources.Load( "InAppPurchase/" + id[ 1 ].ToString(), typeof( TDAtlas ) ) as TDAtlas;
			if( atlas != null )
			{
				bitmap = atlas.Find( id[ 2 ].ToString() );
			}
			// A missing atlas or tile falls back to tile "1" of atlas "1", so an unknown atlas id
			// still shows an icon.
			if( bitmap == null )
			{
				// set the default
				atlas = UnityEngine.Resources.Load( "InAppPurchase/1", typeof( TDAtlas ) ) as TDAtlas;
				if( atlas != null )
				{
					bitmap = atlas.Find( "1" );
				}
			}

			break;
		case '0': // no asset from vending machine
			break;
		default:
			Debug.LogError( "IUnknown texture ID " + id );
			break;
		}
		return bitmap;
	}

	public void SetUpBitmaps()
	{
		// Characters 5-7 are the icon and 8-10 the overlay texture id.
		bitmap = GetBitmap( id.Substring( 5, 3 ) );
		overlay = GetBitmap( id.Substring( 8, 3 ) );
	}

	public bool Owned
	{
		get
		{
			return IAPItems.IsOwned( Item, Powerup );
		}
	}


	/// <summary>
	/// Called when the sponsorship advert either us a real advert or a video.
	/// We move onto the next geo group here (for the next one after this one).
	/// </summary>
	private void SponsorNeedsOfferWallComplete( int answer, object userData )
	{
		// The advert type was chosen in Purchase before the question was shown; the sponsor
		// rotation only moves on after it is shown, so the next sponsorship uses the next type.
		UtilsMonoSingleton<Advertising>.Instance.Show( sponsorAdvertType, "SponsorCoins" );

		if( IsSponsorAwarded() )
		{
			UtilsMonoSceneSingleton<FEInfoBar>.Instance.SetupBonusProvider( UtilsMonoSingleton<Advertising>.Instance.showingProvider );
		}
		MoveSponsorOntoNextAdvertType();

		if( purchaseCompleteEvent != null )
		{
			purchaseCompleteEvent.Invoke( true, string.Empty, this );
			purchaseCompleteEvent = null;
		}
	}

	/// <summary>
	/// Moves the sponsor onto the next advert type.
	/// </summary>
	private void MoveSponsorOntoNextAdvertType()
	{
		// The default of Length-1 makes the first advance wrap to 0, so a fresh install starts at
		// the first type.
		int currenttype = TDPlayerPrefs.GetInt( "SponsorshipOfferType", sponsorAdvertTypes.Length - 1 );
		currenttype++;
		if( currenttype >= sponsorAdvertTypes.Length )
		{
			currenttype = 0;
		}
		TDPlayerPrefs.SetInt( "SponsorshipOfferType", currenttype );
	}

	/// <summary>
	/// Gets the current sponsor advert type, ensuring it is valid.
	/// </summary>
	private Advertising.AdvertTypes GetCurrentSponsorAdvertType()
	{
		// Set an initial advert type
		if( TDPlayerPrefs.GetInt( "SponsorshipOfferType", -1 ) == -1 )
		{
			MoveSponsorOntoNextAdvertType();
		}

		int currenttype;
		string serverstatname;
		int potentialresponse;
		int addifnotconfigured;
		// Let's ensure the one we are offering is right and is availiable within the server config settings.
		while( true )
		{
			currenttype = TDPlayerPrefs.GetInt( "SponsorshipOfferType", 0 );
			serverstatname = "SponsorshipUses_" + sponsorAdvertTypes[ currenttype ].ToString();
			// The first type (V4VC) is enabled unless the server sets its uses to 0; the others
			// need a non-zero server value. If the server sets all of them to 0 this loop never
			// ends.
			addifnotconfigured = ( currenttype != 0 ) ? 0 : 1;
			potentialresponse = ServerStats.GetInt( serverstatname, addifnotconfigured );
			if( potentialresponse != 0 )
			{
				return sponsorAdvertTypes[ currenttype ]; // break out and return the ok type
			}

			MoveSponsorOntoNextAdvertType();
		}
	}

	/// <summary>
	/// Determines whether this instance requires an advert type, so we
	/// know not to apply coins straight away
	/// </summary>
	public bool IsSponsorAwarded()
	{
		return sponsorAdvertType == Advertising.AdvertTypes.FeaturedOffer || sponsorAdvertType == Advertising.AdvertTypes.OfferWall;
	}

	/// <summary>
	/// Pres tarts off all the video caching needed for the Sponsor Add.
	/// </summary>
	public static void PreCacheSponsorAdd()
	{
		// We need to have all these to show offertypes that have not been setup or have been removed via server config
		for( int i = 0; i < sponsorAdvertTypes.Length; i++ )
		{
			UtilsMonoSingleton<Advertising>.Instance.IsAvailiable( sponsorAdvertTypes[ i ], "SponsorCoins" );
		}
	}

	/// <summary>
	/// User has purchased this item - do whatever it does
	/// </summary>
	public void Purchase( PurchaseCompleteDelegate purchaseCompleteDelegate )
	{
		purchaseCompleteEvent = purchaseCompleteDelegate;
		if( local )
		{
			bool done = false;
			if( Item == Items.SponsorCoins && !IAPItems.IsOwned( Items.NoAdverts ) )
 			{ // stops with NoAdverts its a kindness to users
				if( !FEInfoBar.AdvertsDisabled() ) // and if not NoAds then dont do them itself
				{
					if( UtilsMonoSceneSingleton<FEInfoBar>.Instance.DoesSponsorshipRequireOfferWall() ) // provided sponsor option is enabled
					{
						// check the advert type for this is availiable, get the next one if not
						sponsorAdvertType = this.GetCurrentSponsorAdvertType();
						// V4VC stops the search even when not available, since in that case no
						// question is asked and the purchase falls through to LocalPurchase.
						while( sponsorAdvertType != Advertising.AdvertTypes.V4VC && !UtilsMonoSingleton<Advertising>.Instance.IsAvailiable( sponsorAdvertType, "SponsorCoins" ) )
						{
							this.MoveSponsorOntoNextAdvertType();
							sponsorAdvertType = this.GetCurrentSponsorAdvertType();
						}

						if( sponsorAdvertType != Advertising.AdvertTypes.V4VC )
						{
							int amount = UtilsMonoSceneSingleton<FEInfoBar>.Instance.GetSponsorhipAmount();
							string colouredamount = SpecialChars.MakeYellow( amount.ToString() );
							string suffix = String.Empty;

							int bonus = Mathf.RoundToInt( ServerStats.GetFloat( "SponsorshipBonusFactorfeinfo", 0 ) * amount );
							// With no bonus the "NB" message variant is used for the awarded
							// advert types, so the text does not promise a bonus.
							if( bonus <= 0 && this.IsSponsorAwarded() ) // we need this because when australian you dont get bonuses so we need a special message for them
							{
								suffix = "NB";
							}

							string message = string.Format(
							                    Language.Get( "Sponsorship_" + sponsorAdvertType.ToString() + suffix ),
							                    SpecialChars.CoinDyslexic() + colouredamount,
							                    SpecialChars.CoinDyslexic( true ) + bonus.ToString() );

							UtilsMonoSceneSingleton<FEQuestion>.Instance.Ask(
								message,
								Language.Get( "ButtonThanks" ),
								string.Empty,
								SponsorNeedsOfferWallComplete,
								null,
								true,
								FEQuestion.Characters.Sponser );


							if( this.IsSponsorAwarded() )
							{
								UtilsMonoSceneSingleton<FEInfoBar>.Instance.SetupBonus( sponsorAdvertType );
							}

							// Sponsorship coins are awarded at once, before the player answers the
							// question; the completion callback only fires from
							// SponsorNeedsOfferWallComplete.
							UtilsMonoSceneSingleton<FEInfoBar>.Instance.AwardSponsorshipCoins();
							Advertising.ClearOfferTaken();
							done = true;
						}
						else
						{
							// Advancing here means the next sponsorship tries another type after
							// this V4VC turn.
							this.MoveSponsorOntoNextAdvertType();
						}
					}
				}
			}

			if( !done )
			{
				LocalPurchase();
			}
		}
		else
		{
			UnibillerPurchase();
		}
	}

	/// <summary>
	/// Called when the sponsorship advert either us a real advert or a video.
	/// We move onto the next geo ggroup here (for the next one after this one).
	/// </summary>
	private void SponsorNeedsOnlineComplete( int answer, object userData )
	{
		if( purchaseCompleteEvent != null )
		{
			purchaseCompleteEvent.Invoke( false, string.Empty, this );
			purchaseCompleteEvent = null;
		}
	}

	private void V4VCLocalPurchase( object userData, bool success )
	{
		Debug.Log( "V4VCLocalPurchase " + success );

		LocalPurchase();
	}

	private void LocalPurchase()
	{
		PurchaseComplete( true, string.Empty );
	}

	public void RestorePurchase()
	{
		// Already-owned items are skipped, so restoring twice does not award power-ups or refills
		// again.
		if( Owned )
		{
			Debug.Log( "Already own " + id );
			return;
		}

		switch( Item )
		{
		case Items.PetrolDouble:
			PetrolBought();
			MarkAsOwned();
			UtilsMonoSceneSingleton<FEInfoBar>.Instance.RefillToTop();
			Debug.Log( "PetrolDouble restored" );
			break;
		case Items.CoinDoubler:
			FEInfoBar.DisableAdverts();
			MarkAsOwned();
			Debug.Log( "CoinDoubler restored" );
			break;
		case Items.NoAdverts:
			MarkAsOwned();
			break;
		case Items.InfiniteFuel:
			MarkAsOwned();
			UtilsMonoSceneSingleton<FEInfoBar>.Instance.UpdateBarComponentVisibility();
			break;
		case Items.PowerUp:
			UtilsMonoSceneSingleton<TFPowerUpManager>.Instance.UnLock( Powerup );
			UtilsMonoSceneSingleton<TFPowerUpManager>.Instance.RewardPowerUps( Powerup, NumItems );
			MarkAsOwned();
			Debug.Log( "Powerup " + Powerup + " restored" );
			break;
		case Items.AllStunts:
			TFStunts.UnlockAll();
			MarkAsOwned();
			Debug.Log( "AllStunts restored" );
			break;
		default:
			Debug.Log( "No need to restore consumable " + id );
			break;
		}
	}

	public void UnibillerPurchaseComplete( bool success, string message, string transactionIdentifier )
	{
		Debug.Log( "Unibiller PurchaseComplete '" + id + "'" + success + " " + message );
		PurchaseComplete( success, message );
	}

	public void UnibillerPurchase()
	{
		Debug.Log( "Unibiller Purchase" + id );

		foreach( PurchasableItem item in Unibiller.AllPurchasableItems )
		{
			// Store ids may carry a platform prefix, so only the end is matched, upper-cased
			// against the id; no match starts no purchase and the callback never fires.
			if( item.Id.ToUpper().EndsWith( id ) )
			{
				Unibiller.initiatePurchase( item );
				break;
			}
		}
	}

	public void PurchaseComplete( bool success, string message )
	{
		if( success )
		{
			RenrivanTF.PassCheckpoint( "Buy_" + id );
			
			if( !local )
			{
				// do stuff to tell server iap has been made
				FEInfoBar.DisableAdverts();
				// Only real store purchases turn off adverts and are reported as in-app purchases;
				// local items skip this.
				FuseAPI.RegisterInAppPurchase( FuseAPI.PurchaseState.PURCHASED, null, this.GetAndroidID(), string.Empty, DateTime.UtcNow, "Bought" );
			}
			
			
			FESpecialOffer.PurchaseMade( !local );
			
			// Buying a timed offer ends it at once so it is not offered again.
			if( OfferLength > 0 )
			{
				EndOffer();
			}

			switch( Item )
			{
			case Items.Coins:
				// let's note a coin purchase usually for the bonus hours.
				TFMetrics.CoinsBought( NumItems.ToString() );
				FEInfoBar.AwardCoins( NumItems );
				break;
			case Items.Coins2:
				// let's note a coin purchase usually for the bonus hours.
				TFMetrics.Coins2Bought( NumItems.ToString() );
				FEInfoBar.AwardCoins2( NumItems );
				break;
			case Items.Petrol:
				TFMetrics.PetrolBought( NumItems.ToString() );
				PetrolBought();
				UtilsMonoSceneSingleton<FEInfoBar>.Instance.AwardPetrol( NumItems );
				break;
			case Items.PetrolDouble:
				// Non-consumable items are awarded only once; a repeated success still invokes the
				// callback.
				if( !Owned )
				{
					TFMetrics.PetrolBought( "Double" );
					PetrolBought();
					MarkAsOwned();
					UtilsMonoSceneSingleton<FEInfoBar>.Instance.RefillToTop();
				}
				break;
			case Items.AllStunts:
				if( !Owned )
				{
					TFStunts.UnlockAll();
					MarkAsOwned();
					TFMetrics.BuyUnlockAllStunts();
				}
				break;
			case Items.InfiniteFuel:
				if( !Owned )
				{
					TFMetrics.PetrolBought( "Infinite" );
					PetrolBought();
					MarkAsOwned();
					UtilsMonoSceneSingleton<FEInfoBar>.Instance.UpdateBarComponentVisibility();
					UtilsMonoSceneSingleton<FEInfoBar>.Instance.RefillToTop();
				}
				break;
			case Items.NoAdverts:
				if( !Owned )
				{
					TFMetrics.LogEvent( "BuyNoAdverts", false );
					MarkAsOwned();
				}
				break;
			case Items.PowerUp:
				if( !Owned )
				{
					Debug.Log( "Powerup " + Powerup + " unlocked" );
					UtilsMonoSceneSingleton<TFPowerUpManager>.Instance.UnLock( Powerup );
					UtilsMonoSceneSingleton<TFPowerUpManager>.Instance.RewardPowerUps( Powerup, NumItems );
					TFMetrics.BuyPowerupUnlock( Powerup );
					MarkAsOwned();
				}
				else
				{
					Debug.Log( "Powerup " + Powerup + " already owned" );
				}
				break;
			default:
				if( Item == Items.FreePetrol )
				{
					// Free petrol is refused while more than 1 unit of petrol remains, and the
					// failure flows out through success and message.
					if( FEInfoBar.GetPetrol() > 1 )
					{
						message = Language.Get( "RefillCanceled" );
						success = false;
					}
					else
					{
						message = Language.Get( "TanksRefilled" );
						// The V4VC call is given a fixed item id rather than this item's id.
						UtilsMonoSingleton<Advertising>.Instance.ShowV4VC( idPrefix + "P06A160007F7F6400000014", true, 0, null, this );
						UtilsMonoSceneSingleton<FEInfoBar>.Instance.AwardFreePetrol();
						MarkAsOwned();
					}
				}
				else if( Item == Items.RefillTank )
				{
					PetrolBought();
					UtilsMonoSceneSingleton<FEInfoBar>.Instance.RefillToTop();
				}
				else if( Item == Items.SponsorCoins )
				{
					if( UtilsMonoSceneSingleton<FEInfoBar>.Instance.GetSponsorhipAmount() > 0 )
					{
						if( !IAPItems.IsOwned( Items.NoAdverts ) )
						{
							UtilsMonoSingleton<Advertising>.Instance.ShowV4VC( idPrefix + "C07A160007F7F6400000014", true, 0, null, this );
						}
						UtilsMonoSceneSingleton<FEInfoBar>.Instance.AwardSponsorshipCoins();
					}
				}
				else if( Item == Items.OfferWall )
				{
					UtilsMonoSingleton<Advertising>.Instance.Show( Advertising.AdvertTypes.OfferWall, "ShopCoinsOfferWall" );
				}
				else if( Item == Items.PetrolAdvert )
				{
					UtilsMonoSingleton<Advertising>.Instance.Show( Advertising.AdvertTypes.OfferWall, "EarnPetrolAdvertInShop" );
				}
				else if( Item == Items.WatchVideo )
				{
					if( this.Area == Areas.Petrol )
					{
						UtilsMonoSingleton<Advertising>.Instance.ShowV4VC( "EarnPetrolInShop", false, expectedReward, new Advertising.V4VCCallBack( RewardV4VC ), this );
					}
					else
					{
						UtilsMonoSingleton<Advertising>.Instance.ShowV4VC( "EarnCoinsInShop", false, expectedReward, new Advertising.V4VCCallBack( RewardV4VC ), this );
					}
				}
				else
				{
					if( Item == Items.CoinDoubler && !Owned )
					{
						TFMetrics.CoinsBought( "Double" );
					}
					MarkAsOwned();
				}
				break;
			}

			// A server value "DA_"+id overrides the item's own advert-free days; 0 or less leaves
			// adverts as they are.
			int days = ServerStats.GetInt( "DA_" + id, disableAdvertDays );
			if( days > 0 )
			{
				UtilsMonoSingleton<Advertising>.Instance.PurchaseTemporaryDisableAdverts( days );
			}
		}

		Debug.Log( "purchaseCompleteEvent " + message );
		// The callback is cleared after one call so a late second completion cannot report twice.
		if( purchaseCompleteEvent != null )
		{
			purchaseCompleteEvent.Invoke( success, message, this );
			purchaseCompleteEvent = null;
		}
	}

	private void RewardV4VC( object userData, bool success )
	{
        ThanksPressed( 1, userData );
	}

	private void ThanksPressed( int button, object userData)
	{
		if( Area == Areas.Coins )
		{
			FEInfoBar.AwardCoins( expectedReward );
		}
		else if( Area == Areas.Coins2 )
		{
			FEInfoBar.AwardCoins2( expectedReward );
		}
		else
		{
			UtilsMonoSceneSingleton<FEInfoBar>.Instance.AwardPetrol( expectedReward );
		}
	}

	private void PetrolBought()
	{
		// opened the shop to buy petrol
		TFAchievementManager.SetProgress( 18, 100f );
	}

	public void MarkAsOwned()
	{
		// Consumables are never stored as owned, so they stay purchasable.
		if( Consumable )
		{
			return;
		}

		TDPlayerPrefs.SetInt( IAPItems.GetOwnedKey( Item, Powerup ), 1 );
	}

	public bool IsAvailiable()
		{
		if( Owned )
		{
			return false;
		}

		// if it has a duration then check is has not ended
		float length = OfferLength;
		if( length > 0 )
		{
			string key = "IAPTS" + id;
			DateTime startTime;
			// A missing or unreadable start time becomes MinValue, so the elapsed time is very
			// large and the offer counts as ended.
			if( !DateTime.TryParse( TDPlayerPrefs.GetString( key, DateTime.MinValue.ToString() ), out startTime ) )
			{
				startTime = DateTime.MinValue;
			}

			// Elapsed time is measured against UtcNow, and a start time in the future (negative
			// seconds) counts as not running.
			float seconds = (float)( DateTime.UtcNow - startTime ).TotalSeconds;

			return seconds >= 0 && seconds <= length;
		}

		// Only non-timed items (-1) are available here; a timed offer with zero length is not.
		return length < 0;
	}

	public DateTime OfferEndTime()
	{
		int length = OfferLength;
		if( length > 0 )
		{
			string key = "IAPTS" + id;
			DateTime startTime;
			if( !DateTime.TryParse( TDPlayerPrefs.GetString( key, DateTime.MinValue.ToString() ), out startTime ) )
			{
				startTime = DateTime.MinValue;
			}

			float seconds = (float)( DateTime.UtcNow - startTime ).TotalSeconds;

			// if is not started yet or has ended:
			if( seconds < 0 || seconds > length )
			{
				// return min anyway
				return DateTime.MinValue;
			}
			return startTime.AddSeconds( length );
		}
		// otherwise no end time
		return DateTime.MinValue;
	}

	/// <summary>
	/// Starts the offer.  Make sure that the same offer doesn't get started again in the case of on going offers.
	/// </summary>
	/// <returns><c>true</c>, if not started already, <c>false</c> if offer has been seen.</returns>
	public bool StartOffer()
	{
		if( Owned )
		{
			return false;
		}

		// if it has a duration then check is has not ended
		int length = OfferLength;
		if( length > 0 )
		{
			string key = "IAPTS" + id;
			DateTime startTime;
			if( !DateTime.TryParse( TDPlayerPrefs.GetString( key, DateTime.MinValue.ToString() ), out startTime ) )
			{
				startTime = DateTime.MinValue;
			}
			// An offer still running keeps its start time, so reopening the shop does not extend
			// it; an ended or unstarted one restarts now. Either way true is returned for timed
			// offers.
			float seconds = (float)( DateTime.UtcNow - startTime ).TotalSeconds;

			// if is not started yet or has ended:
			if( seconds < 0 || seconds > length )
			{
				// reset the start time
				TDPlayerPrefs.SetString( "IAPTS" + id, DateTime.UtcNow.ToString() );
			}

			return true;
		}
		return false;

	}

	public void EndOffer()
	{
		int length = OfferLength;

		if( length > 0 )
		{
			// set the start time of the offer to be now - per the length of the offer plus a minute
			DateTime endTime = DateTime.UtcNow.Subtract( new TimeSpan( 0, 0, length + 60 ) );
			TDPlayerPrefs.SetString( "IAPTS" + id, endTime.ToString() );
		}
	}
}
