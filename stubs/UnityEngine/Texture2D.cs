// Stand-in for the Unity engine: Texture2D (a pixel buffer in memory, rows from the bottom, and a real PNG encoder).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public partial class Texture2D : Texture
	{
		static uint[] s_crcTable;

		readonly TextureFormat m_format;
		readonly byte[] m_pixels;

		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			m_format = textureFormat;
			m_pixels = new byte[width * height * BytesPerPixel];
		}

		int BytesPerPixel { get { return m_format == TextureFormat.RGB24 ? 3 : 4; } }

		// Copies the given screen rectangle into the texture at (destX, destY). Nothing is drawn here, so the screen is
		// black (opaque where the format has alpha).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int bpp = BytesPerPixel;
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					int px = destX + x, py = destY + y;
					if (px < 0 || py < 0 || px >= width || py >= height)
					{
						continue;
					}
					int i = (py * width + px) * bpp;
					m_pixels[i] = m_pixels[i + 1] = m_pixels[i + 2] = 0;
					if (bpp == 4)
					{
						m_pixels[i + 3] = 255;
					}
				}
			}
		}

		// Uploads to the graphics card in Unity; the pixels already live in memory here.
		public void Apply()
		{
		}

		public byte[] EncodeToPNG()
		{
			int bpp = BytesPerPixel;
			int stride = width * bpp;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				// PNG rows run from the top, Unity's from the bottom; every row uses filter type 0 (none).
				for (int y = height - 1; y >= 0; y--)
				{
					zlib.WriteByte(0);
					zlib.Write(m_pixels, y * stride, stride);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteUInt32(header, 0, (uint)width);
			WriteUInt32(header, 4, (uint)height);
			header[8] = 8;
			header[9] = (byte)(bpp == 4 ? 6 : 2);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteUInt32(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		static void WriteChunk(Stream stream, string type, byte[] data)
		{
			byte[] chunk = new byte[data.Length + 12];
			WriteUInt32(chunk, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++)
			{
				chunk[4 + i] = (byte)type[i];
			}
			Array.Copy(data, 0, chunk, 8, data.Length);
			WriteUInt32(chunk, 8 + data.Length, Crc32(chunk, 4, data.Length + 4));
			stream.Write(chunk, 0, chunk.Length);
		}

		// CRC-32 as the PNG specification gives it (polynomial 0xEDB88320), over the chunk type and data.
		static uint Crc32(byte[] buffer, int offset, int count)
		{
			if (s_crcTable == null)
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
				s_crcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = offset; i < offset + count; i++)
			{
				crc = s_crcTable[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFFu;
		}
	}
}
