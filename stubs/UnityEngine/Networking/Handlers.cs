// Engine stand-in: the upload and download handlers of UnityWebRequest (the body sent, the body received).
using System;
using System.Text;

namespace UnityEngine.Networking
{
	public abstract class UploadHandler : IDisposable
	{
		private string contentTypeValue = "application/octet-stream";

		internal byte[] payload;

		/// <summary>
		/// The bytes sent as the request's body.
		/// </summary>
		public byte[] data
		{
			get { return payload; }
		}

		/// <summary>
		/// Sent as Content-Type unless the request sets that header itself.
		/// </summary>
		public string contentType
		{
			get { return contentTypeValue; }
			set { contentTypeValue = value; }
		}

		public void Dispose()
		{
			payload = null;
		}
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			payload = data == null ? null : (byte[])data.Clone();
		}
	}

	public abstract class DownloadHandler : IDisposable
	{
		private byte[] received;

		private string receivedContentType;

		/// <summary>
		/// The body decoded with the charset its Content-Type names, else UTF-8.
		/// </summary>
		public string text
		{
			get { return GetText(); }
		}

		protected virtual byte[] GetData()
		{
			return received;
		}

		protected virtual string GetText()
		{
			byte[] bytes = GetData();
			if (bytes == null)
			{
				return string.Empty;
			}
			return TextEncoding().GetString(bytes);
		}

		internal void ReceiveBody(byte[] body, string contentType)
		{
			received = body;
			receivedContentType = contentType;
		}

		private Encoding TextEncoding()
		{
			if (!string.IsNullOrEmpty(receivedContentType))
			{
				foreach (string part in receivedContentType.Split(';'))
				{
					string p = part.Trim();
					if (p.StartsWith("charset=", StringComparison.OrdinalIgnoreCase))
					{
						try
						{
							return Encoding.GetEncoding(p.Substring(8).Trim('"', ' '));
						}
						catch (ArgumentException)
						{
							break;
						}
					}
				}
			}
			return Encoding.UTF8;
		}

		public void Dispose()
		{
			received = null;
		}
	}

	/// <summary>
	/// Keeps the whole body in memory.
	/// </summary>
	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}
}
