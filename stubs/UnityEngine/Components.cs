// Stand-in for the Unity 3.x engine's built-in components and assets: Renderer, Material, Shader,
// Texture2D, TextAsset, ScriptableObject, Rigidbody, Collider, Physics.Raycast, Camera, AudioSource,
// Animation, ParticleSystem, LensFlare. Nothing is drawn or simulated: each holds its values; a
// Rigidbody's forces change its velocity; a Collider is a sphere of its radius for Raycast; a Camera
// projects as a plain pinhole.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each class keeps Unity's values in plain fields. Texture2D stores one Color per pixel with
	/// row 0 at the bottom and writes its own PNG chunks and CRCs. Raycast tests the ray against
	/// every enabled collider on the default layers and keeps the nearest hit.
	/// </summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public class TextAsset : Object
	{
		private readonly string content;
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader in this stub, whereas Unity returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Material(Shader shader) { this.shader = shader; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		private Color[] pixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		/// <summary>
		/// The format and mipmap arguments are ignored, and every pixel keeps a full Color; in
		/// Unity, the format decides which channels are stored.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}
		public void SetPixel(int x, int y, Color c)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c;
		}
		// nothing is rendered: the screen reads back black
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
		}
		public void Apply() { }
		internal override void DestroyNow() { base.DestroyNow(); pixels = new Color[0]; }

		// a PNG file of the pixels (RGB, no filter, zlib-compressed at the fastest level)
		public byte[] EncodeToPNG()
		{
			System.IO.MemoryStream raw = new System.IO.MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255));
					raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255));
					raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255));
				}
			}
			System.IO.MemoryStream z = new System.IO.MemoryStream();
			using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true))
				zs.Write(raw.ToArray(), 0, (int)raw.Length);
			System.IO.MemoryStream png = new System.IO.MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, width);
			BigEndian(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = 2;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void BigEndian(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		private static void Chunk(System.IO.Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xffffffff;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] c = new byte[4];
			BigEndian(c, 0, (int)(crc ^ 0xffffffff));
			s.Write(c, 0, 4);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		private Material mat;
		public Material material
		{
			get { if (mat == null) mat = new Material((Shader)null); return mat; }
			set { mat = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f;
		public bool isKinematic, useGravity = true;
		public RigidbodyInterpolation interpolation;

		// a force acts over one physics step
		public void AddForce(Vector3 force)
		{
			if (!isKinematic) velocity += force / mass * Time.fixedDeltaTime;
		}
		public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force)); }
		public void AddTorque(Vector3 torque)
		{
			if (!isKinematic) angularVelocity += torque / mass * Time.fixedDeltaTime;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		// the collider is the sphere of this radius around its transform's position
		public float radius = 0.5f;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float best = Mathf.Infinity;
			bool hit = false;
			foreach (Collider c in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!c.enabled || (DefaultRaycastLayers & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 s = Vector3.Scale(c.transform.lossyScale, Vector3.one);
				float r = c.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
				Vector3 oc = ray.origin - c.transform.position;
				float b = Vector3.Dot(oc, ray.direction);
				float disc = b * b - (oc.sqrMagnitude - r * r);
				if (disc < 0) continue;
				float t = -b - Mathf.Sqrt(disc);
				// A ray that starts inside a sphere hits its far side in this stub; Unity does not
				// report a collider that the ray starts inside.
				if (t < 0) t = -b + Mathf.Sqrt(disc);
				if (t < 0 || t > best) continue;
				best = t;
				hit = true;
				hitInfo.collider = c;
				hitInfo.point = ray.GetPoint(t);
			}
			return hit;
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public int cullingMask = -1;
		public float depth;
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera)))
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		private float Focal { get { return Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		// a screen point (pixels, origin bottom left) to the ray from the camera through it
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 d = new Vector3(p.x - Screen.width * 0.5f, p.y - Screen.height * 0.5f, Focal);
			return new Ray(transform.position, transform.TransformDirection(d));
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 l = transform.InverseTransformDirection(w - transform.position);
			float z = l.z == 0 ? 1e-6f : l.z;
			return new Vector3(l.x * Focal / z + Screen.width * 0.5f, l.y * Focal / z + Screen.height * 0.5f, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 l = new Vector3((p.x - Screen.width * 0.5f) * p.z / Focal, (p.y - Screen.height * 0.5f) * p.z / Focal, p.z);
			return transform.position + transform.TransformDirection(l);
		}
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f, pitch = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop is called; in Unity, it turns false when the clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AnimationState
	{
		public string name;
		public float speed = 1f;
	}

	public class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string playing { get; private set; }

		// a clip of that name (the host's placeholder animation holds whatever clip is asked for)
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}
		/// <summary>
		/// Always returns true in this stub; Unity returns false when no clip has that name.
		/// </summary>
		public bool Play(string clip) { playing = clip; return true; }
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public bool isPlaying { get; private set; }
		public int particleCount;
		public void Play() { Play(true); }
		public void Play(bool withChildren) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		// alive while it plays or has particles
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			if (isPlaying || particleCount > 0) return true;
			if (withChildren)
				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
					if (ps != this && (ps.isPlaying || ps.particleCount > 0)) return true;
			return false;
		}
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
	}
}
