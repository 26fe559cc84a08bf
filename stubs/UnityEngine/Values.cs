// Stand-in for Unity (not the engine itself): values, maths, the clock, input, resources and the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

		/// <summary>Degrees, turned about z, then x, then y.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			double half = System.Math.PI / 360;
			double cx = System.Math.Cos(x * half), sx = System.Math.Sin(x * half);
			double cy = System.Math.Cos(y * half), sy = System.Math.Sin(y * half);
			double cz = System.Math.Cos(z * half), sz = System.Math.Sin(z * half);
			return new Quaternion((float)(cy * sx * cz + sy * cx * sz), (float)(sy * cx * cz - cy * sx * sz),
				(float)(cy * cx * sz - sy * sx * cz), (float)(cy * cx * cz + sy * sx * sz));
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float u = 1 - t, s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -t : t;
			float x = a.x * u + b.x * s, y = a.y * u + b.y * s, z = a.z * u + b.z * s, w = a.w * u + b.w * s;
			float length = (float)System.Math.Sqrt(x * x + y * y + z * z + w * w);
			return new Quaternion(x / length, y / length, z / length, w / length);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

		public static Color red => new Color(1, 0, 0);

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}

	public static class Mathf
	{
		public static float Floor(float f) => (float)System.Math.Floor(f);
		public static float Clamp01(float value) => value < 0 ? 0 : value > 1 ? 1 : value;
		public static float Pow(float f, float p) => (float)System.Math.Pow(f, p);

		/// <summary>Goes from 0 up to length and back down, over and over.</summary>
		public static float PingPong(float t, float length)
		{
			float cycle = t - Floor(t / (length * 2)) * length * 2;
			return length - System.Math.Abs(cycle - length);
		}
	}

	public struct Keyframe
	{
		public float time, value;

		public Keyframe(float time, float value) => (this.time, this.value) = (time, value);
	}

	/// <summary>Straight lines between its keys.</summary>
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

		/// <summary>
		/// Unity's curves follow each key's tangents, which Keyframe(time, value) sets to zero, so
		/// they ease in and out between keys; this version goes straight.
		/// </summary>
		public float Evaluate(float time)
		{
			if (time <= keys[0].time)
			{
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					Keyframe from = keys[i - 1], to = keys[i];
					return from.value + (to.value - from.value) * (time - from.time) / (to.time - from.time);
				}
			}
			return keys[keys.Length - 1].value;
		}
	}

	/// <summary>On a fixed seed, so that runs repeat.</summary>
	public static class Random
	{
		internal static System.Random numbers = new System.Random(1);

		/// <summary>
		/// NextDouble stays below 1, so max itself never comes back, while Unity's float Range can
		/// return max.
		/// </summary>
		public static float Range(float min, float max) => min + (float)numbers.NextDouble() * (max - min);

		/// <summary>max is left out.</summary>
		public static int Range(int min, int max) => numbers.Next(min, max);
	}

	/// <summary>The clock that the frames advance, 60 frames a second.</summary>
	public static class Time
	{
		public static float deltaTime => 1 / 60f;
		public static float realtimeSinceStartup => Engine.frame / 60f;
	}

	public static class Debug
	{
		/// <summary>
		/// Writes to standard output with the frame clock in front, so a line reads like "1.25
		/// sound start". Unity writes to its own console instead.
		/// </summary>
		public static void Log(object message) => System.Console.WriteLine($"{Time.realtimeSinceStartup:0.00} {message}");
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
	}

	public enum KeyCode
	{
		Space,
		LeftArrow,
		RightArrow,
		C,
		R
	}

	/// <summary>
	/// Keys and buttons by name; the host presses and releases them and sets axes between frames. Down
	/// and Up hold for the one frame after the change.
	/// </summary>
	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetKey(KeyCode key) => GetButton(key.ToString());
		public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
		public static bool GetKeyUp(KeyCode key) => GetButtonUp(key.ToString());
		public static bool GetButton(string buttonName) => held.Contains(buttonName);
		public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
		public static bool GetButtonUp(string buttonName) => up.Contains(buttonName);
		/// <summary>
		/// An axis never set gives 0 here, and an unknown button reads as not held, where Unity
		/// throws for names not set up in its input manager.
		/// </summary>
		public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);

		public static void Press(string name) => _ = held.Add(name) && down.Add(name);
		public static void Release(string name) => _ = held.Remove(name) && up.Add(name);

		public static void SetAxis(string name, float value) => axes[name] = value;

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
		}

		internal static void Clear()
		{
			EndFrame();
			held.Clear();
			axes.Clear();
		}
	}

	/// <summary>Prefabs that the host added by name; a prefab is no part of the running scene.</summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static Object Load(string path, System.Type systemTypeInstance) =>
			prefabs.TryGetValue(path, out GameObject prefab) && systemTypeInstance.IsInstanceOfType(prefab) ? prefab : null;

		public static void Add(string path, GameObject prefab)
		{
			prefabs[path] = prefab;
			Engine.objects.RemoveAll(prefab.Tree().Contains);
		}
	}
}
