// Shared by the plug-in stand-ins: one call for tests to put every plug-in back as a fresh device
// has it (logged out, no accounts, no products, nothing logged, no answers pending). The events the
// game subscribed stay, as in a running process.
public static class SdkStandIns
{
	public static void ResetForTest()
	{
		SdkCallbacks.ClearPending();
		FacebookAndroid.Reset();
		EtceteraAndroid.Reset();
		PlayGameServices.Reset();
		AGSClient.Reset();
		ChartboostAndroid.Reset();
		Heyzap.Reset();
		FlurryAndroid.Reset();
		FuseAPI.Reset();
		Unibiller.Reset();
	}
}
