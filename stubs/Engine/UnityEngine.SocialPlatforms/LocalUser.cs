// Stand-in for Unity's local social user: signing in always succeeds.
using System;

namespace UnityEngine.SocialPlatforms
{
	public class LocalUser : ILocalUser
	{
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			Debug.Log("Social: local user signed in");
			if (callback != null)
			{
				callback(true);
			}
		}
	}
}
