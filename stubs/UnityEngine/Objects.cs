// Stand-in for the Unity engine: objects, components and behaviours, with the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		// False when null or destroyed, as Unity's objects test.
		public static implicit operator bool(Object o) => o != null && !o.destroyed && !(o is Component c && c.gameObject.destroyed);

		/// Copies the prefab with its children and components (their fields copied) into the scene.
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			var copy = Copy(original, null);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent)
		{
			var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
			copy.transform.parent = parent;
			copy.transform.rotation = original.transform.rotation;
			// Unlike Unity, which points references inside the copied hierarchy at the new copies,
			// this shallow field copy leaves them pointing at the prefab's objects.
			copy.components.AddRange(original.components.Skip(1).Select(c => c.CopyTo(copy)));
			foreach (var child in original.transform.children)
			{
				Copy(child.gameObject, copy.transform);
			}
			return copy;
		}

		/// Removes the object at the end of the frame.
		public static void Destroy(GameObject obj) => Engine.doomed.Add(obj);
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf = true;
		public readonly Transform transform;
		internal readonly List<Component> components = new();

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.Objects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// Only sets the flag; unlike Unity, no OnEnable or OnDisable is called.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);

		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal Component CopyTo(GameObject owner)
		{
			var copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Transform : Component
	{
		Vector3 own;
		Transform up;
		public Quaternion rotation;
		internal readonly List<Transform> children = new();

		// A child keeps no offset of its own: it stands where its parent stands.
		public Vector3 position { get => up ? up.position : own; set => own = value; }

		public Transform parent
		{
			get => up;
			set
			{
				// Unlike Unity, a new parent does not remove the transform from its old parent's
				// children list.
				up = value;
				value?.children.Add(this);
			}
		}

		public Transform FindChild(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

		public IEnumerator GetEnumerator() => children.GetEnumerator();
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}

	public class Collider2D : Component
	{
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
	}

	public class Collision2D
	{
		public GameObject gameObject { get; internal set; }
	}

	public class AudioSource : Component
	{
		public void Play() => Engine.Sounds.Add(gameObject.name);
	}

	public class Camera : Component
	{
		public float orthographicSize = 5;

		public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

		float PixelsPerUnit => Screen.height / (2 * orthographicSize);

		public Vector3 ScreenToWorldPoint(Vector3 p) =>
			new Vector3(transform.position.x + (p.x - Screen.width / 2f) / PixelsPerUnit, transform.position.y + (p.y - Screen.height / 2f) / PixelsPerUnit, 0);

		public Vector3 WorldToScreenPoint(Vector3 p) =>
			new Vector3(Screen.width / 2f + (p.x - transform.position.x) * PixelsPerUnit, Screen.height / 2f + (p.y - transform.position.y) * PixelsPerUnit, 0);
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class SerializeField : Attribute
	{
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}
}
