// Stand-in for the Facebook SDK's FB facade: signs in the test user of GAME_FB_USER_ID / GAME_FB_USER_NAME (friends: GAME_FB_FRIENDS "id:name,...") and answers Graph calls from that data.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				FBCallbacks.Post(() => onInitComplete());
			}
		}

		public static void ActivateApp()
		{
			Debug.Log("FB: ActivateApp");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string id = Setting("GAME_FB_USER_ID", "10000001");
			AccessToken.CurrentAccessToken = new AccessToken(id, new List<string>(permissions ?? new string[0]));
			Debug.Log("FB: logged in as " + id);
			Answer(callback, new FBResult("{\"user_id\":" + Quote(id) + "}", null));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			FBResult result;
			if (!IsLoggedIn)
			{
				result = new FBResult(null, "not logged in");
			}
			else if (query.StartsWith("/me?"))
			{
				result = new FBResult(User(Setting("GAME_FB_USER_ID", "10000001"), Setting("GAME_FB_USER_NAME", "Test User")), null);
			}
			else if (query.StartsWith("/me/friends"))
			{
				result = new FBResult(Friends(), null);
			}
			else if (query.StartsWith("/me/invitable_friends"))
			{
				result = new FBResult("{\"data\":[]}", null);
			}
			else
			{
				result = new FBResult(null, "unsupported query " + query);
			}
			Answer(callback, result);
		}

		// No one is there to pick friends in the request dialog, so it answers as cancelled.
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Answer(callback, new FBResult("{\"cancelled\":true}", null));
		}

		static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
		{
			if (callback != null)
			{
				FBCallbacks.Post(() => callback(result));
			}
		}

		static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		static string User(string id, string name)
		{
			// Test users have no picture: the picture field the game asks for carries an empty URL.
			return "{\"id\":" + Quote(id) + ",\"name\":" + Quote(name) + ",\"picture\":{\"data\":{\"url\":\"\"}}}";
		}

		static string Friends()
		{
			StringBuilder sb = new StringBuilder("{\"data\":[");
			string[] friends = Setting("GAME_FB_FRIENDS", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < friends.Length; i++)
			{
				string[] parts = friends[i].Split(new[] { ':' }, 2);
				sb.Append(i > 0 ? "," : "").Append(User(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : parts[0].Trim()));
			}
			return sb.Append("]}").ToString();
		}

		static string Quote(string s)
		{
			return ((SimpleJSON.JSONNode)s).ToString();
		}
	}
}
