// Stand-in for Google Mobile Ads' BannerView: no ad is fetched; a loaded banner shows until hidden; changes are logged.
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class BannerView
	{
		readonly string _adUnitId;
		bool _shown;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			_adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			Debug.Log("AdMob: banner " + _adUnitId + " loaded");
			_shown = true;
		}

		public void Show()
		{
			if (!_shown) Debug.Log("AdMob: banner " + _adUnitId + " shown");
			_shown = true;
		}

		public void Hide()
		{
			if (_shown) Debug.Log("AdMob: banner " + _adUnitId + " hidden");
			_shown = false;
		}

		public void Destroy()
		{
			Hide();
		}
	}
}
