// Stand-in for Unity's assets and requests: WWW (file:// from disk, http(s):// from the folder in
// the setting UNITY_WEB, the game server's stand-in), audio clips (WAV decoded here, MP3 through
// NLayer), textures with a real PNG encoder, materials and Resources.Load.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum AudioType { MPEG, WAV }

	public sealed class WWWForm
	{
		internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string name, string value) { fields[name] = value; }
		public void AddField(string name, int value) { fields[name] = value.ToString(); }
	}

	public sealed class WWW
	{
		private readonly string url;
		private readonly float doneAfter = -1;
		private byte[] data = new byte[0];
		private string failure;
		/// <summary>A file:// read is done at once; a web request only from the next frame, as in Unity.</summary>
		public bool isDone { get { return Engine.time > doneAfter; } }
		public byte[] bytes { get { return isDone ? data : new byte[0]; } }
		public string error { get { return isDone ? failure : null; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { return Texture2D.FromBytes(bytes); } }

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			Engine.Output("[www] " + (form == null ? "GET " : "POST ") + url);
			string path = null;
			if (url.StartsWith("file://")) path = url.Substring(7);
			else if (url.StartsWith("http://") || url.StartsWith("https://"))
			{
				doneAfter = Engine.time;
				string web = Environment.GetEnvironmentVariable("UNITY_WEB");
				if (string.IsNullOrEmpty(web)) { failure = "Could not resolve host: no network"; return; }
				string rest = url.Substring(url.IndexOf("//") + 2).Split('?')[0];
				path = Path.Combine(Path.GetFullPath(web), rest);
				if (!File.Exists(path)) { failure = "404 Not Found"; return; }
			}
			else { failure = "<url> malformed"; return; }
			try { data = File.ReadAllBytes(path); }
			catch (Exception e) { failure = "Couldn't open file " + path + ": " + e.Message; }
		}

		/// <summary>
		/// threeD and stream are ignored and the whole clip is decoded at once; Unity can stream
		/// when asked.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType type) { return error == null ? AudioClip.Decode(bytes, type, url) : null; }
		public AudioClip GetAudioClipCompressed(bool threeD, AudioType type) { return GetAudioClip(threeD, false, type); }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		private readonly Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		/// <summary>A PNG keeps its size; data that is not a PNG gives Unity's 8x8 placeholder.</summary>
		internal static Texture2D FromBytes(byte[] data)
		{
			bool png = data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
			// Only the size is taken from a PNG header; the image is not decoded, so pixels stay
			// transparent black, and a JPEG, which Unity would decode, also gives the placeholder.
			return png ? new Texture2D(BigEndian(data, 16), BigEndian(data, 20)) : new Texture2D(8, 8);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
		}

		/// <summary>
		/// Ignores miplevel and copies as much as fits; Unity writes the given mip level.
		/// </summary>
		public void SetPixels(Color[] colors, int miplevel) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		/// <summary>
		/// Does nothing, as pixels live only in memory; Unity uploads them to the GPU here.
		/// </summary>
		public void Apply() { }

		/// <summary>An 8-bit RGBA PNG, rows from the top as the format wants.</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					foreach (float v in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Round(Mathf.Clamp(v, 0, 1) * 255));
				}
			}
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] header = new byte[13];
			PutBigEndian(header, 0, width);
			PutBigEndian(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			byte[] n = new byte[4];
			PutBigEndian(n, 0, data.Length);
			s.Write(n);
			s.Write(body);
			PutBigEndian(n, 0, (int)Crc(body));
			s.Write(n);
		}

		private static uint Crc(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			return ~crc;
		}

		private static int BigEndian(byte[] d, int at) { return d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3]; }
		private static void PutBigEndian(byte[] d, int at, int v) { d[at] = (byte)(v >> 24); d[at + 1] = (byte)(v >> 16); d[at + 2] = (byte)(v >> 8); d[at + 3] = (byte)v; }
	}

	public sealed class Sprite : Object { }

	public sealed class Material : Object
	{
		private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Color color = new Color(1, 1, 1);

		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; textures = new Dictionary<string, Texture>(source.textures); }
		public void SetTexture(string property, Texture texture) { textures[property] = texture; }
	}

	public sealed class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public sealed class AudioClip : Object
	{
		private float[] data = new float[0];
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public int samples { get { return data.Length / channels; } }
		public float length { get { return (float)samples / frequency; } }
		/// <summary>
		/// Always true here, since clips hold all their samples from creation; Unity reports false
		/// while a clip is still loading.
		/// </summary>
		public bool isReadyToPlay { get { return true; } }

		/// <summary>A silent clip.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool threeD, bool stream)
		{
			return new AudioClip { name = name, data = new float[lengthSamples * channels], channels = channels, frequency = frequency };
		}

		/// <summary>Interleaved samples from a frame offset; reading past the end wraps round.</summary>
		public bool GetData(float[] target, int offsetSamples)
		{
			if (data.Length == 0) return false;
			for (int i = 0; i < target.Length; i++) target[i] = data[(offsetSamples * channels + i) % data.Length];
			return true;
		}

		internal static AudioClip Decode(byte[] bytes, AudioType type, string name)
		{
			try { return type == AudioType.MPEG ? Mp3(bytes, name) : Wav(bytes, name); }
			catch (Exception e)
			{
				Engine.Output("[audio] " + name + " is not " + type + " audio: " + e.Message);
				return null;
			}
		}

		private static AudioClip Mp3(byte[] bytes, string name)
		{
			using (NLayer.MpegFile mp3 = new NLayer.MpegFile(new MemoryStream(bytes)))
			{
				List<float> all = new List<float>();
				float[] buffer = new float[4096];
				int n;
				while ((n = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0) all.AddRange(buffer.Take(n));
				if (all.Count == 0) throw new InvalidDataException("no MPEG frames");
				return new AudioClip { name = name, data = all.ToArray(), channels = mp3.Channels, frequency = mp3.SampleRate };
			}
		}

		/// <summary>PCM WAV, 8 or 16 bits.</summary>
		private static AudioClip Wav(byte[] b, string name)
		{
			if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") throw new InvalidDataException("no RIFF WAVE header");
			AudioClip clip = new AudioClip { name = name };
			int bits = 16;
			for (int at = 12; at + 8 <= b.Length;)
			{
				string id = Encoding.ASCII.GetString(b, at, 4);
				int size = BitConverter.ToInt32(b, at + 4);
				if (id == "fmt ")
				{
					clip.channels = BitConverter.ToInt16(b, at + 10);
					clip.frequency = BitConverter.ToInt32(b, at + 12);
					bits = BitConverter.ToInt16(b, at + 22);
				}
				else if (id == "data")
				{
					int count = Math.Min(size, b.Length - at - 8) / (bits / 8);
					clip.data = new float[count];
					for (int i = 0; i < count; i++) clip.data[i] = bits == 8 ? (b[at + 8 + i] - 128) / 128f : BitConverter.ToInt16(b, at + 8 + i * 2) / 32768f;
				}
				at += 8 + size + (size & 1);
			}
			return clip;
		}
	}

	/// <summary>Plays against game time: time and timeSamples advance while it plays.</summary>
	public sealed class AudioSource : Behaviour
	{
		private float offset;
		private float startedAt;
		private bool playing;
		public AudioClip clip;
		/// <summary>
		/// Only stored, since the stub produces no sound; Unity plays at this volume.
		/// </summary>
		public float volume = 1f;
		public bool loop;

		public bool isPlaying { get { Settle(); return playing; } }
		/// <summary>
		/// With loop set, this keeps growing past the clip's length; Unity keeps a looping source's
		/// time within the clip.
		/// </summary>
		public float time { get { Settle(); return playing ? offset + Engine.time - startedAt : offset; } }
		public int timeSamples { get { return clip == null ? 0 : (int)(time * clip.frequency); } }

		public void Play()
		{
			if (clip == null) return;
			if (playing) offset = 0;
			playing = true;
			startedAt = Engine.time;
		}

		public void Pause()
		{
			offset = time;
			playing = false;
		}

		public void Stop()
		{
			playing = false;
			offset = 0;
		}

		private void Settle()
		{
			if (!playing || clip == null || loop || offset + Engine.time - startedAt < clip.length) return;
			Stop();
		}
	}

	public static class Resources
	{
		/// <summary>A file named name.* in the Resources folder beside the program.</summary>
		public static Object Load(string name)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
			if (file == null) return null;
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".wav": return AudioClip.Decode(File.ReadAllBytes(file), AudioType.WAV, name);
				case ".mp3": return AudioClip.Decode(File.ReadAllBytes(file), AudioType.MPEG, name);
				case ".png": return Texture2D.FromBytes(File.ReadAllBytes(file));
				default: return new TextAsset { name = name, text = File.ReadAllText(file) };
			}
		}
	}
}
