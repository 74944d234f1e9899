// Engine stand-in: the PNG writer behind ScreenCapture (signature, IHDR, zlib-compressed IDAT,
// IEND, each chunk with its CRC-32).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	internal static class PngEncoder
	{
		private static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		private static readonly uint[] crcTable = BuildCrcTable();

		private static uint[] BuildCrcTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
				table[n] = c;
			}
			return table;
		}

		internal static uint Crc32(byte[] data, int offset, int count, uint crc = 0xFFFFFFFFu)
		{
			for (int i = offset; i < offset + count; i++)
			{
				crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}

		/// <summary>
		/// A blank image: every pixel opaque black.
		/// </summary>
		internal static byte[] EncodeBlank(int width, int height)
		{
			byte[] raw = new byte[(width * 3 + 1) * height];
			return Encode(width, height, raw, false);
		}

		/// <summary>
		/// Filtered scanlines (a filter byte, then the row) to a PNG file image.
		/// </summary>
		private static byte[] Encode(int width, int height, byte[] scanlines, bool alpha)
		{
			using (MemoryStream png = new MemoryStream())
			{
				png.Write(signature, 0, signature.Length);

				byte[] header = new byte[13];
				WriteBigEndian(header, 0, (uint)width);
				WriteBigEndian(header, 4, (uint)height);
				header[8] = 8;
				header[9] = (byte)(alpha ? 6 : 2);
				header[10] = 0;
				header[11] = 0;
				header[12] = 0;
				WriteChunk(png, "IHDR", header);

				byte[] compressed;
				using (MemoryStream z = new MemoryStream())
				{
					using (ZLibStream zlib = new ZLibStream(z, CompressionLevel.Optimal, true))
					{
						zlib.Write(scanlines, 0, scanlines.Length);
					}
					compressed = z.ToArray();
				}
				WriteChunk(png, "IDAT", compressed);
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		private static void WriteChunk(Stream output, string type, byte[] data)
		{
			byte[] chunk = new byte[8 + data.Length + 4];
			WriteBigEndian(chunk, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			Array.Copy(data, 0, chunk, 8, data.Length);
			uint crc = Crc32(chunk, 4, 4 + data.Length) ^ 0xFFFFFFFFu;
			WriteBigEndian(chunk, 8 + data.Length, crc);
			output.Write(chunk, 0, chunk.Length);
		}

		private static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}
	}
}
