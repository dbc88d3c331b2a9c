// Stands in for the engine's player loop and scene: the live objects, their lifecycle calls, coroutines, the destroy queue and level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class World
	{
		internal static List<GameObject> s_Objects = new List<GameObject>();
		internal static bool s_MakingPrefab;
		internal static bool s_InFrame;
		internal static int s_Building;
		static List<Component> s_PendingWake = new List<Component>();
		static List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static List<string> s_LevelNames = new List<string>();
		internal static Dictionary<string, Action> s_Levels = new Dictionary<string, Action>();
		internal static Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
		static string s_PendingLevel;
		static Dictionary<long, KeyValuePair<Collider, Collider>> s_Touching = new Dictionary<long, KeyValuePair<Collider, Collider>>();
		static Dictionary<Type, Dictionary<string, List<MethodInfo>>> s_Methods = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();
		static Dictionary<string, Type> s_TypesByName = new Dictionary<string, Type>();

		internal static void Clear()
		{
			foreach (GameObject g in s_Objects.ToArray()) g.m_Destroyed = true;
			s_Objects.Clear();
			s_PendingWake.Clear();
			s_DestroyQueue.Clear();
			s_Coroutines.Clear();
			s_LevelNames.Clear();
			s_Levels.Clear();
			s_Prefabs.Clear();
			s_PendingLevel = null;
			s_Touching.Clear();
			s_MakingPrefab = false;
			s_InFrame = false;
			s_Building = 0;
		}

		// ---- the scene

		internal static void AddToScene(GameObject go)
		{
			go.m_InScene = !s_MakingPrefab;
			if (go.m_InScene) s_Objects.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject g in s_Objects.ToArray())
				if (!g.m_Destroyed && g.m_InScene) yield return g;
		}

		internal static void CollectTree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform c in go.m_Transform.m_Children) CollectTree(c.m_GameObject, into);
		}

		internal static bool ActiveInTemplate(GameObject g)
		{
			for (Transform t = g.m_Transform; t != null; t = t.m_Parent)
				if (!t.m_GameObject.m_ActiveSelf) return false;
			return true;
		}

		// A child takes its parent's place in or out of the scene.
		internal static void Reparented(GameObject go, Transform newParent)
		{
			if (newParent != null && newParent.m_GameObject.m_InScene != go.m_InScene)
			{
				List<GameObject> all = new List<GameObject>();
				CollectTree(go, all);
				bool inScene = newParent.m_GameObject.m_InScene;
				foreach (GameObject g in all)
				{
					g.m_InScene = inScene;
					if (inScene) s_Objects.Add(g); else s_Objects.Remove(g);
				}
			}
			RefreshTree(go);
		}

		internal static List<Object> FindAll(Type type)
		{
			List<Object> found = new List<Object>();
			bool wantObjects = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject g in SceneObjects())
			{
				if (!g.activeInHierarchy) continue;
				if (wantObjects) found.Add(g);
				foreach (Component c in g.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found;
		}

		internal static Component[] ToArray(List<Component> list, Type type)
		{
			Array a = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) a.SetValue(list[i], i);
			return (Component[])a;
		}

		internal static bool IsNamed(Type t, string name)
		{
			return t.Name == name || t.FullName == name;
		}

		// A component class by name, in any loaded assembly.
		internal static Type FindType(string className)
		{
			Type found;
			if (s_TypesByName.TryGetValue(className, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && IsNamed(t, className) && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
				if (found != null) break;
			}
			if (found != null) s_TypesByName[className] = found;
			return found;
		}

		// ---- lifecycle

		static bool DeferWake { get { return !s_InFrame || s_Building > 0; } }

		// Brings a script's Awake, OnEnable and OnDisable in line with its object and its enabled flag.
		internal static void Refresh(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.m_Destroyed || c.m_GameObject == null) return;
			GameObject go = c.m_GameObject;
			bool active = go.activeInHierarchy;
			bool on = active && mb.m_Enabled;
			// Awake and OnEnable are not called at once here when this runs outside a frame or
			// while a level is being built. The script waits in the pending list until WakePending
			// runs at the start of the next frame or at the end of the load. Unity calls Awake and
			// OnEnable at once inside Instantiate or AddComponent for an active object.
			if (active && (!c.m_Awoken || (on && !c.m_EnableState)) && DeferWake)
			{
				if (!s_PendingWake.Contains(c)) s_PendingWake.Add(c);
				return;
			}
			if (active && !c.m_Awoken)
			{
				c.m_Awoken = true;
				Call(c, "Awake");
				if (c.m_Destroyed) return;
				active = go.activeInHierarchy;
				on = active && mb.m_Enabled;
			}
			if (on && !c.m_EnableState)
			{
				c.m_EnableState = true;
				Call(c, "OnEnable");
			}
			else if (!on && c.m_EnableState)
			{
				c.m_EnableState = false;
				Call(c, "OnDisable");
			}
			if (!go.activeInHierarchy) StopCoroutines(mb, null, null);
		}

		internal static void RefreshTree(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			CollectTree(go, all);
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray()) Refresh(c);
		}

		internal static void WakePending()
		{
			while (s_PendingWake.Count > 0 && !DeferWake)
			{
				List<Component> pending = new List<Component>(s_PendingWake);
				s_PendingWake.Clear();
				foreach (Component c in pending) Refresh(c);
			}
		}

		static List<MonoBehaviour> LiveScripts()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in s_Objects.ToArray())
			{
				if (g.m_Destroyed || !g.m_InScene) continue;
				foreach (Component c in g.m_Components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) list.Add(mb);
				}
			}
			return list;
		}

		static bool Running(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_EnableState && mb.m_GameObject.activeInHierarchy; }

		// One frame, in the engine's order.
		internal static void Frame()
		{
			s_InFrame = true;
			try
			{
				WakePending();
				foreach (MonoBehaviour mb in LiveScripts())
					if (Running(mb) && !mb.m_Started) { mb.m_Started = true; Call(mb, "Start"); }
				// FixedUpdate runs exactly once per frame here, before Update. Unity runs it zero
				// or more times per frame, once for each fixed time step that has passed.
				foreach (MonoBehaviour mb in LiveScripts())
					if (Running(mb) && mb.m_Started) Call(mb, "FixedUpdate");
				foreach (MonoBehaviour mb in LiveScripts())
				{
					if (!Running(mb)) continue;
					if (!mb.m_Started) { mb.m_Started = true; Call(mb, "Start"); if (!Running(mb)) continue; }
					Call(mb, "Update");
				}
				RunCoroutines(false);
				foreach (GameObject g in s_Objects.ToArray())
				{
					if (!g.activeInHierarchy) continue;
					foreach (Component c in g.m_Components.ToArray())
						if (!c.m_Destroyed) c.Tick(Time.deltaTime);
				}
				foreach (MonoBehaviour mb in LiveScripts())
					if (Running(mb) && mb.m_Started) Call(mb, "LateUpdate");
				// OnGUI is called once per frame here. Unity calls it once per GUI event, which
				// usually means several times per frame (layout, repaint and input).
				foreach (MonoBehaviour mb in LiveScripts())
					if (Running(mb) && mb.m_Started) Call(mb, "OnGUI");
				Triggers();
				RunCoroutines(true);
				FlushDestroyQueue();
				if (s_PendingLevel != null)
				{
					string level = s_PendingLevel;
					s_PendingLevel = null;
					LoadNow(level);
				}
				s_Objects.RemoveAll(g => g.m_Destroyed || !g.m_InScene);
			}
			finally
			{
				s_InFrame = false;
			}
		}

		// ---- calling scripts by name

		static List<MethodInfo> Methods(Type type, string name)
		{
			Dictionary<string, List<MethodInfo>> byName;
			if (!s_Methods.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, List<MethodInfo>>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.IsGenericMethodDefinition) continue;
						ParameterInfo[] ps = m.GetParameters();
						if (ps.Length > 1 || (ps.Length == 1 && ps[0].ParameterType.IsByRef)) continue;
						List<MethodInfo> list;
						if (!byName.TryGetValue(m.Name, out list)) byName[m.Name] = list = new List<MethodInfo>();
						list.Add(m);
					}
				}
				s_Methods[type] = byName;
			}
			List<MethodInfo> found;
			return byName.TryGetValue(name, out found) ? found : null;
		}

		static MethodInfo Pick(List<MethodInfo> ms, object arg, bool hasArg, out bool passArg)
		{
			passArg = false;
			if (ms == null) return null;
			if (hasArg)
			{
				foreach (MethodInfo m in ms)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length != 1) continue;
					Type pt = ps[0].ParameterType;
					if (arg == null ? (!pt.IsValueType || Nullable.GetUnderlyingType(pt) != null) : pt.IsInstanceOfType(arg)) { passArg = true; return m; }
				}
			}
			foreach (MethodInfo m in ms)
				if (m.GetParameters().Length == 0) return m;
			if (!hasArg)
				foreach (MethodInfo m in ms) { passArg = true; return m; }
			return null;
		}

		internal static void Call(Component c, string name)
		{
			object result;
			TryCall(c, name, null, false, true, out result);
		}

		// Calls the script's method of that name, with or without the one argument; a coroutine it returns is started.
		internal static bool TryCall(Component c, string name, object arg, bool hasArg, bool startCoroutine, out object result)
		{
			result = null;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return false;
			bool passArg;
			MethodInfo m = Pick(Methods(c.GetType(), name), arg, hasArg, out passArg);
			if (m == null) return false;
			object[] args = null;
			if (passArg)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				args = new object[] { hasArg ? arg : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try
			{
				result = m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return true;
			}
			if (startCoroutine && result is IEnumerator && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
				StartCoroutine(mb, (IEnumerator)result, null);
			return true;
		}

		internal static bool Send(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			bool any = false;
			if (!go.m_Destroyed && go.activeInHierarchy)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					if (c.m_Destroyed) continue;
					object result;
					any |= TryCall(c, name, arg, hasArg, true, out result);
				}
			}
			if (!any && options == SendMessageOptions.RequireReceiver) NoReceiver(go, name);
			return any;
		}

		internal static void NoReceiver(GameObject go, string name)
		{
			Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}

		// ---- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			if (routine == null) return null;
			Coroutine co = new Coroutine();
			co.m_Owner = mb;
			co.m_MethodName = methodName;
			co.m_Routine = routine;
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb, string methodName, IEnumerator routine)
		{
			foreach (Coroutine co in s_Coroutines)
			{
				if (co.m_Owner != (object)mb) continue;
				if (methodName != null && co.m_MethodName != methodName) continue;
				if (routine != null && co.m_Routine != routine) continue;
				co.m_Done = true;
			}
		}

		static void Advance(Coroutine co)
		{
			co.m_LastFrame = Time.frameCount;
			co.m_WaitingOn = null;
			co.m_ResumeAt = 0f;
			while (!co.m_Done && co.m_Stack.Count > 0)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					co.m_Done = true;
					return;
				}
				if (co.m_Done) return;
				if (!moved) { co.m_Stack.Pop(); continue; }
				object y = top.Current;
				if (y == null) return;
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null) { co.m_ResumeAt = Time.time + w.m_Seconds; return; }
				if (y is WaitForEndOfFrame) { co.m_EndOfFrame = true; return; }
				Coroutine inner = y as Coroutine;
				if (inner != null)
				{
					if (inner.m_Done) continue;
					co.m_WaitingOn = inner;
					return;
				}
				IEnumerator nested = y as IEnumerator;
				if (nested != null) { co.m_Stack.Push(nested); continue; }
				// Any other yielded value resumes on the next frame, as null does. Unity handles
				// some engine types differently, for example resuming after WaitForFixedUpdate
				// only once the next fixed step has run.
				return;
			}
			co.m_Done = true;
			// Those that wait on this one go on at once.
			foreach (Coroutine waiter in s_Coroutines.ToArray())
				if (waiter.m_WaitingOn == co && !waiter.m_Done && !waiter.m_Owner.m_Destroyed && waiter.m_Owner.m_GameObject.activeInHierarchy) Advance(waiter);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				MonoBehaviour mb = co.m_Owner;
				if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) { co.m_Done = true; continue; }
				if (endOfFrame)
				{
					if (!co.m_EndOfFrame) continue;
					co.m_EndOfFrame = false;
				}
				else
				{
					if (co.m_EndOfFrame || co.m_LastFrame == Time.frameCount) continue;
					if (co.m_WaitingOn != null && !co.m_WaitingOn.m_Done) continue;
					if (Time.time < co.m_ResumeAt) continue;
				}
				Advance(co);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// ---- destroying

		internal static void QueueDestroy(Object o, float t)
		{
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + Mathf.Max(0f, t)));
		}

		static void FlushDestroyQueue()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				List<Object> due = new List<Object>();
				for (int i = 0; i < s_DestroyQueue.Count; i++)
				{
					if (s_DestroyQueue[i].Value <= Time.time)
					{
						due.Add(s_DestroyQueue[i].Key);
						s_DestroyQueue.RemoveAt(i--);
					}
				}
				if (due.Count == 0) return;
				foreach (Object o in due) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o)) return;
			GameObject go = o as GameObject;
			if (go != null) { DestroyGameObject(go); return; }
			Component c = o as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					return;
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					StopCoroutines(mb, null, null);
					if (mb.m_EnableState) { mb.m_EnableState = false; Call(mb, "OnDisable"); }
					if (mb.m_Awoken) Call(mb, "OnDestroy");
				}
				c.m_Destroyed = true;
				if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
				s_PendingWake.Remove(c);
				return;
			}
			o.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroyed || go.m_Dying) return;
			List<GameObject> all = new List<GameObject>();
			CollectTree(go, all);
			foreach (GameObject g in all) g.m_Dying = true;
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null) continue;
					StopCoroutines(mb, null, null);
					if (mb.m_EnableState) { mb.m_EnableState = false; Call(mb, "OnDisable"); }
				}
			}
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");
				}
			}
			Transform p = go.m_Transform.m_Parent;
			if (p != null) p.m_Children.Remove(go.m_Transform);
			go.m_Transform.m_Parent = null;
			foreach (GameObject g in all)
			{
				g.m_Destroyed = true;
				foreach (Component c in g.m_Components)
				{
					c.m_Destroyed = true;
					s_PendingWake.Remove(c);
				}
			}
		}

		// ---- levels

		internal static void RequestLevel(string name)
		{
			if (!s_Levels.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			s_PendingLevel = name;
			Application.s_IsLoadingLevel = true;
		}

		// Destroys every root not kept by DontDestroyOnLoad, then builds the level as the host set it out.
		internal static void LoadNow(string name)
		{
			Action build;
			if (!s_Levels.TryGetValue(name, out build)) return;
			Application.s_IsLoadingLevel = true;
			foreach (GameObject g in s_Objects.ToArray())
				if (!g.m_Destroyed && g.m_InScene && g.m_Transform.m_Parent == null && !g.m_DontDestroyOnLoad) DestroyGameObject(g);
			s_Objects.RemoveAll(g => g.m_Destroyed);
			Application.s_LoadedLevelName = name;
			Application.s_LoadedLevel = s_LevelNames.IndexOf(name);
			s_Building++;
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_Building--; }
			WakePending();
			Application.s_IsLoadingLevel = false;
		}

		// ---- triggers

		static long PairKey(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			if (x > y) { int t = x; x = y; y = t; }
			return ((long)x << 32) | (uint)y;
		}

		static void Triggers()
		{
			List<Collider> live = new List<Collider>();
			List<Bounds> boxes = new List<Bounds>();
			foreach (GameObject g in s_Objects.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.m_Components)
				{
					Collider col = c as Collider;
					if (col != null && !col.m_Destroyed && col.enabled) { live.Add(col); boxes.Add(col.bounds); }
				}
			}
			Dictionary<long, KeyValuePair<Collider, Collider>> now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.m_GameObject == b.m_GameObject) continue;
					Rigidbody ra = a.attachedRigidbody;
					if (ra != null && ra == b.attachedRigidbody) continue;
					// As in the engine, a trigger pair needs a rigidbody or a character controller on one side.
					if (ra == null && b.attachedRigidbody == null && !(a is CharacterController) && !(b is CharacterController)) continue;
					// Overlap is tested on axis-aligned bounds, and only once per frame after
					// LateUpdate and OnGUI. Unity tests the colliders' real shapes in the physics
					// step after FixedUpdate. So two colliders whose boxes overlap but whose
					// shapes do not, such as a sphere beside a box corner, touch here but not in
					// Unity.
					if (!boxes[i].Intersects(boxes[j])) continue;
					now[PairKey(a, b)] = new KeyValuePair<Collider, Collider>(a, b);
				}
			}
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> kv in now)
			{
				string msg = s_Touching.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter";
				Collider a = kv.Value.Key, b = kv.Value.Value;
				if (!a.m_Destroyed && !b.m_Destroyed) SendTrigger(a, b, msg);
				if (!a.m_Destroyed && !b.m_Destroyed) SendTrigger(b, a, msg);
			}
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> kv in s_Touching)
			{
				if (now.ContainsKey(kv.Key)) continue;
				Collider a = kv.Value.Key, b = kv.Value.Value;
				SendTrigger(a, b, "OnTriggerExit");
				SendTrigger(b, a, "OnTriggerExit");
			}
			s_Touching = now;
		}

		static void SendTrigger(Collider to, Collider other, string msg)
		{
			GameObject go = to.m_GameObject;
			if (go == null || go.m_Destroyed || to.m_Destroyed) return;
			Send(go, msg, other, true, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = to.attachedRigidbody;
			if (rb != null && rb.m_GameObject != go && !rb.m_Destroyed) Send(rb.m_GameObject, msg, other, true, SendMessageOptions.DontRequireReceiver);
		}

		// ---- cloning

		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original))
			{
				throw new ArgumentException("The thing you want to instantiate is null.");
			}
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if (srcComp != null) srcGo = srcComp.m_GameObject;
			if (srcGo == null) return CloneAsset(original);

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			bool wasMaking = s_MakingPrefab;
			s_MakingPrefab = false;
			GameObject clone;
			try { clone = CloneTree(srcGo, null, map, pairs); }
			finally { s_MakingPrefab = wasMaking; }
			clone.m_Name = srcGo.m_Name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs)
				p.Value.CopyFrom(p.Key, map);
			if (place)
			{
				clone.m_Transform.position = position;
				clone.m_Transform.rotation = rotation;
			}
			else
			{
				clone.m_Transform.position = srcGo.m_Transform.position;
				clone.m_Transform.rotation = srcGo.m_Transform.rotation;
			}
			RefreshTree(clone);
			return srcComp != null ? (Object)map[srcComp] : clone;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject g = new GameObject(src.m_Name);
			g.m_ActiveSelf = src.m_ActiveSelf;
			g.tag = src.tag;
			g.layer = src.layer;
			map[src] = g;
			map[src.m_Transform] = g.m_Transform;
			Transform t = g.m_Transform;
			t.localPosition = src.m_Transform.localPosition;
			t.localRotation = src.m_Transform.localRotation;
			t.localScale = src.m_Transform.localScale;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = g;
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)n).m_Enabled = b.m_Enabled;
				g.m_Components.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.m_Transform.m_Children)
				CloneTree(child.m_GameObject, t, map, pairs);
			return g;
		}

		static bool IsBase(Type t)
		{
			return t == null || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object);
		}

		// Copies what the engine would keep: a script's serialised fields (public or [SerializeField]), and all of an engine part's state.
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (Type k = src.GetType(); !IsBase(k); k = k.BaseType)
			{
				bool engine = k.Assembly == typeof(World).Assembly;
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral) continue;
					if (!engine && (!Serialised(f) || Unkept(f.FieldType))) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, engine, depth));
				}
			}
		}

		static bool Serialised(FieldInfo f)
		{
			if ((f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		// Collections other than arrays and lists are not serialised: a clone keeps its own new one.
		static bool Unkept(Type t)
		{
			if (t.IsArray || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return false;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return false;
			return typeof(IEnumerable).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool engine, int depth)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			Type t = v.GetType();
			if (t.IsValueType || t == typeof(string)) return v;
			Array a = v as Array;
			if (a != null)
			{
				if (a.Rank != 1) return a.Clone();
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, engine, depth), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in src) n.Add(CopyValue(e, map, engine, depth));
				return n;
			}
			// A null field whose type is a serialisable class stays null in the clone here.
			// Unity's serialiser gives the clone a new instance of that class in such a field.
			if (!engine && depth < 8 && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t))
			{
				object n;
				try { n = Activator.CreateInstance(t, true); }
				catch (MissingMethodException) { n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return v;
		}

		static Object CloneAsset(Object original)
		{
			Object n;
			Material mat = original as Material;
			if (mat != null) n = new Material(mat);
			else
			{
				n = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, n, new Dictionary<Object, Object>(), 0);
			}
			n.m_Name = original.m_Name + "(Clone)";
			return n;
		}
	}
}
