// Part of the Facebook SDK stand-in: the one result class behind all result interfaces.
namespace Facebook.Unity
{
	internal class FBResult : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
	{
		public FBResult(string rawResult, string error)
		{
			RawResult = rawResult;
			Error = error;
		}

		public string Error { get; private set; }
		public string RawResult { get; private set; }
	}
}
