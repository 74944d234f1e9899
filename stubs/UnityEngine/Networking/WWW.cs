// Engine stand-in: WWW, the older download class, running on UnityWebRequest's HTTP.
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		private const string ForbiddenInUrl = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

		private readonly UnityWebRequest request;

		/// <summary>
		/// Starts a GET of the URL; a coroutine can yield the WWW until it is done.
		/// </summary>
		public WWW(string url)
		{
			request = UnityWebRequest.Get(url);
			request.SendWebRequest();
		}

		public bool isDone
		{
			get { return request.isDone; }
		}

		public override bool keepWaiting
		{
			get { return !request.isDone; }
		}

		/// <summary>
		/// The body as text; empty while not done or when no answer came.
		/// </summary>
		public string text
		{
			get
			{
				if (!CheckDone() || request.isNetworkError || request.downloadHandler == null)
				{
					return string.Empty;
				}
				return request.downloadHandler.text;
			}
		}

		/// <summary>
		/// URL-encodes UTF-8 text: a space becomes '+', control, non-ASCII and reserved characters
		/// become '%' and two lowercase hex digits.
		/// </summary>
		public static string EscapeURL(string s)
		{
			if (s == null)
			{
				return null;
			}
			StringBuilder escaped = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				if (b == (byte)' ')
				{
					escaped.Append('+');
				}
				else if (b < 32 || b > 126 || ForbiddenInUrl.IndexOf((char)b) >= 0)
				{
					escaped.Append('%').Append(b.ToString("x2"));
				}
				else
				{
					escaped.Append((char)b);
				}
			}
			return escaped.ToString();
		}

		private bool CheckDone()
		{
			if (request.isDone)
			{
				return true;
			}
			Debug.LogError("You are trying to load data from a www stream which has not completed the download yet.\nYou need to yield the download or wait until isDone returns true.");
			return false;
		}
	}
}
