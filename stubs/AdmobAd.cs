// Stand-in for the ad network's plug-in: there is no network, so ads are only announced.
public class AdmobAd {
	static readonly AdmobAd instance = new AdmobAd();

	public static AdmobAd Instance() {
		return instance;
	}

	public void ShowInterstitialAd() {
		System.Console.WriteLine("[ad] An interstitial ad is shown.");
	}

	public void LoadInterstitialAd(bool show) {
	}
}
