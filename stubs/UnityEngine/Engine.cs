// Stand-in for the game engine's (UnityEngine) runtime: scene objects, object lifetime, Instantiate, the player loop,
// coroutines, the main thread's SynchronizationContext and trigger checks. The host drives it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly LoopContext context = new LoopContext();
        static bool loading;

        /// <summary>Empties the scene and the game clock; objects made until StartScene wait for their Awake.</summary>
        public static void NewScene()
        {
            // Clears the lists without calling OnDisable or OnDestroy on the old objects, as a
            // Unity scene load would.
            objects.Clear(); toDestroy.Clear(); DG.Tweening.DOTween.active.Clear(); Photon.Pun.PhotonNetwork.Reset(); coroutines.Clear(); touching.Clear();
            Time.time = 0; Time.deltaTime = 0;
            loading = true;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>Turns a built object and its children into a prefab asset outside the scene.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (GameObject g in Hierarchy(go)) { objects.Remove(g); g.isAsset = true; }
            return go;
        }

        /// <summary>Runs Awake and OnEnable of every active behaviour of the scene, as a scene load does.</summary>
        public static void StartScene()
        {
            loading = false;
            foreach (GameObject g in objects.ToList()) if (g.activeInHierarchy) Awaken(g);
        }

        static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (Transform c in root.transform.children.ToList())
                foreach (GameObject g in Hierarchy(c.gameObject)) yield return g;
        }

        /// <summary>The scene file's serializer leaves no public array or list field null: it loads them empty.</summary>
        static void Deserialize(MonoBehaviour mb)
        {
            foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.GetValue(mb) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                    f.SetValue(mb, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
        }

        static void Awaken(GameObject g)
        {
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (!mb.awoken) Deserialize(mb);
                if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
            }
        }

        internal static void Added(Component c)
        {
            if (loading || c.gameObject.isAsset || !c.gameObject.activeInHierarchy || c is not MonoBehaviour mb) return;
            mb.awoken = true;
            Call(mb, "Awake");
            Call(mb, "OnEnable");
        }

        internal static void Enabled(GameObject g)
        {
            if (loading || g.isAsset) return;
            foreach (GameObject h in Hierarchy(g)) if (h.activeInHierarchy) Awaken(h);
        }

        internal static void Disabled(GameObject g, bool wasActive)
        {
            if (loading || g.isAsset || !wasActive) return;
            foreach (GameObject h in Hierarchy(g))
                if (h.activeInHierarchy)
                    foreach (MonoBehaviour mb in h.components.OfType<MonoBehaviour>().Where(m => m.enabled && m.awoken)) Call(mb, "OnDisable");
            coroutines.RemoveAll(c => Hierarchy(g).Contains(c.owner.gameObject));
        }

        /// <summary>Calls a message method (public or not) and logs what it throws.</summary>
        internal static void Call(MonoBehaviour mb, string method, params object[] args)
        {
            var key = (mb.GetType(), method);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = mb.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
                methods[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>Runs an action the game called back into, logging what it throws.</summary>
        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- lifetime ----
        internal static void ScheduleDestroy(Object obj, float at) => toDestroy.Add((obj, at));

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                foreach (GameObject h in Hierarchy(g).Reverse())
                {
                    if (!h.isAsset && h.activeInHierarchy)
                        foreach (MonoBehaviour mb in h.components.OfType<MonoBehaviour>().Where(m => m.enabled && m.awoken)) Call(mb, "OnDisable");
                    // OnDestroy is never sent here, only OnDisable; Unity sends both.
                    h.destroyed = true;
                    objects.Remove(h);
                }
                g.transform.SetParent(null, false);
                coroutines.RemoveAll(c => !c.owner);
            }
            else
            {
                obj.destroyed = true;
                if (obj is Component c) c.gameObject.components.Remove(c);
            }
        }

        // ---- Instantiate ----
        internal static GameObject Clone(GameObject source, Transform parent, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
            }
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (GameObject g in Hierarchy(copy)) objects.Add(g);
            if (!loading && copy.activeInHierarchy) Enabled(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var t = (Transform)source.transform.ShallowCopy();
            typeof(Transform).GetField("children", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t, new List<Transform>());
            typeof(Transform).GetField("parentTransform", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t, null);
            var copy = new GameObject(t) { name = source.name, tag = source.tag, layer = source.layer, selfActive = source.selfActive };
            map[source] = copy; map[source.transform] = t;
            foreach (Component c in source.components.Where(c => c is not Transform))
            {
                var cc = (Component)c.ShallowCopy();
                if (cc is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
                copy.Attach(cc);
                cc.OnCloned(c);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(t, false);
            return copy;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        static void Resume(Coroutine co)
        {
            co.waitingOn = null;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; co.stack.Clear(); }
                if (!more) { if (co.stack.Count > 0) co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingOn = y is WaitForSeconds w ? Time.time + w.seconds : y;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        static void ResumeWhere(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (!coroutines.Contains(co)) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                if (ready(co)) Resume(co);
            }
        }

        // ---- the player loop ----
        /// <summary>One frame of dt seconds of game time.</summary>
        public static void Step(float dt)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.deltaTime = dt;
            Time.time += dt;
            Input.NextFrame();
            List<MonoBehaviour> live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.enabled).ToList();
            // Only Start and Update are sent; FixedUpdate and LateUpdate, which Unity also calls,
            // never run.
            foreach (MonoBehaviour mb in live.Where(m => !m.started && m)) { mb.started = true; Call(mb, "Start"); }
            foreach (MonoBehaviour mb in live) if (mb && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "Update");
            ResumeWhere(co => co.waitingOn is null || (co.waitingOn is float at && at <= Time.time) || (co.waitingOn is Coroutine other && other.done));
            context.RunPosted();
            DG.Tweening.DOTween.Tick(dt);
            // Triggers are checked once per frame after Update, and only enter and exit are sent;
            // Unity checks them in its physics step and also sends OnTriggerStay.
            CheckTriggers();
            ResumeWhere(co => co.waitingOn is WaitForEndOfFrame);
            foreach (var d in toDestroy.Where(d => d.at <= Time.time).ToList()) { toDestroy.Remove(d); DestroyNow(d.obj); }
        }

        /// <summary>Runs frames of 1/60 s for the given game time, sleeping to keep to real time.</summary>
        public static void Run(float seconds)
        {
            const float dt = 1f / 60f;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int frame = 1; frame * dt <= seconds + 1e-4f; frame++)
            {
                Step(dt);
                int ahead = (int)(frame * dt * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0) Thread.Sleep(ahead);
            }
        }

        // ---- physics ----
        internal static IEnumerable<Collider> LiveColliders() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>());

        static void CheckTriggers()
        {
            List<Collider> all = LiveColliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            // Pairs form only as a collider whose object has a Rigidbody against a trigger on
            // another object, so a trigger with a Rigidbody touching a plain collider without one
            // fires nothing, which Unity would report.
            foreach (Collider body in all.Where(c => c.GetComponent<Rigidbody>() != null))
                foreach (Collider trigger in all.Where(c => c.isTrigger && c.gameObject != body.gameObject))
                    if (Collider.Overlap(body, trigger)) now.Add((body, trigger));
            foreach (var pair in now.Except(touching).ToList()) Tell(pair, "OnTriggerEnter");
            foreach (var pair in touching.Except(now).ToList()) Tell(pair, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Tell((Collider body, Collider trigger) pair, string message)
        {
            if (!pair.body || !pair.trigger) return;
            foreach (MonoBehaviour mb in pair.body.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(mb, message, pair.trigger);
            foreach (MonoBehaviour mb in pair.trigger.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(mb, message, pair.body);
        }

        sealed class LoopContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));
            /// <summary>
            /// Runs the callback at once on whatever thread calls, where Unity's context waits for
            /// the main thread when called from another.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public void RunPosted()
            {
                int n = posted.Count;
                while (n-- > 0 && posted.TryDequeue(out var item)) Guard(() => item.Item1(item.Item2));
            }
        }
    }
}
