// Stands in for UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour, Transform and
// RectTransform. Nothing is rendered: objects, hierarchy, activation and the script lifecycle only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objectName = "";

		public string name
		{
			get { Component c = this as Component; return c != null && (object)c.go != null ? c.go.name : objectName; }
			set { Component c = this as Component; if (c != null && (object)c.go != null) c.go.name = value; else objectName = value; }
		}

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object other) { Object o = other as Object; return ((object)o != null || other == null) && this == o; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) { if ((object)obj != null) EngineHost.pendingDestroy.Add(obj); }

		/// <summary>
		/// A Component argument throws an InvalidCastException here, unlike Unity, which applies
		/// the call to the component's GameObject.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { ((GameObject)target).Root.keepOnLoad = true; }

		// Prefabs are GameObjects here.
		public static Object Instantiate(Object original) { return EngineHost.Instantiate((GameObject)original); }
		/// <summary>
		/// A Component original throws an InvalidCastException here, unlike Unity, which clones its
		/// GameObject and returns the copy's matching component.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		// Active objects only.
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		static IEnumerable<Object> FindObjectsOfType(Type type)
		{
			foreach (GameObject go in EngineHost.objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
			}
		}
	}

	public class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelfField = true, keepOnLoad, isPrefab;

		public GameObject(string name) : this(name, false) { components.Add(new Transform { go = this }); }
		internal GameObject(string name, bool noTransform) { this.name = name; EngineHost.objects.Add(this); }

		/// <summary>
		/// Any string is accepted here, unlike Unity, whose setter throws for a tag not defined in
		/// the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		internal GameObject Root { get { Transform t = transform; while (t.parentT != null) t = t.parentT; return t.go; } }

		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!activeSelfField || destroyed) return false;
				Transform p = transform.parentT;
				return p == null ? !isPrefab : p.go.activeInHierarchy;
			}
		}

		// Awake / OnEnable for components that become active, OnDisable and coroutine stop otherwise.
		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			activeSelfField = value;
			EngineHost.SyncTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return EngineHost.AddComponent(this, type); }

		public T GetComponent<T>() { foreach (Component c in components) if (c is T t) return t; return default(T); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components) if (c is T t) found.Add(t);
			foreach (Transform child in go.transform.children) Collect(child.go, includeInactive, found);
		}

		// Active objects only.
		public static GameObject Find(string name) { return EngineHost.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy); }
		/// <summary>
		/// An undefined tag gives null here, and FindGameObjectsWithTag gives an empty array,
		/// unlike Unity, where both throw.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			if (EngineHost.constructing) throw new InvalidOperationException("FindGameObjectWithTag may not be called from a script's constructor or field initializer; call it in Awake or Start.");
			return EngineHost.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineHost.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		// The scripts pass a value and DontRequireReceiver.
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { EngineHost.Broadcast(go, methodName, value); }
	}

	public class Behaviour : Component
	{
		bool enabledSelf = true;
		public bool enabled
		{
			get { return enabledSelf; }
			set { if (enabledSelf == value) return; enabledSelf = value; EngineHost.Sync(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, onEnabled, started;

		// Runs at once to the first yield.
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
		public void StopAllCoroutines() { EngineHost.StopCoroutines(this); }
	}

	// Positions are plain offsets: no rotation, and scale does not affect children.
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPos, scale = Vector3.one;

		internal Transform() { }

		public Transform parent { get { return parentT; } }
		// The world position stays.
		public void SetParent(Transform parent)
		{
			Vector3 world = position;
			if (parentT != null) parentT.children.RemoveAll(c => ReferenceEquals(c, this));
			parentT = parent;
			if (parent != null) parent.children.Add(this);
			position = world;
			EngineHost.SyncTree(go);
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		// A name, or a path of names separated by '/'.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
			return t;
		}
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.position + localPos; }
			set { localPos = parentT == null ? value : value - parentT.position; }
		}
		public Vector3 localScale { get { return scale; } set { scale = value; } }
	}

	// Anchors and pivot at the centre: rect is sizeDelta around the pivot.
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		public Vector2 anchoredPosition { get; set; }
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
	}

	public enum SendMessageOptions { DontRequireReceiver = 1 }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	// AddComponent adds the required components first.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
