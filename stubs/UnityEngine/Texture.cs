// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture: textures hold their pixels (a render texture stays
// blank, nothing is drawn); EncodeToPNG writes and LoadImage reads real PNG files.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
	}

	public enum TextureWrapMode
	{
		Clamp = 1,
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
	}

	public partial class Texture : Object
	{
		public TextureWrapMode wrapMode;

		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public partial class Texture2D : Texture
	{
		TextureFormat m_format;
		// Row by row from the bottom, as Unity keeps them.
		Color[] m_pixels;

		/// <summary>A blank placeholder texture.</summary>
		internal Texture2D() : this(1, 1, TextureFormat.RGBA32, false) { }

		/// <summary>
		/// mipChain is ignored, and no mip levels are kept.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_format = textureFormat;
			Resize(width, height);
		}

		void Resize(int w, int h)
		{
			width = w;
			height = h;
			m_pixels = new Color[w * h];
		}

		bool HasAlpha { get { return m_format != TextureFormat.RGB24; } }

		/// <summary>Copies from the active render texture (or the screen) into this texture at (destX, destY).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			int w = (int)source.width;
			int h = (int)source.height;
			for (int y = 0; y < h; y++)
			{
				int ty = destY + y;
				if (ty < 0 || ty >= height)
					continue;
				for (int x = 0; x < w; x++)
				{
					int tx = destX + x;
					if (tx < 0 || tx >= width)
						continue;
					// Nothing is rendered, so pixels come out black when no render texture is
					// active and transparent black from a render texture. RGB24 forces alpha to 1.
					// Unity reads the drawn pixels.
					Color c = from != null ? from.GetPixel((int)source.x + x, (int)source.y + y) : Color.black;
					if (!HasAlpha)
						c.a = 1f;
					m_pixels[ty * width + tx] = c;
				}
			}
		}

		/// <summary>
		/// Pixels are stored directly, so there is nothing to upload. In Unity, Apply sends the
		/// changes to the GPU.
		/// </summary>
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			int channels = HasAlpha ? 4 : 3;
			int stride = width * channels + 1;
			byte[] raw = new byte[stride * height];
			for (int row = 0; row < height; row++)
			{
				int y = height - 1 - row;
				int o = row * stride + 1;
				for (int x = 0; x < width; x++)
				{
					Color c = m_pixels[y * width + x];
					raw[o++] = ToByte(c.r);
					raw[o++] = ToByte(c.g);
					raw[o++] = ToByte(c.b);
					if (channels == 4)
						raw[o++] = ToByte(c.a);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			PutInt(header, 0, width);
			PutInt(header, 4, height);
			header[8] = 8;
			header[9] = (byte)(channels == 4 ? 6 : 2);
			WriteChunk(png, "IHDR", header);
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
				z.Write(raw, 0, raw.Length);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// <summary>Reads an 8-bit PNG (grey, grey+alpha, RGB or RGBA, not interlaced) and takes its size.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only PNG is read. JPG data, which Unity's LoadImage decodes, returns false here.
			if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71)
				return false;
			int w = 0, h = 0, colorType = 0;
			MemoryStream idat = new MemoryStream();
			int pos = 8;
			while (pos + 8 <= data.Length)
			{
				int len = GetInt(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				int body = pos + 8;
				if (len < 0 || body + len > data.Length)
					return false;
				if (type == "IHDR")
				{
					w = GetInt(data, body);
					h = GetInt(data, body + 4);
					colorType = data[body + 9];
					if (data[body + 8] != 8 || data[body + 12] != 0)
						return false;
				}
				else if (type == "IDAT")
				{
					idat.Write(data, body, len);
				}
				else if (type == "IEND")
				{
					break;
				}
				pos = body + len + 4;
			}
			int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
			if (channels == 0 || w <= 0 || h <= 0)
				return false;

			int stride = w * channels;
			byte[] raw = new byte[(stride + 1) * h];
			idat.Position = 0;
			using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
			{
				int read = 0, n;
				while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0)
					read += n;
				if (read < raw.Length)
					return false;
			}

			byte[] prev = new byte[stride];
			byte[] cur = new byte[stride];
			Resize(w, h);
			for (int row = 0; row < h; row++)
			{
				int filter = raw[row * (stride + 1)];
				Buffer.BlockCopy(raw, row * (stride + 1) + 1, cur, 0, stride);
				Unfilter(filter, cur, prev, channels);
				int y = h - 1 - row;
				for (int x = 0; x < w; x++)
				{
					int o = x * channels;
					float r, g, b, a = 1f;
					if (channels < 3)
					{
						r = g = b = cur[o] / 255f;
						if (channels == 2)
							a = cur[o + 1] / 255f;
					}
					else
					{
						r = cur[o] / 255f;
						g = cur[o + 1] / 255f;
						b = cur[o + 2] / 255f;
						if (channels == 4)
							a = cur[o + 3] / 255f;
					}
					m_pixels[y * w + x] = new Color(r, g, b, a);
				}
				byte[] t = prev; prev = cur; cur = t;
			}
			return true;
		}

		static void Unfilter(int filter, byte[] cur, byte[] prev, int bpp)
		{
			for (int i = 0; i < cur.Length; i++)
			{
				int left = i >= bpp ? cur[i - bpp] : 0;
				int up = prev[i];
				int upLeft = i >= bpp ? prev[i - bpp] : 0;
				int add;
				switch (filter)
				{
					case 1: add = left; break;
					case 2: add = up; break;
					case 3: add = (left + up) / 2; break;
					case 4:
						int p = left + up - upLeft;
						int pa = Math.Abs(p - left), pb = Math.Abs(p - up), pc = Math.Abs(p - upLeft);
						add = pa <= pb && pa <= pc ? left : pb <= pc ? up : upLeft;
						break;
					default: add = 0; break;
				}
				cur[i] = (byte)(cur[i] + add);
			}
		}

		static byte ToByte(float v)
		{
			return (byte)Math.Max(0, Math.Min(255, (int)Math.Round(v * 255f)));
		}

		static void PutInt(byte[] b, int o, int v)
		{
			b[o] = (byte)(v >> 24);
			b[o + 1] = (byte)(v >> 16);
			b[o + 2] = (byte)(v >> 8);
			b[o + 3] = (byte)v;
		}

		static int GetInt(byte[] b, int o)
		{
			return (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3];
		}

		static void WriteChunk(Stream s, string type, byte[] body)
		{
			byte[] head = new byte[8];
			PutInt(head, 0, body.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(body, 0, body.Length);
			uint crc = Crc(0xFFFFFFFFu, head, 4, 4);
			crc = Crc(crc, body, 0, body.Length) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			PutInt(tail, 0, (int)crc);
			s.Write(tail, 0, 4);
		}

		static uint[] s_crcTable;

		static uint Crc(uint crc, byte[] b, int start, int count)
		{
			if (s_crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				s_crcTable = table;
			}
			for (int i = start; i < start + count; i++)
				crc = s_crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}
	}

	/// <summary>A render target: its size is kept; nothing is drawn, so its pixels stay blank.</summary>
	public partial class RenderTexture : Texture
	{
		public static RenderTexture active;

		/// <summary>
		/// depth and format are ignored, and only the size is kept.
		/// </summary>
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}

		internal Color GetPixel(int x, int y)
		{
			return Color.clear;
		}
	}
}
