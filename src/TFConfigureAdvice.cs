/*
 * Stores the inspector settings for advice dialogs. Each entry picks a dialog type, a speaking
 * character, comment indices with optional replacement text, and whether to go to the shop. It can
 * be limited by a check on the player's current bike.
 */
using UnityEngine;

public class TFConfigureAdvice : MonoBehaviour
{
	[System.Serializable]
	public class AdviceConfiguration
	{
		public enum BikeTests
		{
			None,
			MopedNoUpgrade,
			MopedPremiumNoUpgrade
		};
		
		public FEAdviceDlg.DlgType type;
		
		public FEQuestion.Characters character = FEQuestion.Characters.Mechanic;

		public int firstComment;
		public string replacement1stComment = string.Empty;
		
		public int subsequentComments;
		public string replacement2ndComment = string.Empty;
		
		public bool goToShop = true;

		public BikeTests bikeTest;
		
		/// <summary>
		/// Reads the current bike from the scene's TFBikeManager. MopedNoUpgrade passes only when
		/// the bike id is 0, and MopedPremiumNoUpgrade only when it is 5. Both then also need
		/// CheckBikeNotUpgraded to pass, and unknown values pass.
		/// </summary>
		public bool BikeOk()
		{
			switch (bikeTest)
			{
				case BikeTests.None:
					return true;
				case BikeTests.MopedNoUpgrade:
					if (UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id == 0)
						return CheckBikeNotUpgraded(UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike);
					return false;
				case BikeTests.MopedPremiumNoUpgrade:
					if (UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id == 5)
						return CheckBikeNotUpgraded(UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike);
					return false;
				default:
					return true;
			}
		}
		/// <summary>
		/// Stops at the first part whose IsFitted(bike, 0) is false and returns false. A bike with
		/// an empty parts list passes.
		/// </summary>
		public bool CheckBikeNotUpgraded(TFBikeDefinition bike)
		{
			foreach (var part in bike.parts)
			{
				if (!part.IsFitted(bike, 0))
					return false;
			}
			return true;
		}
	}
	
	public AdviceConfiguration[] adviceConfigs;
}
