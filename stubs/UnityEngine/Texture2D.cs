// Stand-in for Unity's Texture and Texture2D: a real pixel buffer that encodes to PNG.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine {
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture {
		Color[] pixels;
		int w, h;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// The format and mipmap arguments are ignored, so every texture here holds one Color per
		/// pixel whatever format is asked for, whereas Unity stores the texture in the requested
		/// format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			w = width; h = height;
			pixels = new Color[width * height];
		}
		public override int width { get { return w; } set { } }
		public override int height { get { return h; } set { } }

		public void SetPixel(int x, int y, Color color) {
			if (x >= 0 && x < w && y >= 0 && y < h) pixels[y * w + x] = color;
		}
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) {
			if (colors.Length != pixels.Length) throw new ArgumentException("SetPixels: array size does not match the texture");
			Array.Copy(colors, pixels, pixels.Length);
		}
		/// <summary>
		/// Both Apply overloads do nothing here because the pixels exist only in this array; in
		/// Unity, Apply uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		// Nothing is rendered here, so the screen reads as black.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) {
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
		}

		// PNG, 8-bit RGBA, rows from the top (Unity's row 0 is the bottom).
		public byte[] EncodeToPNG() {
			MemoryStream raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--) {
				raw.WriteByte(0);
				for (int x = 0; x < w; x++) {
					Color c = pixels[y * w + x];
					raw.WriteByte(ToByte(c.r)); raw.WriteByte(ToByte(c.g)); raw.WriteByte(ToByte(c.b)); raw.WriteByte(ToByte(c.a));
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] ihdr = new byte[13];
			WriteInt(ihdr, 0, w); WriteInt(ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }
		static void WriteInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data) {
			byte[] head = new byte[8];
			WriteInt(head, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFFu;
			byte[] c = new byte[4];
			WriteInt(c, 0, (int)crc);
			s.Write(c, 0, 4);
		}
		static uint Crc(uint crc, byte[] data, int start, int count) {
			for (int i = start; i < start + count; i++) {
				crc ^= data[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return crc;
		}
	}
}
