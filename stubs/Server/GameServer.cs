// Stand-in for the game's HTTP server: answers the paths that the game's WebRequest callers use,
// on 127.0.0.1 only, keeping what clients send in memory. Each answer is the game's response
// envelope: {"result", "message", "content", "error", "error_description"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>
	/// One request as a route sees it: the JSON body (POST, PUT) and the query parameters (GET).
	/// </summary>
	public sealed class Request
	{
		public string Method;
		public string Path;
		public JObject Body = new JObject();
		public Dictionary<string, string> Query = new Dictionary<string, string>();

		/// <summary>
		/// A value from the body, else from the query; empty when neither has it.
		/// </summary>
		public string Get(string name)
		{
			JToken token;
			if (Body.TryGetValue(name, StringComparison.OrdinalIgnoreCase, out token) && token.Type != JTokenType.Null)
			{
				return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
			}
			string value;
			return Query.TryGetValue(name, out value) ? value : string.Empty;
		}

		public int GetInt(string name)
		{
			int value;
			return int.TryParse(Get(name), out value) ? value : 0;
		}
	}

	/// <summary>
	/// What a route answers: content on success, or an error code.
	/// </summary>
	public sealed class Reply
	{
		public object Content;
		public string Error;
		public int Status = 200;

		/// <summary>
		/// Plain text answered as it is, in place of the envelope.
		/// </summary>
		public string Text;

		public static Reply Ok(object content)
		{
			return new Reply { Content = content };
		}

		/// <summary>
		/// The game reads content.data for its simple replies.
		/// </summary>
		public static Reply Data(object data)
		{
			return new Reply { Content = new Dictionary<string, object> { { "data", data } } };
		}

		public static Reply Fail(string error, int status = 200)
		{
			return new Reply { Error = error, Status = status };
		}
	}

	public sealed class Server
	{
		private readonly Dictionary<string, Func<Request, Reply>> routes = new Dictionary<string, Func<Request, Reply>>(StringComparer.OrdinalIgnoreCase);

		private readonly HttpListener listener = new HttpListener();

		private readonly object stateLock = new object();

		public readonly string SheetsFolder;

		public Server(int port, string sheetsFolder)
		{
			SheetsFolder = sheetsFolder;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		/// <summary>
		/// Adds a route; a path ending in '/' answers with or without it.
		/// </summary>
		public void Add(string method, string path, Func<Request, Reply> handler)
		{
			routes[method + " " + path.Trim('/')] = handler;
		}

		public void Run()
		{
			listener.Start();
			Console.WriteLine("Game server stand-in listening on " + string.Join(", ", listener.Prefixes));
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (HttpListenerException e)
				{
					// A connection that fails while being accepted does not stop the server.
					Console.WriteLine("accept failed: " + e.Message);
					continue;
				}
				ThreadPool.QueueUserWorkItem(_ => HandleSafely(context));
			}
		}

		/// <summary>
		/// A request that fails in a way the handler does not expect is logged; the server runs on.
		/// </summary>
		private void HandleSafely(HttpListenerContext context)
		{
			try
			{
				Handle(context);
			}
			catch (Exception e)
			{
				Console.WriteLine("request failed: " + e);
			}
		}

		/// <summary>
		/// A text file at this path under the server's folder (the documents the game shows).
		/// </summary>
		private Reply TextFile(string path)
		{
			if (!string.IsNullOrEmpty(SheetsFolder))
			{
				string folder = Path.GetFullPath(SheetsFolder) + Path.DirectorySeparatorChar;
				string file = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(path)));
				if (file.StartsWith(folder, StringComparison.Ordinal) && File.Exists(file))
				{
					return new Reply { Text = File.ReadAllText(file) };
				}
			}
			return Reply.Fail("not_found", 404);
		}

		private void Handle(HttpListenerContext context)
		{
			Request request = new Request
			{
				Method = context.Request.HttpMethod,
				Path = context.Request.Url.AbsolutePath.Trim('/')
			};
			foreach (string key in context.Request.QueryString.AllKeys)
			{
				if (key != null)
				{
					request.Query[key] = context.Request.QueryString[key];
				}
			}
			Reply reply;
			try
			{
				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				if (!string.IsNullOrWhiteSpace(body))
				{
					request.Body = JObject.Parse(body);
				}
				Func<Request, Reply> handler;
				if (routes.TryGetValue(request.Method + " " + request.Path, out handler))
				{
					lock (stateLock)
					{
						reply = handler(request);
					}
				}
				else if (request.Method == "GET" && request.Path.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
				{
					reply = TextFile(request.Path);
				}
				else
				{
					reply = Reply.Fail("not_found", 404);
				}
			}
			catch (Exception e)
			{
				reply = Reply.Fail("server_error: " + e.Message, 500);
			}
			Console.WriteLine(request.Method + " /" + request.Path + " -> " + reply.Status + (reply.Error == null ? string.Empty : " " + reply.Error));
			Dictionary<string, object> envelope = new Dictionary<string, object>
			{
				{ "result", reply.Error == null ? "ok" : "error" },
				{ "message", string.Empty },
				{ "content", reply.Content },
				{ "error", reply.Error ?? string.Empty },
				{ "error_description", string.Empty }
			};
			byte[] bytes = Encoding.UTF8.GetBytes(reply.Text ?? JsonConvert.SerializeObject(envelope));
			try
			{
				context.Response.StatusCode = reply.Status;
				context.Response.ContentType = reply.Text == null ? "application/json" : "text/plain; charset=utf-8";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.OutputStream.Close();
			}
			catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
			{
				// The client went away (an aborted request) before the reply was written.
				Console.WriteLine(request.Method + " /" + request.Path + ": the client left before the reply");
			}
		}
	}
}
