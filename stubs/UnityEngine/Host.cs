/*
 * Stand-in for the Unity engine's player loop (stand-in-only API, used by the host program):
 * the scene's objects, the script lifecycle (Awake, OnEnable/OnDisable, Start, Update), messages,
 * coroutines, Instantiate's copy of an object tree, a plain 2D physics step and the frame step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>While true, objects are being laid out: no script message runs.</summary>
        public static bool Loading { get; private set; }

        /// <summary>Empties the scene and the engine's clocks and input, then starts laying out a new scene.</summary>
        public static void BeginScene()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components) { c.m_destroyed = true; }
            }
            s_objects.Clear();
            s_coroutines.Clear();
            LeanTween.Clear();
            Time.Reset();
            Input.Reset();
            Loading = true;
        }

        /// <summary>Ends the layout: every active object wakes (Awake, OnEnable) in creation order.</summary>
        public static void EndScene()
        {
            Loading = false;
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.activeInHierarchy) { Wake(go, false); }
            }
        }

        public static IEnumerable<GameObject> SceneObjects { get { return s_objects.ToArray(); } }

        internal static void Register(GameObject go)
        {
            go.m_inScene = true;
            s_objects.Add(go);
        }

        /// <summary>Takes an object tree out of the scene so that it serves as an asset (a prefab).</summary>
        internal static void MakeAsset(GameObject go)
        {
            go.m_inScene = false;
            s_objects.Remove(go);
            foreach (Transform child in go.transform) { MakeAsset(child.gameObject); }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            go.m_components.Add(c);
            if (!Loading && go.m_inScene && go.activeInHierarchy && c is MonoBehaviour b)
            {
                b.m_awoken = true;
                Call(b, "Awake");
                if (b.m_enabled && go.activeInHierarchy) { Call(b, "OnEnable"); }
            }
            return c;
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_activeSelf == value) { return; }
            bool wasActive = go.activeInHierarchy;
            go.m_activeSelf = value;
            ActiveChanged(go, wasActive);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (Loading || !go.m_inScene || wasActive == go.activeInHierarchy) { return; }
            if (wasActive) { Sleep(go); } else { Wake(go, true); }
        }

        static void Wake(GameObject go, bool enable)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour b) || !go.activeInHierarchy) { continue; }
                bool first = !b.m_awoken;
                if (first)
                {
                    b.m_awoken = true;
                    Call(b, "Awake");
                }
                if ((first || enable) && b.m_enabled && go.activeInHierarchy) { Call(b, "OnEnable"); }
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeInHierarchy) { Wake(child.gameObject, enable); }
            }
        }

        static void Sleep(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour b && b.m_awoken && b.m_enabled) { Call(b, "OnDisable"); }
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.m_activeSelf) { Sleep(child.gameObject); }
            }
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in s_objects)
            {
                if (!go.activeInHierarchy) { continue; }
                if (type.IsInstanceOfType(go)) { return go; }
                Component c = go.GetComponent(type);
                if (c != null) { return c; }
            }
            return null;
        }

        /// <summary>
        /// Destruction happens at once in this stub, and no OnDestroy is sent. Unity waits until
        /// the end of the current frame to destroy the object, and it calls OnDestroy.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.m_destroyed) { return; }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) { Destroy(child.gameObject); }
                if (go.activeInHierarchy && go.m_inScene) { Sleep(go); }
                if (go.transform.parent != null) { go.transform.parent.m_children.Remove(go.transform); }
                s_objects.Remove(go);
                foreach (Component c in go.m_components) { c.m_destroyed = true; }
            }
            else if (obj is Component comp)
            {
                // A component removed here gets no OnDisable. Unity sends OnDisable and then
                // OnDestroy to a MonoBehaviour that is destroyed while enabled.
                comp.m_gameObject.m_components.Remove(comp);
            }
            obj.m_destroyed = true;
        }

        // ---------------------------------------------------------------- messages

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (s_messages.TryGetValue((type, name), out MethodInfo found)) { return found; }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
                }
                if (found != null) { break; }
            }
            s_messages[(type, name)] = found;
            return found;
        }

        /// <summary>Runs a message if the script has it; an exception is logged and the game goes on.</summary>
        internal static void Call(Behaviour b, string message, object arg = null)
        {
            MethodInfo m = FindMessage(b.GetType(), message);
            if (m == null) { return; }
            try
            {
                object result = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine && b is MonoBehaviour mb) { StartCoroutine(mb, routine); }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void SendMessage(GameObject go, string message, object arg)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour b) { Call(b, message, arg); }
            }
        }

        /// <summary>Sends OnApplicationPause to every active script, as when the app goes to the background and back.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour b in ActiveBehaviours()) { Call(b, "OnApplicationPause", paused); }
        }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_objects)
            {
                if (!go.activeInHierarchy) { continue; }
                foreach (Component c in go.m_components)
                {
                    if (c is MonoBehaviour b && b.m_enabled) { list.Add(b); }
                }
            }
            return list;
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_owner = owner, m_routine = routine };
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.m_lastFrame = Time.frameCount;
            try
            {
                if (!co.m_routine.MoveNext()) { co.m_done = true; return; }
            }
            catch (Exception e)
            {
                co.m_done = true;
                Debug.LogException(e);
                return;
            }
            object current = co.m_routine.Current;
            if (current is IEnumerator nested) { current = StartCoroutine(co.m_owner, nested); }
            co.m_wait = current;
            if (current is WaitForSeconds w) { co.m_resumeTime = Time.time + w.m_seconds; }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.m_wait)
            {
                case WaitForSeconds _: return Time.time >= co.m_resumeTime;
                case Coroutine inner: return inner.m_done;
                // WaitForEndOfFrame falls into this case, so it waits for the next frame like
                // null. Unity resumes such a coroutine at the end of the same frame.
                default: return Time.frameCount > co.m_lastFrame;
            }
        }

        // ---------------------------------------------------------------- frame

        /// <summary>
        /// Runs one frame: the clocks, the physics step, Start and Update, coroutines, then LeanTween.
        /// </summary>
        public static void Step(float seconds = 1f / 60f)
        {
            Time.Advance(seconds);
            float dt = Time.deltaTime;

            // Each body gets one physics step per frame, using the frame's deltaTime, and
            // FixedUpdate is never sent. Unity steps physics at a fixed timestep, which can mean
            // several steps in one frame or none.
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.activeInHierarchy) { continue; }
                Rigidbody2D body = go.GetComponent<Rigidbody2D>();
                if (body != null) { body.Step(dt); }
            }

            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.m_started && b.m_awoken && b.m_enabled && b.gameObject.activeInHierarchy)
                {
                    b.m_started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.m_started && b.m_enabled && b.gameObject.activeInHierarchy && !b.m_destroyed) { Call(b, "Update"); }
            }

            // Coroutines resume after every Update, and no LateUpdate is sent. In Unity,
            // LateUpdate follows the coroutine pass.
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done) { continue; }
                if (co.m_owner == null || !co.m_owner.gameObject.activeInHierarchy) { co.m_done = true; continue; }
                if (Ready(co)) { Advance(co); }
            }
            s_coroutines.RemoveAll(co => co.m_done);

            LeanTween.Update(dt);
            Input.EndFrame();
            Time.frameCount++;
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool loading = Loading;
            Loading = true;
            GameObject copy = CopyTree(source, null, map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) { CopyFields(c, pair.Value, c.GetType(), map); }
            }
            copy.name = source.name + "(Clone)";
            Loading = loading;
            if (!Loading && copy.activeInHierarchy) { Wake(copy, false); }
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.m_activeSelf = source.m_activeSelf;
            copy.transform.m_parent = parent;
            if (parent != null) { parent.m_children.Add(copy.transform); }
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localEulerAngles = source.transform.localEulerAngles;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.m_components)
            {
                if (c is Transform) { continue; }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_gameObject = copy;
                if (c is Behaviour b) { ((Behaviour)cc).m_enabled = b.m_enabled; }
                copy.m_components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform) { CopyTree(child.gameObject, copy.transform, map); }
            return copy;
        }

        /// <summary>
        /// Copies what the engine serialises: every field of the stand-in's own types, and the public
        /// or [SerializeField] fields of the game's scripts.
        /// </summary>
        static void CopyFields(object source, object target, Type type, Dictionary<object, object> map)
        {
            bool engineType = type.Assembly == typeof(Host).Assembly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) { continue; }
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) { continue; }
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            // A delegate field is shared with the clone here. Unity does not serialise delegates,
            // so its clone keeps the value from its own initialiser.
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate) { return value; }
            if (map.TryGetValue(value, out object mapped)) { return mapped; }
            if (value is Object) { return value; }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) { copy.SetValue(CopyValue(array.GetValue(i), map), i); }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) { copy.Add(CopyValue(item, map)); }
                return copy;
            }
            if (value.GetType().IsSerializable)
            {
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, value.GetType(), map);
                return copy;
            }
            // An object whose type is not [Serializable] is shared by reference here. Unity leaves
            // that field of the clone as its initialiser set it.
            return value;
        }
    }
}
