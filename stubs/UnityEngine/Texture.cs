// Stands in for the Unity engine: textures, the device cameras (a blank frame each) and PNG encoding.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color32[] _pixels;

		/// <summary>
		/// Format and mipChain are ignored here and pixels are always kept as 32-bit colours, while
		/// in Unity the format sets the storage.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			_pixels = new Color32[width * height];
		}

		public static Texture2D blackTexture => new Texture2D(4, 4, TextureFormat.RGB24, false);

		public void SetPixels32(Color32[] colors) => _pixels = (Color32[])colors.Clone();
		/// <summary>
		/// Does nothing here, while Unity uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (var y = height - 1; y >= 0; y--) {
				raw.WriteByte(0);
				for (var x = 0; x < width; x++) {
					var p = _pixels[y * width + x];
					raw.Write(new[] { p.r, p.g, p.b, p.a });
				}
			}
			var data = new MemoryStream();
			using (var zlib = new ZLibStream(data, CompressionLevel.Optimal, true)) {
				raw.WriteTo(zlib);
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
			Chunk(png, "IDAT", data.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte[] BigEndian(int value) => BitConverter.GetBytes(value).Reverse().ToArray();

		static void Chunk(Stream png, string type, byte[] data)
		{
			var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xffffffff;
			foreach (var b in body) {
				crc ^= b;
				for (var k = 0; k < 8; k++) {
					crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			png.Write(BigEndian(data.Length));
			png.Write(body);
			png.Write(BigEndian((int)~crc));
		}
	}

	public struct WebCamDevice
	{
		public string name;
		public bool isFrontFacing;
	}

	// A phone held upright: the sensor's frame is landscape and turned 90 degrees.
	public class WebCamTexture : Texture
	{
		// a test may set a device with fewer cameras
		public static WebCamDevice[] devices = {
			new WebCamDevice { name = "Back Camera", isFrontFacing = false },
			new WebCamDevice { name = "Front Camera", isFrontFacing = true },
		};

		public readonly string deviceName;
		public bool isPlaying { get; private set; }
		public override int width => isPlaying ? 1280 : 16;
		public override int height => isPlaying ? 720 : 16;
		public int videoRotationAngle => isPlaying ? 90 : 0;
		public bool videoVerticallyMirrored => false;

		public WebCamTexture(string deviceName) { this.deviceName = name = deviceName; }

		public void Play()
		{
			isPlaying = true;
			Console.WriteLine("WebCamTexture.Play: " + deviceName);
		}

		public void Stop()
		{
			isPlaying = false;
			Console.WriteLine("WebCamTexture.Stop: " + deviceName);
		}

		public Color32[] GetPixels32() => Enumerable.Repeat(new Color32 { r = 128, g = 128, b = 128, a = 255 }, width * height).ToArray();
	}
}
