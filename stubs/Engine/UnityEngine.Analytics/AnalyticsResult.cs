// Stand-in for Unity Analytics' result code.
namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
	}
}
