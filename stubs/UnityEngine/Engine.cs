// Stand-in for the Unity engine: the frame loop that the host program calls, and the scenes it builds.
// No rendering, no sound output and no collision response.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static readonly List<GameObject> Objects = new();	// the scene's objects, in the order they were made
		public static readonly Dictionary<string, Action> Scenes = new();	// scene builders, registered by the host
		public static readonly List<string> Sounds = new();	// names of the AudioSources played, for the host to show
		public static string Scene;
		public static int Frame;
		internal static string next;
		internal static readonly List<GameObject> doomed = new();
		static readonly List<(MonoBehaviour by, IEnumerator routine, int wake)> routines = new();
		static HashSet<(CircleCollider2D, CircleCollider2D)> contacts = new();

		public static void Load(string name)
		{
			foreach (var o in Objects)
			{
				o.destroyed = true;
			}
			Objects.Clear();
			routines.Clear();
			contacts.Clear();
			doomed.Clear();
			Scene = name;
			Frame = 0;
			next = null;
			Scenes[name]();
		}

		/// Takes a built object and its children out of the scene, to serve as a prefab.
		public static GameObject Prefab(GameObject prefab)
		{
			Objects.RemoveAll(Tree(prefab).Contains);
			return prefab;
		}

		internal static IEnumerable<GameObject> Tree(GameObject root) =>
			new[] { root }.Concat(root.transform.children.SelectMany(c => Tree(c.gameObject)));

		internal static void Resume(MonoBehaviour by, IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				var wait = routine.Current as WaitForSeconds;
				routines.Add((by, routine, Frame + (wait == null ? 1 : (int)Math.Round(wait.seconds / Time.deltaTime))));
			}
		}

		static void Send(GameObject to, string message, params object[] args)
		{
			foreach (var b in to.components.OfType<MonoBehaviour>().Where(b => b.started != (message == "Start")).ToList())
			{
				b.started = true;
				b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);
			}
		}

		/// One frame: Start, motion and contacts, Update, coroutines, destroys, then a pending scene load.
		public static void Step()
		{
			Frame++;
			for (int i = 0; i < Objects.Count; i++)
			{
				if (Objects[i].activeInHierarchy)
				{
					Send(Objects[i], "Start");
				}
			}
			var live = Objects.Where(o => o.activeInHierarchy).ToList();
			foreach (var body in live.Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null))
			{
				var p = body.transform.position;
				body.transform.position = new Vector3(p.x + body.velocity.x * Time.deltaTime, p.y + body.velocity.y * Time.deltaTime, p.z);
			}
			var circles = live.Select(o => o.GetComponent<CircleCollider2D>()).Where(c => c != null).ToList();
			var touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();
			for (int i = 0; i < circles.Count; i++)
			{
				for (int j = i + 1; j < circles.Count; j++)
				{
					var (a, b) = (circles[i], circles[j]);
					if ((a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null)
						&& Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius
						&& touching.Add((a, b)) && !contacts.Contains((a, b)))
					{
						Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
						Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
					}
				}
			}
			contacts = touching;
			foreach (var o in live.Where(o => o.activeInHierarchy))
			{
				Send(o, "Update");
			}
			foreach (var r in routines.ToList().Where(r => r.wake <= Frame || !r.by))
			{
				routines.Remove(r);
				if (r.by)
				{
					Resume(r.by, r.routine);
				}
			}
			foreach (var o in doomed.SelectMany(Tree).ToList())
			{
				o.destroyed = true;
				Objects.Remove(o);
			}
			doomed.Clear();
			if (next != null)
			{
				Load(next);
			}
		}
	}
}
