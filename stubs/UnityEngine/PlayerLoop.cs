// Stand-in for the Unity engine's player loop (not a Unity API): runs frames — Start, Update, coroutines, Invoke,
// trigger messages, LateUpdate, Destroy at the end of the frame and scene loads. The host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static bool buildingTemplate;
        internal static bool awakeSuspended;
        internal static string pendingScene;

        /// <summary>Raised at the start of every frame, on the main thread (the network layer pumps its messages here).</summary>
        public static event Action BeforeUpdate;
        public static int frameCount { get; private set; }
        public static bool quitRequested { get; set; }

        internal class InvokeCall { public MonoBehaviour owner; public string method; public float time; public float repeat; }

        /// <summary>Every GameObject of the loaded scenes, inactive ones included, in creation order.</summary>
        public static List<GameObject> SceneObjects() { return objects.Where(o => !o.destroyed).ToList(); }

        /// <summary>Runs one frame of Time.deltaTime (1/60 s).</summary>
        public static void RunFrame()
        {
            frameCount++;
            Time.frameCount = frameCount;
            Time.deltaTime = 1f / 60f;
            Time.time += Time.deltaTime;
            if (BeforeUpdate != null) BeforeUpdate();
            Physics.SendTriggers();
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.started && !b.destroyed && b.isActiveAndEnabled && b.awoken)
                {
                    b.started = true;
                    Send(b, "Start", null);
                }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Send(b, "Update", null);
            RunInvokes();
            RunCoroutines(false);
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Send(b, "LateUpdate", null);
            RunCoroutines(true);
            EndOfFrame();
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given game time.</summary>
        public static void RunFor(float seconds)
        {
            int n = Mathf.CeilToInt(seconds * 60f - 1e-3f);
            for (int i = 0; i < n; i++) RunFrame();
        }

        /// <summary>Destroys everything, as a new start of the player would find it (tests use it between cases).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
            pendingScene = null;
            quitRequested = false;
            Input.Reset();
            Resources.ClearCache();
        }

        static void EndOfFrame()
        {
            for (int i = 0; i < pendingDestroy.Count; i++)
                if (pendingDestroy[i].Value <= Time.time)
                {
                    Object o = pendingDestroy[i].Key;
                    pendingDestroy.RemoveAt(i--);
                    DestroyNow(o);
                }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
                Layout.LoadScene(scene);
            }
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void ScheduleDestroy(Object obj, float t) { pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c, false);
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
                if (go.transform.m_Parent != null) go.transform.m_Parent.children.Remove(go.transform);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) return;
                DestroyComponent(comp, true);
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool alone)
        {
            var b = c as MonoBehaviour;
            if (b != null)
            {
                if (alone && b.enabledState) { b.enabledState = false; Send(b, "OnDisable", null); }
                if (b.awoken) Send(b, "OnDestroy", null);
                coroutines.RemoveAll(co => co.owner == b);
                invokes.RemoveAll(i => i.owner == b);
            }
        }

        internal struct Suspension : IDisposable
        {
            readonly bool previous;
            internal Suspension(bool previous) { this.previous = previous; }
            public void Dispose() { awakeSuspended = previous; }
        }
        internal static Suspension SuspendAwake() { var s = new Suspension(awakeSuspended); awakeSuspended = true; return s; }

        /// <summary>Awake and OnEnable for every component of an object that became active, children included.</summary>
        internal static void AwakeTree(GameObject go)
        {
            if (awakeSuspended || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) return;
                AwakeComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.m_Active) AwakeTree(child.gameObject);
        }

        internal static void AwakeComponent(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null || b.destroyed) return;
            if (!b.awoken) { b.awoken = true; Send(b, "Awake", null); }
            UpdateEnabled(b);
        }

        internal static void UpdateEnabled(MonoBehaviour b)
        {
            bool on = !b.destroyed && b.isActiveAndEnabled;
            if (on == b.enabledState) return;
            b.enabledState = on;
            Send(b, on ? "OnEnable" : "OnDisable", null);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b == null || !b.enabledState) continue;
                b.enabledState = false;
                Send(b, "OnDisable", null);
                coroutines.RemoveAll(co => co.owner == b);
            }
            foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        // ---- messages by name ----
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a message by name (private and inherited too); a coroutine message is started.</summary>
        internal static object Send(Component target, string name, object arg, bool startCoroutine = true)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            object result = Call(target, m, arg);
            var routine = result as IEnumerator;
            if (routine != null && startCoroutine && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine, null);
            return result;
        }

        internal static object Call(object target, MethodInfo m, object arg)
        {
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == owner && which(c)).ToList()) co.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.endOfFrame != endOfFrame || co.waitUntil > Time.time) continue;
                if (!endOfFrame && co.steppedInFrame == frameCount) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                var custom = co.routine.Current as IEnumerator;
                if (custom is CustomYieldInstruction && ((CustomYieldInstruction)custom).keepWaiting) continue;
                Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Step(Coroutine co)
        {
            co.waitUntil = 0; co.endOfFrame = false; co.waitFor = null; co.steppedInFrame = frameCount;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || co.owner.destroyed) { co.done = true; return; }
            object y = co.routine.Current;
            if (y is WaitForSeconds) co.waitUntil = Time.time + ((WaitForSeconds)y).seconds - 1e-4f;
            else if (y is WaitForEndOfFrame) co.endOfFrame = true;
            else if (y is Coroutine) co.waitFor = (Coroutine)y;
            else if (y is IEnumerator && !(y is CustomYieldInstruction)) co.waitFor = StartCoroutine(co.owner, (IEnumerator)y, null);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeCall { owner = owner, method = method, time = Time.time + time - 1e-4f, repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (InvokeCall call in invokes.ToArray())
            {
                if (call.time > Time.time || !invokes.Contains(call)) continue;
                if (call.repeat >= 0) call.time += Math.Max(call.repeat, 1e-3f); else invokes.Remove(call);
                if (!call.owner.destroyed) Send(call.owner, call.method, null);
            }
        }
    }
}
