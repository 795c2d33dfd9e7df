// Stand-in for Google Mobile Ads' banner position.
namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Bottom,
	}
}
