/*
 * Wraps a UnityWebRequest as a yield instruction: the constructor builds the URL and body from a
 * BaseRequest, can add the player's escaped login token, and sends at once. A coroutine yields on
 * it until IsDone, then GetResponse builds a WebResponse<T> from the network error or the parsed
 * JSON body and caches it. Abort cancels and marks it done.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class WebRequest<T> : CustomYieldInstruction where T : class
{
   private const string server_url = "https://api.backend.example";

   private UnityWebRequest currentRequest = null;
   private UnityWebRequestAsyncOperation currentRequestOperation = null;
   private WebResponse<T> currentWebResponse = null;

   /// <summary>
   /// Lets IsDone report true with no live operation, so a coroutine waiting on a request that
   /// could not be built or was aborted resumes; GetResponse then returns null.
   /// </summary>
   bool createFailed;

   public WebRequest (string subUrlPath, HttpRequestMethod requestMethod, BaseRequest request = null, bool loginRequired = false, int timeout = 0)
   {
      // With login required, PlayerData must already exist; an empty BaseRequest is made if none
      // was given so the token has a carrier, and an empty token sends the request without one.
      if (loginRequired)
      {
         if (GameController.PlayerData == null)
         {
            Debug.LogError ("WebRequest:Constructor - Unable to create proper webrequest, PlayerData is not (yet) available!");
            this.createFailed = true;
            return;
         }

         if (request == null)
         {
            request = new BaseRequest ();
         }

         if (!string.IsNullOrEmpty (GameController.PlayerData.LoginToken))
         {
            var loginToken = WWW.EscapeURL (GameController.PlayerData.LoginToken);
            request.LoginToken = loginToken;
         }
      }

      // The body string is built for every method but only POST and PUT send it; GET carries its
      // data as URL parameters and DELETE sends neither.
      string data = BaseRequest.GetDataString (requestMethod, request);

      string urlParams = string.Empty;
      if (request != null && requestMethod == HttpRequestMethod.GET)
      {
         urlParams = request.GetUrlParameterString (requestMethod);
      }

      string url = this.ConstructURL (requestMethod, subUrlPath, urlParams);

      // Setup which type of web request should be called, and assign the currentWebRequest to it
      switch (requestMethod)
      {
         case HttpRequestMethod.GET:
            this.currentRequest = UnityWebRequest.Get (url);
            break;
         case HttpRequestMethod.POST:
            var postRequest = new UnityWebRequest (url, "POST");
            byte[] body = Encoding.UTF8.GetBytes (data);
            postRequest.uploadHandler = new UploadHandlerRaw (body);
            postRequest.downloadHandler = new DownloadHandlerBuffer ();
            postRequest.SetRequestHeader ("Content-Type", "application/json");
            this.currentRequest = postRequest;
            break;
         case HttpRequestMethod.PUT:
            this.currentRequest = UnityWebRequest.Put (url, data);
            break;
         case HttpRequestMethod.DELETE:
            this.currentRequest = UnityWebRequest.Delete (url);
            break;
         default:
            Debug.LogError ("unsupported request method!");
            return;
      }

      // Zero keeps the UnityWebRequest default; any other value is the limit in seconds.
      if (timeout != 0)
      {
         this.currentRequest.timeout = timeout;
      }

      //Start the request and assign the operation to the webRequest
      if (this.currentRequest != null)
      {
         this.currentRequestOperation = this.currentRequest.SendWebRequest ();
      }
   }

   public bool IsDone()
   {
      // && binds tighter than ||, so this reads createFailed || (operation exists and is done).
      return this.createFailed || this.currentRequestOperation != null && this.currentRequestOperation.isDone;
   }

   public WebResponse<T> GetResponse()
   {
      if (this.IsDone())
      {
         // Built once and reused; while the request runs this returns null. Only connection-level
         // failures take the error branch, so bodies with HTTP error statuses are still parsed.
         if (this.currentWebResponse == null && this.currentRequestOperation != null)
         {
            int responseCode = (int)this.currentRequestOperation.webRequest.responseCode;

            if (this.currentRequestOperation.webRequest.isNetworkError)
            {
               this.currentWebResponse = new WebResponse<T> (this.currentRequestOperation.webRequest.responseCode, this.currentRequestOperation.webRequest.error);
            }
            else
            {
               this.currentWebResponse = this.ParseResponse (this.currentRequestOperation.webRequest.responseCode, this.currentRequestOperation.webRequest.downloadHandler.text);
            }
         }
      }

      // Checked on every call, so repeated calls with this error log out again each time.
      if (this.currentWebResponse != null && this.currentWebResponse.Error == "invalid_access_token")
      {
         Debug.Log ("Invalid token detected. Clearing access token to force new login.");
         Singleton<SocialNetworkWrapper>.Instance.LogoutOfNetwork (TSSocialNetwork.Facebook);
      }

      return this.currentWebResponse;
   }

   private WebResponse<T> ParseResponse(long responseCode, string text)
   {
      // A body that fails to parse is logged and gives null, and since nothing is cached the next
      // GetResponse parses it again.
      try
      {
         RawResponse<T> response = JsonUtility.FromJson<RawResponse<T>> (text);
         if (!string.IsNullOrEmpty (response.error))
         {
            return new WebResponse<T> (responseCode, response.error, response.error_description);
         }
         else
         {
            return new WebResponse<T> (responseCode, response.content, response.message);
         }
      }
      catch (Exception e)
      {
         Debug.LogError ("WebRequest::ParseResponse exception! " + e.Message);
      }
      return null;
   }

   /// <summary>
   /// GAME_SERVER_URL, when set, takes the place of the fixed server address.
   /// </summary>
   private static string ServerUrl
   {
      get
      {
         string url = Environment.GetEnvironmentVariable ("GAME_SERVER_URL");
         // Trailing slashes are trimmed because ConstructURL adds its own "/" before the path.
         return string.IsNullOrEmpty (url) ? WebRequest<T>.server_url : url.TrimEnd ('/');
      }
   }

   private string ConstructURL(HttpRequestMethod requestMethod, string subUrlPath, string urlParams)
   {
      if (requestMethod == HttpRequestMethod.GET)
      {
         // Nothing is inserted between path and parameters, so any separator must come from
         // urlParams.
         return string.Format ("{0}/{1}{2}", ServerUrl, subUrlPath, urlParams);
      }
      return string.Format ("{0}/{1}", ServerUrl, subUrlPath);
   }

   public void Abort()
   {
      if (this.currentRequestOperation != null)
      {
         this.currentRequestOperation.webRequest.Abort ();
         this.currentRequestOperation.webRequest.Dispose ();
         this.currentRequestOperation = null;
      }
      this.currentWebResponse = null;
      // Marks the request done so waiting coroutines resume; GetResponse returns null afterwards.
      this.createFailed = true;
   }

   public override bool keepWaiting
   {
      get
      {
         return !this.IsDone ();
      }
   }
}
