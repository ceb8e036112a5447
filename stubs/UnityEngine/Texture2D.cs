// Stand-in for the engine's Texture2D (UnityEngine), written for this project's callers.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		static uint[] s_CrcTable;

		Color[] m_Pixels;

		// A blank texture (the resource loader's placeholder).
		public Texture2D() : this(0, 0, TextureFormat.ARGB32, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = new Color[m_Width * m_Height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			m_Pixels[y * m_Width + x] = color;
		}

		// Pixels are kept as set; there is no GPU copy to upload.
		public void Apply()
		{
		}

		// Copies from the screen, which holds the colour of the last GL.Clear (nothing is drawn).
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			Color screen = GL.HostClearColor;
			int w = (int)source.width;
			int h = (int)source.height;
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					SetPixel(destX + x, destY + y, screen);
				}
			}
		}

		// A PNG file of the pixels (8-bit RGBA, rows from the top as PNG stores them).
		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[m_Height * (1 + m_Width * 4)];
			int k = 0;
			for (int row = m_Height - 1; row >= 0; row--)
			{
				raw[k++] = 0;
				for (int x = 0; x < m_Width; x++)
				{
					Color32 c = m_Pixels[row * m_Width + x];
					raw[k++] = c.r;
					raw[k++] = c.g;
					raw[k++] = c.b;
					raw[k++] = c.a;
				}
			}
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			{
				z.Write(raw, 0, raw.Length);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			PutUInt(header, 0, (uint)m_Width);
			PutUInt(header, 4, (uint)m_Height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void PutUInt(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4];
			PutUInt(len, 0, (uint)data.Length);
			s.Write(len, 0, 4);
			byte[] typeAndData = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++)
			{
				typeAndData[i] = (byte)type[i];
			}
			Array.Copy(data, 0, typeAndData, 4, data.Length);
			s.Write(typeAndData, 0, typeAndData.Length);
			byte[] crc = new byte[4];
			PutUInt(crc, 0, Crc32(typeAndData));
			s.Write(crc, 0, 4);
		}

		static uint Crc32(byte[] data)
		{
			if (s_CrcTable == null)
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
				s_CrcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in data)
			{
				crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFFu;
		}
	}
}
