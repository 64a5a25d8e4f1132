// Stand-in for the Unity engine's player loop: the scene's objects, messages (Awake, OnEnable, Start, Update,
// LateUpdate, OnGUI, OnDisable, OnDestroy, OnTriggerEnter), coroutines, Instantiate and Destroy. The start
// (example/) builds a scene and calls Frame(); each NewSession is a fresh play session in the same process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        static List<Behaviour> pendingStart = new List<Behaviour>();
        static List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static Dictionary<FieldInfo, object> statics;
        static int loading;
        static int frame;
        /// <summary>While set, new GameObjects are prefabs: templates that are never live.</summary>
        public static bool MakingTemplates;

        internal static bool building;
        internal static int NotBuilding(string name, int value)
        {
            if (building) throw new UnityException(name + " cannot be read while a component is being built: read it in Awake or Start");
            return value;
        }

        internal static IEnumerable<GameObject> Live() => scene.Where(g => !g.destroyed).ToList();

        /// <summary>Starts a new play session: no object left, the game's static fields as they were at load.</summary>
        public static void NewSession(Assembly game)
        {
            scene.Clear(); routines.Clear(); pendingStart.Clear(); pendingDestroy.Clear();
            frame = 0; Time.time = 0; MakingTemplates = false; loading = 0;
            var fields = game.GetTypes().Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly);
            if (statics == null) statics = fields.ToDictionary(f => f, f => f.GetValue(null));
            else foreach (var kv in statics) kv.Key.SetValue(null, kv.Value);
            Input.Reset(); PlayerPrefs.Load(); Stand.Reset();
        }

        /// <summary>Builds objects without messages (a scene being loaded); Awake and OnEnable run when done.</summary>
        public static void Load(Action build)
        {
            loading++;
            try { build(); } finally { loading--; }
            foreach (var g in Live().Where(g => g.transform.parent == null)) Refresh(g);
        }

        internal static void Refresh(GameObject g)
        {
            if (loading > 0 || g.template || g.destroyed) return;
            bool act = g.activeInHierarchy;
            foreach (var c in g.comps.ToList())
            {
                var b = c as Behaviour;
                if (b == null || b.destroyed || g.destroyed) continue;
                if (act && !b.awoken) { b.awoken = true; Send(b, "Awake"); }
                bool en = act && b.enabled;
                if (en != b.onEnabled)
                {
                    b.onEnabled = en;
                    if (en && !b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
                    Send(b, en ? "OnEnable" : "OnDisable");
                }
                if (!act) routines.RemoveAll(r => r.owner == b);
            }
            foreach (var ch in g.transform.children.ToList()) Refresh(ch.gameObject);
        }

        internal static void Send(Component c, string message, object arg = null)
        {
            var type = c.GetType(); string key = type.FullName + ":" + message;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == (arg == null ? 0 : 1));
                methods[key] = m;
            }
            if (m == null || !(c is MonoBehaviour)) return;
            try
            {
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // whereas Unity runs only certain messages, Start among them, as coroutines.
                var e = m.Invoke(c, arg == null ? null : new[] { arg }) as IEnumerator;
                if (e != null) ((MonoBehaviour)c).StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogError(message + " of " + c + ": " + ex.InnerException); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Coroutine { owner = owner };
            r.stack.Push(e);
            routines.Add(r);
            Step(r);
            return r;
        }

        static void Step(Coroutine r)
        {
            r.frame = frame;
            while (r.stack.Count > 0)
            {
                var top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogError("Coroutine of " + r.owner + ": " + ex); routines.Remove(r); return; }
                if (!routines.Contains(r)) return;
                if (!more) { r.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator) { r.stack.Push((IEnumerator)y); continue; }
                var w = y as WaitForSeconds;
                if (w != null) r.until = Time.time + w.seconds;
                r.wait = y;
                return;
            }
            routines.Remove(r);
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var r in routines.ToList())
            {
                if (!routines.Contains(r)) continue;
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
                bool ready;
                if (endOfFrame || r.wait is WaitForEndOfFrame) ready = endOfFrame && r.wait is WaitForEndOfFrame;
                else if (r.frame == frame) ready = false;
                else if (r.wait is WaitForSeconds) ready = Time.time >= r.until;
                else if (r.wait is WWW) ready = ((WWW)r.wait).Wait();
                else if (r.wait is Coroutine) ready = !routines.Contains((Coroutine)r.wait);
                else ready = true;
                if (ready) Step(r);
            }
        }

        static void Each(string message)
        {
            foreach (var g in Live())
                foreach (var c in g.comps.ToList())
                {
                    var b = c as MonoBehaviour;
                    if (b != null && b.onEnabled && b.started && !b.destroyed) Send(b, message);
                }
        }

        /// <summary>One frame: Start of new behaviours, Update, coroutines, LateUpdate, triggers, OnGUI,
        /// end-of-frame waits, destroys.</summary>
        public static void Frame()
        {
            frame++;
            Time.time += Time.deltaTime;
            Battlehub.Dispatcher.Dispatcher.Pump();
            while (pendingStart.Count > 0)
            {
                var list = pendingStart.ToList(); pendingStart.Clear();
                foreach (var b in list)
                    if (!b.destroyed && b.onEnabled && !b.started) { b.started = true; Send(b, "Start"); }
            }
            Each("Update");
            RunRoutines(false);
            Each("LateUpdate");
            // Physics and trigger messages run here after LateUpdate; in Unity the physics step
            // and its trigger messages come before Update.
            Physics.Step();
            GUI.labels.Clear();
            // OnGUI is sent once per frame here; Unity sends it several times a frame, at least
            // once for each GUI event such as Layout and Repaint.
            Each("OnGUI");
            RunRoutines(true);
            foreach (var d in pendingDestroy.ToList())
                if (d.Value <= Time.time) { pendingDestroy.Remove(d); DestroyNow(d.Key); }
            Input.EndFrame();
        }

        public static void Frames(float seconds) { for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Frame(); }

        internal static void Destroy(Object o, float t)
        {
            if (!ReferenceEquals(o, null)) pendingDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            var g = o as GameObject;
            if (g != null)
            {
                foreach (var ch in g.transform.children.ToList()) DestroyNow(ch.gameObject);
                foreach (var c in g.comps.ToList()) DestroyNow(c);
                g.destroyed = true;
                if (g.transform._parent != null) g.transform._parent.children.Remove(g.transform);
                scene.Remove(g);
                return;
            }
            var b = o as Behaviour;
            if (b != null)
            {
                if (b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
                if (b.awoken) Send(b, "OnDestroy");
                routines.RemoveAll(r => r.owner == b);
            }
            o.destroyed = true;
            var comp = o as Component;
            // Destroying a Transform by itself marks it destroyed while its GameObject stays;
            // Unity refuses to destroy a Transform and logs an error.
            if (comp != null && !(comp is Transform)) comp.gameObject.comps.Remove(comp);
        }

        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            var comp = original as Component;
            var src = comp != null ? comp.gameObject : original as GameObject;
            // Only a GameObject or Component is cloned; any other Object is returned as is, while
            // Unity's Instantiate copies other objects too.
            if (src == null) return original;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            loading++;
            try
            {
                copy = Copy(src, map);
                foreach (var kv in map.ToList()) CopyFields(kv.Key, kv.Value, map);
            }
            finally { loading--; }
            copy.name = src.name + "(Clone)";
            copy.transform.position = position ?? src.transform.position;
            copy.transform.rotation = rotation ?? src.transform.rotation;
            Refresh(copy);
            return (T)map[original];
        }

        static GameObject Copy(GameObject src, Dictionary<Object, Object> map)
        {
            bool tpl = MakingTemplates; MakingTemplates = false;
            var g = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            MakingTemplates = tpl;
            g.tag = src.tag; g._active = src._active;
            map[src] = g; map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (var c in src.comps) if (!(c is Transform) && !c.destroyed) map[c] = g.Attach(c.GetType());
            foreach (var ch in src.transform.children)
            {
                var cg = Copy(ch.gameObject, map);
                cg.transform._parent = g.transform; g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is GameObject || from is Transform) return;
            if (from is Behaviour) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
            bool engine = from.GetType().Assembly == typeof(Engine).Assembly;
            for (var t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)
                        || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map, 0));
                }
        }

        static object Remap(object v, Dictionary<Object, Object> map, int depth)
        {
            var o = v as Object;
            if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            // Past a depth of 4, nested values are shared with the original rather than copied;
            // Unity's serializer copies serializable classes by value down to a depth of 10.
            if (v == null || depth > 4 || v is string || v.GetType().IsValueType) return v;
            var arr = v as Array;
            if (arr != null)
            {
                var a = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) a.SetValue(Remap(arr.GetValue(i), map, depth + 1), i);
                return a;
            }
            var list = v as IList;
            if (list != null && v.GetType().IsGenericType)
            {
                var l = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) l.Add(Remap(e, map, depth + 1));
                return l;
            }
            var ev = v as Events.UnityEventBase;
            if (ev != null)
            {
                var e = (Events.UnityEventBase)Activator.CreateInstance(v.GetType());
                foreach (var d in ev.calls)
                {
                    var target = d.Target as Object; Object m;
                    e.calls.Add(target != null && map.TryGetValue(target, out m) ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : d);
                }
                return e;
            }
            // A value of a non-serializable class is shared with the clone here; Unity does not
            // serialize such a field, so the clone keeps what its own initialiser gives.
            if (!v.GetType().IsSerializable || v is Delegate) return v;
            var copy = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(v.GetType());
            foreach (var f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(copy, Remap(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }
}
