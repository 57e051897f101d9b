// Stands in for UnityEngine's Texture, Texture2D, TextureFormat, Sprite, Material and Renderer.
// Pixels are kept in memory, row 0 at the bottom as in Unity; PNG and JPEG through StbImageSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get; }
		public virtual int height { get; }
	}

	public class Texture2D : Texture
	{
		int w, h;
		Color32[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); }

		public override int width { get { return w; } }
		public override int height { get { return h; } }

		public Color GetPixel(int x, int y) { return pixels[Math.Clamp(y, 0, h - 1) * w + Math.Clamp(x, 0, w - 1)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }
		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { Check(colors.Length); Array.Copy(colors, pixels, pixels.Length); }
		public Color[] GetPixels() { return Array.ConvertAll(pixels, p => (Color)p); }
		public void SetPixels(Color[] colors) { Check(colors.Length); for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i]; }

		// The content is undefined after a resize, as in Unity: here blank.
		public bool Resize(int width, int height)
		{
			w = width;
			h = height;
			pixels = new Color32[width * height];
			return true;
		}
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[w * h * 4];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					Color32 p = pixels[y * w + x];
					int i = ((h - 1 - y) * w + x) * 4;
					raw[i] = p.r; raw[i + 1] = p.g; raw[i + 2] = p.b; raw[i + 3] = p.a;
				}
			return EncodePNG(raw, w, h);
		}

		internal static byte[] EncodePNG(byte[] rgbaTopDown, int width, int height)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WritePng(rgbaTopDown, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}

		// PNG or JPEG; the texture takes the image's size. False, and the texture unchanged, otherwise.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			ImageResult image;
			try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			if (image == null) return false;
			Resize(image.Width, image.Height);
			byte[] d = image.Data;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int i = ((h - 1 - y) * w + x) * 4;
					pixels[y * w + x] = new Color32(d[i], d[i + 1], d[i + 2], d[i + 3]);
				}
			return true;
		}

		void Check(int length) { if (length < pixels.Length) throw new ArgumentException("Array size must be at least width*height"); }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
	}

	public class Material : Object
	{
		public Texture mainTexture { get; set; }
	}

	// Its material is made on first use, as Unity instances a renderer's material.
	public class Renderer : Component
	{
		Material m;
		public Material material { get { return m ?? (m = new Material()); } set { m = value; } }
	}
}
