/*
 * Wraps platform local-user authentication in a coroutine and records whether an attempt was made,
 * both in player data and in a per-session flag. An unforced call skips the platform when both
 * flags show an earlier attempt, and reports the current authenticated state at once. Otherwise
 * the routine waits until OnAuthenticate stores a result.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialAuth : Singleton<SocialAuth>
{
	private bool localDidattemptAuthentication;

	private bool? authenticateRoutineResult;

	private PlayerData PlayerData => GameController.PlayerData;

	public bool DidAttemptAuthenticationBefore
	{
		get
		{
			if (PlayerData != null)
			{
				return PlayerData.didAttemptAuthentication;
			}
			return localDidattemptAuthentication;
		}
		set
		{
			if (PlayerData != null)
			{
				// While the session flag is true, the saved flag cannot be set back to false.
				PlayerData.didAttemptAuthentication = (value || localDidattemptAuthentication);
			}
		}
	}

	public Coroutine Authenticate(bool forced, Action<bool> callback)
	{
		Debug.LogFormat("Attempting authentication forced {0}", forced);
		if (!forced && DidAttemptAuthenticationBefore && localDidattemptAuthentication)
		{
			Debug.LogFormat("authentication canceled. Already attempted to authenticate");
			callback?.Invoke(Social.localUser.authenticated);
			return null;
		}
		return StartCoroutine(AuthenticateRoutine(forced, callback));
	}

	private System.Collections.IEnumerator AuthenticateRoutine(bool forced, Action<bool> callback)
	{
		Debug.LogFormat("Starting authentication routine");
		// Cleared first so the wait below lasts until this attempt's callback fills it in.
		authenticateRoutineResult = null;
		Social.localUser.Authenticate(OnAuthenticate);
		// If the platform never calls back, this loop waits indefinitely.
		while (!authenticateRoutineResult.HasValue)
		{
			yield return null;
		}
		Debug.LogFormat("Authentication finished result {0}", authenticateRoutineResult.Value);
		callback?.Invoke(authenticateRoutineResult.Value);
	}

	private void OnAuthenticate(bool success, string message)
	{
		DidAttemptAuthenticationBefore = true;
		localDidattemptAuthentication = true;
		authenticateRoutineResult = success;
		Debug.LogFormat("Authentication result: {0}. Message {1}", success, message);
	}
}
