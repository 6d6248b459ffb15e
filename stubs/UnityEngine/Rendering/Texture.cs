// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture and their enums. Texture2D keeps its
// pixels in memory; EncodeToPNG writes a real PNG and LoadImage reads 8-bit PNGs (other data only
// gives a blank texture). ReadPixels has no screen to read, so it fills blank.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Default = 7,
		ARGBFloat = 11
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		Color32[] _pixels;

		/// <summary>Blank placeholder: one transparent pixel.</summary>
		public Texture2D() : this(1, 1) { }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// mipChain is ignored and pixels are always kept as Color32 whatever the format, so no mip
		/// levels exist.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			base.width = width;
			base.height = height;
			format = textureFormat;
		}

		public TextureFormat format { get; private set; }

		Color32[] pixels
		{
			get { return _pixels ?? (_pixels = new Color32[Math.Max(0, width * height)]); }
		}

		public void SetPixel(int x, int y, Color color)
		{
			// Coordinates outside the texture are dropped here, while Unity clamps or repeats them
			// by the texture's wrap mode.
			if (x >= 0 && y >= 0 && x < width && y < height)
				pixels[y * width + x] = color;
		}

		public Color GetPixel(int x, int y)
		{
			// Always clamps here, while Unity clamps or repeats by the wrap mode.
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}

		public void SetPixels(Color[] colors)
		{
			for (int i = 0; i < colors.Length && i < pixels.Length; i++)
				pixels[i] = colors[i];
		}

		public Color[] GetPixels()
		{
			Color[] r = new Color[pixels.Length];
			for (int i = 0; i < r.Length; i++)
				r[i] = pixels[i];
			return r;
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 1f));
		}

		public void Apply() { }

		public bool LoadImage(byte[] data)
		{
			int w, h;
			Color32[] decoded = Png.Decode(data, out w, out h);
			if (w <= 0 || h <= 0)
				return false;
			base.width = w;
			base.height = h;
			_pixels = decoded ?? new Color32[w * h];
			return true;
		}

		public byte[] EncodeToPNG()
		{
			return Png.Encode(pixels, width, height);
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			base.width = width;
			base.height = height;
			this.depth = depth;
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
		{
			this.format = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		public bool autoGenerateMips { get; set; } = true;

		/// <summary>
		/// Each call makes a new texture, and ReleaseTemporary does nothing, so unlike Unity no
		/// released temporary is ever reused.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	/// <summary>Does nothing: there is no GPU.</summary>
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}

	/// <summary>Minimal PNG writer and 8-bit non-interlaced reader.</summary>
	static class Png
	{
		static readonly uint[] _crcTable = MakeCrcTable();

		static uint[] MakeCrcTable()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}

		static uint Crc(byte[] type, byte[] data)
		{
			uint c = 0xFFFFFFFFu;
			foreach (byte b in type) c = _crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
			foreach (byte b in data) c = _crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}

		static void WriteBE(Stream s, uint v)
		{
			s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
		}

		static uint ReadBE(byte[] d, int i)
		{
			return (uint)(d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]);
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
			WriteBE(s, (uint)data.Length);
			s.Write(t, 0, 4);
			s.Write(data, 0, data.Length);
			WriteBE(s, Crc(t, data));
		}

		/// <summary>RGBA, 8 bits; the texture's bottom row is the image's last row.</summary>
		public static byte[] Encode(Color32[] px, int w, int h)
		{
			var raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++)
				{
					Color32 c = px[y * w + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true))
				raw.WriteTo(zs);
			var ihdr = new MemoryStream();
			WriteBE(ihdr, (uint)w); WriteBE(ihdr, (uint)h);
			ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// <summary>Gives the size of any PNG; pixels only for 8-bit, non-interlaced grey, RGB
		/// and RGBA images (else null).</summary>
		public static Color32[] Decode(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 33 || d[0] != 137 || d[1] != 80 || d[2] != 78 || d[3] != 71)
				return null;
			w = (int)ReadBE(d, 16);
			h = (int)ReadBE(d, 20);
			int depth = d[24], type = d[25], interlace = d[28];
			int channels = type == 0 ? 1 : type == 2 ? 3 : type == 4 ? 2 : type == 6 ? 4 : 0;
			if (depth != 8 || channels == 0 || interlace != 0)
				return null;
			var idat = new MemoryStream();
			for (int i = 8; i + 8 <= d.Length;)
			{
				int len = (int)ReadBE(d, i);
				string t = System.Text.Encoding.ASCII.GetString(d, i + 4, 4);
				if (t == "IDAT") idat.Write(d, i + 8, len);
				i += 12 + len;
			}
			idat.Position = 0;
			var raw = new MemoryStream();
			using (var zs = new ZLibStream(idat, CompressionMode.Decompress))
				zs.CopyTo(raw);
			byte[] r = raw.ToArray();
			int stride = w * channels;
			byte[] prev = new byte[stride], cur = new byte[stride];
			var px = new Color32[w * h];
			for (int row = 0, p = 0; row < h && p + 1 + stride <= r.Length; row++)
			{
				int f = r[p++];
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
					int x = r[p + i];
					if (f == 1) x += a;
					else if (f == 2) x += b;
					else if (f == 3) x += (a + b) / 2;
					else if (f == 4)
					{
						int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
						x += pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
					}
					cur[i] = (byte)x;
				}
				p += stride;
				int y = h - 1 - row;
				for (int x = 0; x < w; x++)
				{
					int o = x * channels;
					byte g = cur[o];
					px[y * w + x] = channels == 1 ? new Color32(g, g, g, 255)
						: channels == 2 ? new Color32(g, g, g, cur[o + 1])
						: new Color32(cur[o], cur[o + 1], cur[o + 2], channels == 4 ? cur[o + 3] : (byte)255);
				}
				byte[] tmp = prev; prev = cur; cur = tmp;
			}
			return px;
		}
	}
}
