/*
 * Shop entries that unlock either a bike rotation (when rotation is not none) or a stunt at a
 * given stage, with TFStunts holding all state. Purchase availability is gated by TFStunts unless
 * stunt is max. Buying runs the base unlock (the "$" flag and any achievement) before unlocking
 * through TFStunts.
 */
using UnityEngine;

public class ShopItemStunt : ShopItem {
	
	public TFStunts.Stunts stunt = default(TFStunts.Stunts);
	public TFBikeRotation.RotationType rotation = default(TFBikeRotation.RotationType);
	public int stuntStage = 0;
	
	public override bool IsAvailableToPurchase() {
		// A stunt of max skips the check, so such an entry is purchasable whenever it is locked.
		if (stunt != TFStunts.Stunts.max && !TFStunts.IsStuntAvailableForPurchase(stunt, stuntStage)) {
			return false;
		}
		return true;
	}
	
	public override bool IsUnlocked() {
		if (rotation != TFBikeRotation.RotationType.none) {
			return TFStunts.IsRotationUnlocked(rotation);
		}
		return TFStunts.IsStuntUnlocked(stunt, stuntStage);
	}
	
	public override void Unlock() {
		base.Unlock();
		// A rotation item (stunt left at max) unlocks the rotation that IsUnlocked reads.
		if (rotation != TFBikeRotation.RotationType.none) {
			TFStunts.UnlockRotation(rotation);
			return;
		}
		// Stage 1 is unlocked in every stunt purchase; a higher stage is unlocked in addition to
		// stage 1, not instead of it.
		TFStunts.UnlockStunt(stunt, 1);
		if (stuntStage > 1) {
			TFStunts.UnlockStunt(stunt, stuntStage);
		}
	}
	
	public override string SuggestPurchaseString() {
        return string.Format(Language.Get("NowAffordStunt"), GetConfirmText());
	}
	
	public override FEQuestion.Characters GetSuggestCharacter() {
		return FEQuestion.Characters.Coach;
	}
	
	public override string GetConfirmMessage(bool or) {
		if (or) {
			return Language.Get("UnlockForOr");
		}
		return Language.Get("UnlockFor");
	}

}
