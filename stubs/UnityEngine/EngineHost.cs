// Not a Unity type: the player loop that Unity runs by itself. Frames run only when the host calls
// Frame(); this class also keeps the scene's objects, the coroutines and the deferred work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<string> pendingScreenshots = new List<string>();
		internal static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		internal static int frameCount;
		internal static double time;

		// Exceptions thrown by lifecycle methods, messages and coroutines: logged and kept here, and
		// the frame goes on, as in Unity.
		public static readonly List<Exception> Exceptions = new List<Exception>();

		// One frame: Start for new components, Update, coroutines, then the end of the frame
		// (WaitForEndOfFrame, screenshots, deferred destroys, async level loads). A frame first
		// waits (up to 5 s) for the web requests in flight, so runs do not outpace them.
		public static void Frame()
		{
			WaitForRequests(TimeSpan.FromSeconds(5));
			frameCount++;
			time += Time.deltaTime;
			Input.NextFrame();

			foreach (MonoBehaviour m in LiveBehaviours())
			{
				if (m.started || !m.onEnabled || m.destroyed) continue;
				m.started = true;
				if (Call(m, "Start") is IEnumerator routine) StartCoroutine(m, routine);
			}
			foreach (MonoBehaviour m in LiveBehaviours())
				if (m.started && m.onEnabled && !m.destroyed) Call(m, "Update");

			foreach (Coroutine c in coroutines.ToArray()) Poll(c);

			foreach (Coroutine c in coroutines.Where(c => c.wait is WaitForEndOfFrame).ToArray())
				if (!c.done) { if (Alive(c)) Step(c); else Kill(c); }
			foreach (string file in pendingScreenshots.ToArray()) WriteScreenshot(file);
			pendingScreenshots.Clear();
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
			KeyValuePair<string, AsyncOperation>[] loads = pendingLoads.ToArray();
			pendingLoads.Clear();
			foreach (var load in loads) { LoadLevel(load.Key); load.Value.isDone = true; }
		}

		// Runs frames until done() holds (checked before each frame), at most maxFrames.
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Frame();
			}
			return done();
		}

		// Sets a field, private or inherited, as Unity's scene loading sets serialized fields.
		public static void SetField(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f == null) continue;
				if (value != null && !f.FieldType.IsInstanceOfType(value) && f.FieldType.IsPrimitive) value = Convert.ChangeType(value, f.FieldType);
				f.SetValue(target, value);
				return;
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		// The key is down during the next frame and released in the frame after.
		public static void PressKey(KeyCode key) { Input.queued.Add(key); }

		// Takes an object and its children out of the scene, as a prefab asset: no lifecycle, not
		// found by Find, kept across level loads. Instantiate makes live copies of it.
		public static GameObject MakePrefab(GameObject go)
		{
			go.isPrefab = true;
			SyncTree(go);
			return go;
		}

		// Destroys every object and clears the engine's static state, for a clean start.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parentT == null) DestroyNow(go);
			objects.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			pendingScreenshots.Clear();
			pendingLoads.Clear();
			Exceptions.Clear();
			frameCount = 0;
			time = 0;
			Input.queued.Clear();
			Input.NextFrame();
			Input.NextFrame();
			PlayerPrefs.DeleteAll();
			Application.Reset();
			Screen.Reset();
			Handheld.Reset();
		}

		// ---- scene and lifecycle ----

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy) list.AddRange(go.components.OfType<MonoBehaviour>());
			return list;
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		// The most derived method of that name taking no argument or one, private ones included.
		static MethodInfo FindMethod(Type type, string name, bool oneArgument)
		{
			var key = (type, (oneArgument ? "1" : "0") + name);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (oneArgument ? 1 : 0));
			return methods[key] = found;
		}

		static object Call(MonoBehaviour m, string name)
		{
			MethodInfo method = FindMethod(m.GetType(), name, false);
			return method == null ? null : Invoke(m, method, null);
		}

		static object Invoke(MonoBehaviour m, MethodInfo method, object[] args)
		{
			try { return method.Invoke(m, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { Report(e); return null; }
		}

		static void Report(Exception e)
		{
			Exceptions.Add(e);
			Console.WriteLine("Exception: " + e);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(go, type);
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!go.components.Any(r.m_Type0.IsInstanceOfType)) AddComponent(go, r.m_Type0);
			Component c = Create(type);
			c.go = go;
			FillDefaults(c, 0);
			go.components.Add(c);
			Sync(c);
			return c;
		}

		// Set while a script's constructor and field initializers run, where Unity refuses scene lookups.
		internal static bool constructing;

		static Component Create(Type type)
		{
			constructing = true;
			try { return (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			finally { constructing = false; }
		}

		// A RectTransform takes the Transform's place, keeping parent, children and position.
		static Transform ReplaceTransform(GameObject go, Type type)
		{
			Transform old = go.transform;
			if (type.IsInstanceOfType(old)) return old;
			Transform t = (Transform)Create(type);
			t.go = go;
			t.parentT = old.parentT;
			if (t.parentT != null) t.parentT.children[t.parentT.children.FindIndex(c => ReferenceEquals(c, old))] = t;
			t.children.AddRange(old.children);
			foreach (Transform child in t.children) child.parentT = t;
			t.localPos = old.localPos;
			t.scale = old.scale;
			go.components[0] = t;
			old.destroyed = true;
			return t;
		}

		// Brings a component's state in line with its object's: Awake once active, OnEnable or
		// OnDisable as it becomes live or not; coroutines stop when the object is inactive.
		internal static void Sync(Component c)
		{
			MonoBehaviour m = c as MonoBehaviour;
			if ((object)m == null || m.destroyed || (object)m.go == null) return;
			bool active = m.go.activeInHierarchy;
			if (active && !m.awoken)
			{
				m.awoken = true;
				Call(m, "Awake");
				if (m.destroyed) return;
				active = m.go.activeInHierarchy;
			}
			bool live = active && m.enabled;
			if (live && !m.onEnabled) { m.onEnabled = true; Call(m, "OnEnable"); }
			else if (!live && m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
			if (!active) StopCoroutines(m);
		}

		internal static void SyncTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Sync(c);
			foreach (Transform child in go.transform.children.ToArray()) SyncTree(child.go);
		}

		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.destroyed) return;
			if (o is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.go);
				foreach (Component c in go.components.ToArray().Reverse()) DestroyComponent(c);
				Transform parent = go.transform.parentT;
				if (parent != null) parent.children.RemoveAll(c => ReferenceEquals(c, go.transform));
				go.destroyed = true;
				objects.RemoveAll(g => ReferenceEquals(g, go));
			}
			else if (o is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
				DestroyComponent(c);
				c.go.components.RemoveAll(x => ReferenceEquals(x, c));
			}
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour m)
			{
				if (m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
				if (m.awoken) Call(m, "OnDestroy");
				StopCoroutines(m);
			}
			c.destroyed = true;
		}

		// Calls the one-argument method of that name on every MonoBehaviour of the object and its children.
		internal static void Broadcast(GameObject go, string name, object value)
		{
			foreach (Transform target in go.GetComponentsInChildren<Transform>())
			{
				if (!target.go.activeInHierarchy) continue;
				foreach (MonoBehaviour m in target.go.components.OfType<MonoBehaviour>().ToArray())
				{
					MethodInfo method = FindMethod(m.GetType(), name, true);
					if (method != null) Invoke(m, method, new[] { value });
				}
			}
		}

		// ---- levels ----

		internal static void LoadLevel(string name)
		{
			Application.level = name;
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parentT == null && !go.keepOnLoad && !go.isPrefab) DestroyNow(go);
		}

		static void WriteScreenshot(string file)
		{
			int w = Screen.width, h = Screen.height;
			byte[] white = new byte[w * h * 4];
			Array.Fill(white, (byte)255);
			string path = Path.Combine(Application.persistentDataPath, file);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, Texture2D.EncodePNG(white, w, h));
		}

		// ---- Instantiate: a memberwise copy of every component; lists, arrays and serializable
		// classes are copied deeply, and references to objects inside the original lead to the
		// copy's counterparts (listeners too) ----

		internal static GameObject Instantiate(GameObject original)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(original, null, map, pairs);
			root.name = original.name + "(Clone)";
			foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map, 0);
			SyncTree(root);
			return root;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(original.name, true) { tag = original.tag };
			copy.activeSelfField = original.activeSelfField;
			map[original] = copy;
			foreach (Component c in original.components)
			{
				Component n = Create(c.GetType());
				n.go = copy;
				copy.components.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			copy.transform.parentT = parent;
			if (parent != null) parent.children.Add(copy.transform);
			foreach (Transform child in original.transform.children) CloneTree(child.go, copy.transform, map, pairs);
			return copy;
		}

		static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& (IsEngine(t) || (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System")));
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			return IsSerializableClass(t);
		}

		// The fields Unity serializes: public or [SerializeField] fields of serializable types.
		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			return Fields(type).Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && IsSerializableType(f.FieldType));
		}

		// Instance fields up to Component, without the engine's own [NonSerialized] state.
		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsNotSerialized) yield return f;
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Fields(source.GetType())) f.SetValue(target, Copy(f.GetValue(source), map, depth));
		}

		static object Copy(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsValueType || value is string) return value;
			if (value is Delegate d) return Remap(d, map);
			if (depth > 10) return null;
			if (value is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)value) n.Add(Copy(e, map, depth + 1));
				return n;
			}
			if (!IsSerializableClass(t)) return value;
			object copy = New(t);
			CopyFields(value, copy, map, depth + 1);
			return copy;
		}

		// Listeners on objects inside the original call the copy's counterparts.
		static Delegate Remap(Delegate d, Dictionary<object, object> map)
		{
			Delegate result = null;
			foreach (Delegate part in d.GetInvocationList())
			{
				Delegate p = part;
				if (part.Target is Object o && map.TryGetValue(o, out object n)) p = Delegate.CreateDelegate(part.GetType(), n, part.Method);
				result = Delegate.Combine(result, p);
			}
			return result;
		}

		static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		// As Unity's serializer: null serialized strings, lists, arrays and serializable classes of
		// a script get an empty value.
		static void FillDefaults(object target, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (IsEngine(f.DeclaringType) || f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				object value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
					: t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(t)
					: IsSerializableClass(t) ? New(t) : null;
				if (value == null) continue;
				if (IsSerializableClass(t)) FillDefaults(value, depth + 1);
				f.SetValue(target, value);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.destroyed || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static bool Alive(Coroutine c) { return !c.owner.destroyed && c.owner.go.activeInHierarchy; }

		internal static void Kill(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (ReferenceEquals(c.owner, owner)) Kill(c);
		}

		static void Poll(Coroutine c)
		{
			if (c.done) return;
			if (!Alive(c)) { Kill(c); return; }
			object w = c.wait;
			if (w is Coroutine || w is WaitForEndOfFrame || frameCount <= c.yieldFrame) return;
			bool ready = w is WaitForSeconds ? time >= c.resumeAt - 1e-9
				: w is WWW www ? www.isDone
				: w is AsyncOperation op ? op.isDone
				: true;
			if (ready) Step(c);
		}

		// Runs the routine to its next yield and records what it waits on.
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				c.wait = null;
				bool more;
				try { more = c.routine.MoveNext(); }
				catch (Exception e) { Report(e); Kill(c); return; }
				if (c.done) return;
				if (!more) { Finish(c); return; }
				object y = c.routine.Current;
				if (y is Coroutine child)
				{
					if (child.done) continue;
					c.wait = child;
					child.waiters.Add(c);
					return;
				}
				c.wait = y;
				c.yieldFrame = frameCount;
				if (y is WaitForSeconds s) c.resumeAt = time + s.seconds;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			Kill(c);
			foreach (Coroutine w in c.waiters.ToArray())
				if (!w.done && w.wait == c) { if (Alive(w)) Step(w); else Kill(w); }
		}

		// ---- web requests in flight ----

		static readonly object requestGate = new object();
		static int requestsInFlight;

		internal static void RequestStarted() { lock (requestGate) requestsInFlight++; }
		internal static void RequestFinished() { lock (requestGate) { requestsInFlight--; Monitor.PulseAll(requestGate); } }

		static void WaitForRequests(TimeSpan limit)
		{
			DateTime end = DateTime.UtcNow + limit;
			lock (requestGate)
				while (requestsInFlight > 0)
				{
					TimeSpan left = end - DateTime.UtcNow;
					if (left <= TimeSpan.Zero || !Monitor.Wait(requestGate, left)) break;
				}
		}
	}
}
