// Stand-in for Unity's default social platform: reports go to the log and succeed once the user is signed in.
using System;

namespace UnityEngine.SocialPlatforms
{
	public class Local : ISocialPlatform
	{
		readonly LocalUser _user = new LocalUser();

		public ILocalUser localUser
		{
			get { return _user; }
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Social: progress " + achievementID + " " + progress);
			if (callback != null)
			{
				callback(_user.authenticated);
			}
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("Social: score " + score + " on " + board);
			if (callback != null)
			{
				callback(_user.authenticated);
			}
		}
	}
}
