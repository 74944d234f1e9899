// Engine stand-in: UnityWebRequest. Requests go out as real HTTP through one shared HttpClient on a
// task; a frame waits for the task, and the request reports its outcome from the next frame on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public enum Result
		{
			InProgress,
			Success,
			ConnectionError,
			ProtocolError
		}

		/// <summary>
		/// What the task brings back; applied to the request on the main thread.
		/// </summary>
		private sealed class Outcome
		{
			public long responseCode;
			public string error;
			public byte[] body;
			public string contentType;
		}

		private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
		{
			AllowAutoRedirect = true,
			MaxAutomaticRedirections = 32,
			UseCookies = false,
			AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
		})
		{
			Timeout = Timeout.InfiniteTimeSpan
		};

		private readonly List<KeyValuePair<string, string>> requestHeaders = new List<KeyValuePair<string, string>>();

		private string urlValue;

		private Task<Outcome> task;

		private CancellationTokenSource cancel;

		private bool sent;

		private bool done;

		private volatile bool aborted;

		private bool disposed;

		private Result resultValue = Result.InProgress;

		private string errorValue;

		private long responseCodeValue;

		public UnityWebRequest()
			: this(null, "GET")
		{
		}

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
			: this(url, method)
		{
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
		}

		/// <summary>
		/// The body is the UTF-8 bytes of bodyData.
		/// </summary>
		public static UnityWebRequest Put(string uri, string bodyData)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(bodyData ?? string.Empty);
			return new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bytes));
		}

		/// <summary>
		/// No handlers: nothing is sent or kept.
		/// </summary>
		public static UnityWebRequest Delete(string uri)
		{
			return new UnityWebRequest(uri, "DELETE");
		}

		/// <summary>
		/// A URL without a scheme is taken as http.
		/// </summary>
		public string url
		{
			get { return urlValue; }
			set
			{
				if (value != null && value.IndexOf("://", StringComparison.Ordinal) < 0)
				{
					value = "http://" + value;
				}
				urlValue = value;
			}
		}

		public string method { get; set; }

		public UploadHandler uploadHandler { get; set; }

		public DownloadHandler downloadHandler { get; set; }

		/// <summary>
		/// Seconds the whole request may take before it fails with "Request timeout"; 0 is no limit.
		/// </summary>
		public int timeout { get; set; }

		public bool isDone
		{
			get { return done; }
		}

		/// <summary>
		/// The request did not get an answer: no connection, no such host, timeout or abort.
		/// </summary>
		public bool isNetworkError
		{
			get { return resultValue == Result.ConnectionError; }
		}

		/// <summary>
		/// Null unless the request failed.
		/// </summary>
		public string error
		{
			get { return errorValue; }
		}

		/// <summary>
		/// The HTTP status; 0 while no answer has come.
		/// </summary>
		public long responseCode
		{
			get { return responseCodeValue; }
		}

		public void SetRequestHeader(string name, string value)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("Cannot set a request header with a null or empty name");
			}
			if (value == null)
			{
				throw new ArgumentException("Cannot set a request header with a null value");
			}
			requestHeaders.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			requestHeaders.Add(new KeyValuePair<string, string>(name, value));
		}

		public string GetRequestHeader(string name)
		{
			foreach (KeyValuePair<string, string> h in requestHeaders)
			{
				if (string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase))
				{
					return h.Value;
				}
			}
			return null;
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (disposed)
			{
				throw new InvalidOperationException("The UnityWebRequest has been disposed");
			}
			if (sent)
			{
				throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
			}
			sent = true;
			cancel = new CancellationTokenSource();
			HttpRequestMessage message;
			string badUrl = BuildMessage(out message);
			if (badUrl != null)
			{
				task = Task.FromResult(new Outcome { error = badUrl });
			}
			else
			{
				if (timeout > 0)
				{
					cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
				}
				CancellationToken token = cancel.Token;
				bool keepBody = downloadHandler != null;
				task = Task.Run(() => Run(message, keepBody, token));
			}
			Task<Outcome> running = task;
			EngineLoop.AddBlocker(() => running.IsCompleted);
			return new UnityWebRequestAsyncOperation(this);
		}

		/// <summary>
		/// Stops a running request: it is done at once with "Request aborted".
		/// </summary>
		public void Abort()
		{
			if (!sent || done)
			{
				return;
			}
			aborted = true;
			cancel.Cancel();
			Finish(new Outcome { error = "Request aborted" });
		}

		public void Dispose()
		{
			if (disposed)
			{
				return;
			}
			Abort();
			disposed = true;
			if (uploadHandler != null)
			{
				uploadHandler.Dispose();
			}
			if (downloadHandler != null)
			{
				downloadHandler.Dispose();
			}
		}

		/// <summary>
		/// Called each frame by the async operation; applies the outcome once the task has finished.
		/// </summary>
		internal bool PollCompletion()
		{
			if (!done && task != null && task.IsCompleted)
			{
				Finish(task.Result);
			}
			return done;
		}

		private void Finish(Outcome outcome)
		{
			if (done)
			{
				return;
			}
			done = true;
			responseCodeValue = outcome.responseCode;
			if (outcome.error != null)
			{
				resultValue = Result.ConnectionError;
				errorValue = outcome.error;
				responseCodeValue = 0;
				return;
			}
			if (downloadHandler != null)
			{
				downloadHandler.ReceiveBody(outcome.body ?? new byte[0], outcome.contentType);
			}
			if (outcome.responseCode >= 400)
			{
				resultValue = Result.ProtocolError;
				errorValue = "HTTP/1.1 " + outcome.responseCode + " " + StatusText(outcome.responseCode);
			}
			else
			{
				resultValue = Result.Success;
			}
		}

		/// <summary>
		/// Returns the error when the URL cannot be sent, else null.
		/// </summary>
		private string BuildMessage(out HttpRequestMessage message)
		{
			message = null;
			Uri uri;
			if (urlValue == null || !Uri.TryCreate(urlValue, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
			{
				return "Malformed URL";
			}
			message = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(method) ? "GET" : method), uri);
			if (uploadHandler != null && uploadHandler.data != null)
			{
				message.Content = new ByteArrayContent(uploadHandler.data);
				if (GetRequestHeader("Content-Type") == null && !string.IsNullOrEmpty(uploadHandler.contentType))
				{
					message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
				}
			}
			foreach (KeyValuePair<string, string> h in requestHeaders)
			{
				if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
				{
					message.Content.Headers.Remove(h.Key);
					message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			return null;
		}

		private async Task<Outcome> Run(HttpRequestMessage message, bool keepBody, CancellationToken token)
		{
			Outcome outcome = new Outcome();
			try
			{
				using (message)
				using (HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
				{
					outcome.responseCode = (long)response.StatusCode;
					outcome.contentType = response.Content.Headers.ContentType == null ? null : response.Content.Headers.ContentType.ToString();
					byte[] body = await response.Content.ReadAsByteArrayAsync(token);
					outcome.body = keepBody ? body : null;
				}
			}
			catch (OperationCanceledException)
			{
				outcome.error = aborted ? "Request aborted" : "Request timeout";
			}
			catch (HttpRequestException e)
			{
				outcome.error = TransportError(e);
			}
			catch (IOException)
			{
				outcome.error = "Failed to receive data";
			}
			catch (Exception)
			{
				outcome.error = "Unknown Error";
			}
			return outcome;
		}

		private static string TransportError(HttpRequestException e)
		{
			switch (e.HttpRequestError)
			{
				case HttpRequestError.NameResolutionError:
					return "Cannot resolve destination host";
				case HttpRequestError.ConnectionError:
					return "Cannot connect to destination host";
				case HttpRequestError.SecureConnectionError:
					return "Unable to complete SSL connection";
				case HttpRequestError.ProxyTunnelError:
					return "Cannot resolve proxy";
				case HttpRequestError.ResponseEnded:
					return "Received no data in response";
				case HttpRequestError.HttpProtocolError:
				case HttpRequestError.InvalidResponse:
					return "Failed to receive data";
				default:
					return e.InnerException is IOException ? "Failed to receive data" : "Generic/unknown HTTP error";
			}
		}

		/// <summary>
		/// The standard reason phrase: "Not Found" for 404.
		/// </summary>
		private static string StatusText(long code)
		{
			string name = Enum.GetName(typeof(HttpStatusCode), (int)code);
			if (name == null)
			{
				return "Unknown";
			}
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
				{
					text.Append(' ');
				}
				text.Append(name[i]);
			}
			return text.ToString();
		}
	}
}
