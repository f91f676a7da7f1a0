// Stand-in for Unity's player loop: the stand-in's own driver (not a Unity API). It keeps the live
// objects, calls the scripts' messages (Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate,
// OnDisable, OnDestroy, OnTriggerEnter) by reflection as Unity does, runs coroutines on simulated
// time, copies objects for Instantiate, destroys them at the end of the frame and builds scenes and
// prefabs with the builders that the start registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly System.Collections.Concurrent.ConcurrentQueue<Action> posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();
        static readonly Dictionary<GameObject, List<IDisposable>> disposables = new Dictionary<GameObject, List<IDisposable>>();
        static List<GameObject> building;
        static float fixedAccumulator;

        /// <summary>Exceptions thrown by the game's scripts (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>The unscaled length of one simulated frame, in seconds.</summary>
        public static float FrameStep = 0.02f;

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (building != null)
                building.Add(go);
            else
                go.live = true;
        }

        public static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(g => g.live && !g.destroyed).ToArray();
        }

        internal static IEnumerable<Component> LiveComponents()
        {
            return LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            if (c is Transform)
            {
                if (go.components.Count > 0)
                    throw new InvalidOperationException("a GameObject has one Transform");
                go.components.Add(c);
                return;
            }
            go.components.Add(c);
            if (c is MonoBehaviour mb)
                behaviours.Add(mb);
            if (go.live && go.activeInHierarchy)
                Wake(c);
        }

        // ---- lifecycle -------------------------------------------------------------------------

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject g in Subtree(child.gameObject))
                    yield return g;
        }

        static void Wake(Component c)
        {
            if (c is MonoBehaviour mb && !mb.destroyed && mb.owner.activeInHierarchy)
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                }
                if (mb.enabledValue && !mb.onEnableCalled && mb.owner.activeInHierarchy && !mb.destroyed)
                {
                    mb.onEnableCalled = true;
                    Call(mb, "OnEnable");
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (GameObject g in Subtree(go).ToArray())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray())
                        Wake(c);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (GameObject g in Subtree(go).ToArray())
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        StopAllCoroutines(mb);
                        if (mb.onEnableCalled)
                        {
                            mb.onEnableCalled = false;
                            Call(mb, "OnDisable");
                        }
                    }
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            if (!go.live)
                return;
            if (!wasActive && go.activeInHierarchy)
                Activate(go);
            else if (wasActive && !go.activeInHierarchy)
                Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.owner.live || !mb.owner.activeInHierarchy)
                return;
            if (mb.enabledValue)
                Wake(mb);
            else if (mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        static MethodInfo Find(Type type, string name, Type[] args)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                if (found != null)
                    break;
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static void Call(MonoBehaviour mb, string message, params object[] args)
        {
            // A message sent with an argument is looked up only as a method with one Collider
            // parameter. A method of that name taking no parameter is then not called. Unity's
            // SendMessage would still call a method of that name that takes no parameter, ignoring
            // the argument.
            MethodInfo m = Find(mb.GetType(), message, args.Length == 0 ? Type.EmptyTypes : new[] { typeof(Collider) });
            if (m == null)
                return;
            try
            {
                object result = m.Invoke(mb, args);
                if (result is IEnumerator routine)
                    StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        // ---- the frame -------------------------------------------------------------------------

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        public static void Frame()
        {
            // Each frame adds exactly FrameStep to unscaledTime and realtimeSinceStartup, and
            // FrameStep times timeScale to time. Unity follows the wall clock for these instead.
            // So with the default step of 0.02 and a timeScale of 0.5, each frame adds 0.02 to
            // unscaledTime but only 0.01 to time, and a WaitForSecondsRealtime of 1 ends after
            // about 50 frames, however long the test takes to run them.
            Time.frameCount++;
            Time.unscaledTime += FrameStep;
            Time.unscaledDeltaTime = FrameStep;
            Time.realtimeSinceStartup += FrameStep;
            Time.deltaTime = FrameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            SceneManagement.SceneManager.ProcessPending();
            CallStarts();
            float frameDelta = Time.deltaTime;
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.timeScale > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step();
                Resume(Wait.FixedUpdate);
            }
            Time.deltaTime = frameDelta;
            CallStarts();
            Broadcast("Update");
            try
            {
                UniRx.Observable.updates.OnNext(Time.frameCount);
            }
            catch (Exception e)
            {
                Report(e);
            }
            Resume(Wait.Frame);
            while (posted.TryDequeue(out Action action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
            Broadcast("LateUpdate");
            Resume(Wait.EndOfFrame);
            ProcessDestroyQueue();
        }

        static void CallStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.started && mb.awoken && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                    Call(mb, message);
        }

        internal static void SendMessage(GameObject go, string message, object arg)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed && mb.awoken)
                    Call(mb, message, arg);
        }

        /// <summary>Runs <paramref name="action"/> on the main thread in the next frame (any thread may post).</summary>
        public static void Post(Action action)
        {
            posted.Enqueue(action);
        }

        internal static void DisposeWith(GameObject go, IDisposable disposable)
        {
            if (!disposables.TryGetValue(go, out List<IDisposable> list))
                disposables[go] = list = new List<IDisposable>();
            list.Add(disposable);
        }

        // ---- destroy ---------------------------------------------------------------------------

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null)
                return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroyQueue()
        {
            foreach (var entry in destroyQueue.ToArray())
                if (entry.Value <= Time.time)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            if (obj is GameObject go)
            {
                if (go.live && go.activeInHierarchy)
                    Deactivate(go);
                foreach (GameObject g in Subtree(go).Reverse().ToArray())
                {
                    foreach (Component c in g.components.ToArray())
                        Kill(c);
                    g.destroyed = true;
                    objects.Remove(g);
                    if (disposables.TryGetValue(g, out List<IDisposable> list))
                    {
                        disposables.Remove(g);
                        list.ForEach(d => d.Dispose());
                    }
                }
                go.transform.parentValue?.children.Remove(go.transform);
                go.transform.parentValue = null;
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    Call(mb, "OnDisable");
                }
                Kill(c);
                c.owner.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopAllCoroutines(mb);
                if (mb.awoken && !mb.destroyed)
                    Call(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        internal static void DestroyAll()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToArray())
                DestroyNow(go);
        }

        /// <summary>Destroys every object, also those kept across scenes, and resets time (for a new start).</summary>
        public static void Reset()
        {
            DestroyAll();
            Application.isQuitting = false;
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            destroyQueue.Clear();
            disposables.Clear();
            while (posted.TryDequeue(out Action _))
            {
            }
            Errors.Clear();
            Physics.Clear();
            Time.Reset();
            fixedAccumulator = 0f;
            SceneManagement.SceneManager.Clear();
        }

        // ---- building scenes and prefabs ---------------------------------------------------------

        /// <summary>Builds objects as a scene file or prefab would hold them: no message is sent while
        /// <paramref name="build"/> runs; then the null references the file would have filled are filled.
        /// An asset stays inert; a scene's objects come alive (Awake, OnEnable) once all are built.</summary>
        public static List<GameObject> Build(Action build, bool asset)
        {
            List<GameObject> outer = building;
            List<GameObject> built = new List<GameObject>();
            building = built;
            try
            {
                build();
                FillReferences(built);
            }
            finally
            {
                building = outer;
            }
            if (asset)
            {
                foreach (GameObject go in built)
                {
                    objects.Remove(go);
                }
                return built;
            }
            foreach (GameObject go in built)
                go.live = true;
            foreach (GameObject go in built.Where(g => g.transform.parent == null).ToArray())
                if (go.activeInHierarchy)
                    Activate(go);
            return built;
        }

        /// <summary>
        /// Unlike Unity, which leaves a serialized reference the scene did not set as null, this
        /// fills it in: a field typed as one of the game's MonoBehaviours gets the first such
        /// component among the objects just built, or stays null. A GameObject, Transform or
        /// concrete component field gets a new child object named after the field. Any other
        /// concrete asset type gets a blank instance of that type. Null arrays and lists become
        /// empty ones, as in Unity.
        /// </summary>
        static void FillReferences(List<GameObject> built)
        {
            foreach (GameObject go in built.ToArray())
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour))
                        continue;
                    foreach (FieldInfo f in SerializedFields(c.GetType()))
                    {
                        if (f.GetValue(c) != null)
                            continue;
                        Type ft = f.FieldType;
                        if (ft.IsArray && IsSerializable(ft.GetElementType()))
                            f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                            f.SetValue(c, Activator.CreateInstance(ft));
                        else if (typeof(Object).IsAssignableFrom(ft))
                            f.SetValue(c, Placeholder(ft, f.Name, go, built));
                    }
                }
        }

        static Object Placeholder(Type type, string name, GameObject owner, List<GameObject> built)
        {
            if (typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly != typeof(Engine).Assembly)
                return built.SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
            if (type == typeof(GameObject))
            {
                GameObject go = new GameObject(name);
                go.transform.SetParent(owner.transform, false);
                return go;
            }
            if (type == typeof(Transform) || type == typeof(RectTransform))
                return Placeholder(typeof(GameObject), name, owner, built) is GameObject g ? g.transform : null;
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract)
                    return null;
                GameObject go = new GameObject(name);
                go.transform.SetParent(owner.transform, false);
                return go.AddComponent(type);
            }
            if (type.IsAbstract || type == typeof(Object))
                return null;
            Object blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        // ---- Instantiate -----------------------------------------------------------------------

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                return (Object)CopyValue(original, new Dictionary<object, object>());
            Dictionary<object, object> map = new Dictionary<object, object>();
            List<GameObject> outer = building;
            building = new List<GameObject>();
            GameObject copy;
            try
            {
                copy = CopyTree(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from && !(from is Transform))
                        CopyFields(from, (Component)pair.Value, map);
            }
            finally
            {
                building = outer;
            }
            copy.name = source.name + "(Clone)";
            Transform t = copy.transform;
            if (parent != null)
            {
                t.parentValue = parent;
                parent.children.Add(t);
                if (worldPositionStays && position == null)
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
            }
            if (position != null)
                t.position = position.Value;
            if (rotation != null)
                t.rotation = rotation.Value;
            foreach (GameObject g in Subtree(copy).ToArray())
            {
                if (outer != null)
                    outer.Add(g);
                else
                    g.live = true;
            }
            if (outer == null && copy.activeInHierarchy)
                Activate(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            Transform st = source.transform, t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (st is RectTransform sr && t is RectTransform r)
            {
                r.sizeDelta = sr.sizeDelta;
                r.pivot = sr.pivot;
            }
            foreach (Component c in source.components.Skip(1))
            {
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (nc is Behaviour nb)
                    nb.enabledValue = ((Behaviour)c).enabledValue;
                map[c] = nc;
                nc.owner = go;
                go.components.Add(nc);
                if (nc is MonoBehaviour mb)
                    behaviours.Add(mb);
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.parentValue = t;
                t.children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            bool builtIn = from.GetType().Assembly == typeof(Engine).Assembly;
            foreach (FieldInfo f in builtIn ? AllFields(from.GetType()) : SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != typeof(Component) && t != typeof(Behaviour) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly)
                        yield return f;
        }

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, not [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && IsSerializable(f.FieldType))
                        list.Add(f);
            return list;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.Assembly == typeof(Engine).Assembly)
                return t.IsValueType || typeof(Events.UnityEventBase).IsAssignableFrom(t);
            return !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
                return value;
            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            if (value is Events.UnityEventBase unityEvent)
            {
                // runtime listeners stay behind; the scene's persistent calls go to the copies of their objects
                Events.UnityEventBase copied = (Events.UnityEventBase)Activator.CreateInstance(value.GetType());
                foreach (KeyValuePair<Delegate, object[]> call in unityEvent.persistent)
                    copied.persistent.Add(new KeyValuePair<Delegate, object[]>(Delegate.CreateDelegate(call.Key.GetType(), CopyValue(call.Key.Target, map), call.Key.Method), call.Value));
                return copied;
            }
            if (value is Delegate)
                return null;
            Type type = value.GetType();
            if (type.IsArray)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                    dst.SetValue(CopyValue(src.GetValue(i), map), i);
                return dst;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList dst = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    dst.Add(CopyValue(item, map));
                return dst;
            }
            if (type.IsValueType || !IsSerializable(type))
                return value;
            object copy = Activator.CreateInstance(type, true);
            foreach (FieldInfo f in SerializedFields(type))
                f.SetValue(copy, CopyValue(f.GetValue(value), map));
            return copy;
        }

        // ---- coroutines ------------------------------------------------------------------------

        internal enum Wait
        {
            Frame,
            FixedUpdate,
            EndOfFrame
        }

        class Routine
        {
            public MonoBehaviour owner;
            public Coroutine handle;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Wait wait;
            public Func<bool> ready;
            public bool done;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (!owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine r = new Routine { owner = owner, handle = new Coroutine(routine) };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Routine r in routines.Where(r => r.owner == owner && r.handle.root == routine).ToArray())
                Finish(r);
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine handle)
        {
            foreach (Routine r in routines.Where(r => r.handle == handle).ToArray())
                Finish(r);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Routine r in routines.Where(r => ReferenceEquals(r.owner, owner)).ToArray())
                Finish(r);
        }

        static void Finish(Routine r)
        {
            r.done = true;
            r.handle.isDone = true;
            routines.Remove(r);
        }

        static void Resume(Wait phase)
        {
            foreach (Routine r in routines.ToArray())
                if (!r.done && r.wait == phase && (r.ready == null || r.ready()))
                    Step(r);
        }

        static void Step(Routine r)
        {
            while (!r.done)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    Finish(r);
                    return;
                }
                if (r.done)
                    return;
                if (!more)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0)
                    {
                        Finish(r);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                r.wait = Wait.Frame;
                r.ready = null;
                switch (y)
                {
                    case WaitForSeconds ws:
                        float until = Time.time + ws.seconds;
                        r.ready = () => Time.time >= until - 1e-5f;
                        break;
                    case WaitForSecondsRealtime wr:
                        float untilReal = Time.realtimeSinceStartup + wr.waitTime;
                        r.ready = () => Time.realtimeSinceStartup >= untilReal - 1e-5f;
                        break;
                    case WaitForEndOfFrame _:
                        r.wait = Wait.EndOfFrame;
                        break;
                    case WaitForFixedUpdate _:
                        r.wait = Wait.FixedUpdate;
                        break;
                    case CustomYieldInstruction custom:
                        r.ready = () => !custom.keepWaiting;
                        break;
                    case Coroutine other:
                        r.ready = () => other.isDone;
                        break;
                    case AsyncOperation op:
                        r.ready = () => op.isDone;
                        break;
                    case IEnumerator nested:
                        r.stack.Push(nested);
                        continue;
                }
                return;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator root;
        internal bool isDone;

        internal Coroutine(IEnumerator root)
        {
            this.root = root;
        }
    }
}
