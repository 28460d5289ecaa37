// Stand-in for the Unity engine: values, maths, input, settings and scene loading, as the game calls them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static float Distance(Vector2 a, Vector2 b) => Vector3.Distance(a, b);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	// Keeps the Euler angles it was made from.
	public struct Quaternion
	{
		public Vector3 eulerAngles;

		public static Quaternion identity => default;

		public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Sin(float f) => (float)Math.Sin(f);
	}

	public static class Random
	{
		static readonly System.Random source = new();

		public static float Range(float min, float max) => min + (float)source.NextDouble() * (max - min);
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at one sixtieth of a second, unlike Unity's measured frame time, so 60 frames make
		/// exactly one second.
		/// </summary>
		public static float deltaTime => 1 / 60f;
	}

	public static class Screen
	{
		public const int width = 1280, height = 720;
	}

	/// Input state, set by the host for each frame.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static int touchCount;
		public static readonly bool[] held = new bool[3];	// mouse buttons held this frame
		public static bool pressed;	// mouse button 0 went down this frame

		public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" && pressed;
		public static bool GetButton(string buttonName) => buttonName == "Fire1" && held[0];
		public static bool GetMouseButton(int button) => held[button];
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point)
		{
			foreach (var o in Engine.Objects)
			{
				var c = o.GetComponent<CircleCollider2D>();
				if (o.activeInHierarchy && c != null && Vector2.Distance(o.transform.position, point) <= c.radius)
				{
					return c;
				}
			}
			return null;
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory for the process, unlike Unity, which saves them between runs.
		/// </summary>
		static readonly Dictionary<string, int> ints = new();

		public static void SetInt(string key, int value) => ints[key] = value;
		public static int GetInt(string key) => ints.GetValueOrDefault(key);
	}

	public static class Application
	{
		public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// The named scene replaces the current one at the end of the frame.
		public static void LoadScene(string sceneName) => Engine.next = sceneName;
	}
}
