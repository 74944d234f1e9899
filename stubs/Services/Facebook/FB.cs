// Stand-in for the Facebook SDK (Facebook.Unity): a local user that logs in, with an id, a name, an access token and a blank profile picture; answers come on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET
	}

	public interface IResult
	{
		/// <summary>
		/// Null or empty on success.
		/// </summary>
		string Error { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
		IDictionary<string, object> ResultDictionary { get; }

		Texture2D Texture { get; }
	}

	internal sealed class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }

		public IDictionary<string, object> ResultDictionary { get; set; }

		public Texture2D Texture { get; set; }
	}

	/// <summary>
	/// The logged-in session's token. A token names its user (the user's id, then a session key),
	/// so the game server stand-in can tell whose it is, as the game's server asks the platform.
	/// </summary>
	public sealed class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		public string UserId { get; private set; }

		internal AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}
	}

	public static class FB
	{
		private static bool expireNextToken;

		/// <summary>
		/// Stand-in's own: the account on this device; by default the machine's user, with an id
		/// made from its name.
		/// </summary>
		public static string StandInUserName = string.IsNullOrEmpty(Environment.UserName) ? "Player" : Environment.UserName;

		public static string StandInUserId = NumberFor(StandInUserName);

		/// <summary>
		/// Stand-in's own, for tests: the error logins answer with while set (the player refused);
		/// null lets the local user log in.
		/// </summary>
		public static string StandInRefusal;

		public static bool IsInitialized { get; private set; }

		private static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		/// <summary>
		/// Nothing covers the game here, so onHideUnity is never called.
		/// </summary>
		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
		{
			EngineLoop.OnNextFrame(() =>
			{
				IsInitialized = true;
				if (onInitComplete != null)
				{
					onInitComplete();
				}
			});
		}

		/// <summary>
		/// Logs the local user in with a new session token, unless a refusal is set.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			EngineLoop.OnNextFrame(() =>
			{
				Result result = new Result();
				if (!IsInitialized)
				{
					result.Error = "FB.Init has not been called";
				}
				else if (!string.IsNullOrEmpty(StandInRefusal))
				{
					result.Error = StandInRefusal;
				}
				else
				{
					string key = Guid.NewGuid().ToString("N");
					AccessToken.CurrentAccessToken = new AccessToken((expireNextToken ? "expired" : StandInUserId) + "." + key, StandInUserId);
					expireNextToken = false;
				}
				Debug.Log("[FB] LogInWithReadPermissions " + string.Join(",", permissions) + ": " + (result.Error ?? "logged in as " + StandInUserId));
				if (callback != null)
				{
					callback(result);
				}
			});
		}

		/// <summary>
		/// Answers "/me" (with the id and name fields) and "/me/picture" (a blank texture) for the
		/// logged-in user; any other query fails.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			EngineLoop.OnNextFrame(() =>
			{
				Result result = new Result();
				string path = query.Split('?')[0].TrimEnd('/');
				if (!IsLoggedIn)
				{
					result.Error = "An active access token must be used to query information about the current user.";
				}
				else if (method == HttpMethod.GET && path == "/me")
				{
					result.ResultDictionary = new Dictionary<string, object>
					{
						{ "id", AccessToken.CurrentAccessToken.UserId },
						{ "name", StandInUserName }
					};
				}
				else if (method == HttpMethod.GET && path == "/me/picture")
				{
					result.Texture = Texture2D.Blank("picture-" + AccessToken.CurrentAccessToken.UserId);
				}
				else
				{
					result.Error = "Unsupported query " + method + " " + query;
				}
				if (callback != null)
				{
					callback(result);
				}
			});
		}

		/// <summary>
		/// A number that stays the same for the same name from one launch to the next (FNV-1a).
		/// </summary>
		private static string NumberFor(string name)
		{
			uint hash = 2166136261;
			foreach (char c in name)
			{
				hash = (hash ^ c) * 16777619;
			}
			return "1000" + hash;
		}

		/// <summary>
		/// Stand-in's own, for tests: the next login's token has expired, so the game server
		/// refuses it.
		/// </summary>
		public static void StandInExpireNextToken()
		{
			expireNextToken = true;
		}
	}
}
