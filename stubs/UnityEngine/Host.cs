// Stand-in for the Unity engine (UnityEngine), not Unity's code: the one global world and its
// frame loop, plus the small surface the host program (the example, the tests) drives it by:
// register level builders, load a level, run frames, set input, click, type, and read the last
// GUI pass, the sounds started and the errors the scripts threw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>One element drawn in a GUI pass: kind is button, grid, field, text, label or texture.</summary>
    public sealed class GuiElement
    {
        public string Kind, Text;
        public Rect Rect;
        public float Alpha;
    }

    public static class Host
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static List<Component> awaitingAwake;
        private static List<GuiElement> pass = new List<GuiElement>();
        private static Vector2? click;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<string> buttons = new HashSet<string>();
        internal static Vector3 mouse;
        internal static Rect focus = new Rect(-1, -1, 0, 0);
        internal static string typed;
        internal static string pendingLevel;

        public static string Level { get; private set; }
        private static int FrameCount;
        public static bool QuitRequested { get; internal set; }
        public static List<GuiElement> Gui { get; private set; } = new List<GuiElement>();
        public static readonly List<string> Errors = new List<string>();
        public static readonly List<string> Sounds = new List<string>();
        public static event Action<string> LevelLoaded, SoundPlayed;
        public static Action<string> ErrorLogged = e => Console.Error.WriteLine(e);

        public static void Register(string level, Action build) { builders[level] = build; }

        /// <summary>Empties the world (kept objects too), time, input and what was recorded.</summary>
        public static void Reset(int seed)
        {
            foreach (GameObject go in Objects.ToArray()) DestroyNow(go);
            coroutines.Clear();
            doomed.Clear();
            touching.Clear();
            axes.Clear();
            buttons.Clear();
            Errors.Clear();
            Sounds.Clear();
            Gui = new List<GuiElement>();
            click = null;
            typed = null;
            pendingLevel = null;
            QuitRequested = false;
            mouse = Vector3.zero;
            Time.time = 0;
            FrameCount = 0;
            Random.source = new System.Random(seed);
        }

        /// <summary>Destroys every object not kept by DontDestroyOnLoad and lays out the named level.</summary>
        public static void LoadLevel(string name)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.kept && go.transform.parent == null) DestroyNow(go);
            }
            Level = name;
            Gui = new List<GuiElement>();
            if (LevelLoaded != null) LevelLoaded(name);
            if (!builders.TryGetValue(name, out Action build))
            {
                Error("Level '" + name + "' is not registered.");
                return;
            }
            awaitingAwake = new List<Component>();
            try
            {
                build();
            }
            finally
            {
                List<Component> built = awaitingAwake;
                awaitingAwake = null;
                foreach (Component c in built) Awake(c);
            }
        }

        /// <summary>Takes an object and its children out of the world: a template for Instantiate.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>())
            {
                t.gameObject.template = true;
                Objects.Remove(t.gameObject);
                colliders = null;
            }
            return go;
        }

        /// <summary>Runs frames of 1/60 s until the given game time has passed.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds - 1e-4f;
            while (Time.time < end && !QuitRequested) Frame(1 / 60f);
        }

        public static void Frame(float deltaTime)
        {
            FrameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (MonoBehaviour b in All<MonoBehaviour>())
            {
                if (!b.started && Live(b))
                {
                    b.started = true;
                    Call(b, "Start", null);
                }
            }
            foreach (MonoBehaviour b in All<MonoBehaviour>())
            {
                if (b.started && Live(b)) Call(b, "Update", null);
            }
            foreach (Coroutine c in coroutines.ToArray()) Resume(c);
            coroutines.RemoveAll(c => c.done);
            foreach (GameObject go in Objects.ToArray())
            {
                Rigidbody body = go.GetComponent<Rigidbody>();
                // Each rigidbody moves by its velocity alone, with no gravity or collision
                // response, unlike Unity's physics, where a rigidbody falls under gravity by
                // default.
                if (body != null) go.transform.position += body.velocity * deltaTime;
            }
            Triggers();
            pass = new List<GuiElement>();
            foreach (MonoBehaviour b in All<MonoBehaviour>())
            {
                GUI.color = Color.white;
                if (b.started && Live(b)) Call(b, "OnGUI", null);
            }
            Gui = pass;
            click = null;
            foreach (var due in doomed.FindAll(d => d.Value <= Time.time + 1e-4f))
            {
                doomed.Remove(due);
                if (due.Key is GameObject go) DestroyNow(go);
                else if (due.Key is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); colliders = null; }
                else due.Key.destroyed = true;
            }
            if (pendingLevel != null)
            {
                string next = pendingLevel;
                pendingLevel = null;
                LoadLevel(next);
            }
        }

        public static void SetAxis(string name, float value) { axes[name] = value; }

        public static void SetButton(string name, bool held)
        {
            if (held) buttons.Add(name);
            else buttons.Remove(name);
        }

        /// <summary>Screen pixels with y down, as GUI rects count them.</summary>
        public static void SetMouse(float x, float y) { mouse = new Vector3(x, Screen.height - y, 0); }

        /// <summary>The GUI element that holds the point reports the click in the next pass.</summary>
        public static void Click(float x, float y) { click = new Vector2(x, y); }

        /// <summary>Text that the focused text field takes in the next pass.</summary>
        public static void Type(string text) { typed = text; }

        public static IEnumerable<GameObject> LiveObjects() { return Objects.ToArray(); }

        internal static void Error(string message)
        {
            Errors.Add(message);
            ErrorLogged(message);
        }

        internal static void Play(AudioClip clip)
        {
            string name = clip == null ? "(missing clip)" : clip.name;
            Sounds.Add(name);
            if (SoundPlayed != null) SoundPlayed(name);
        }

        internal static void Record(string kind, Rect rect, string text) { pass.Add(new GuiElement { Kind = kind, Rect = rect, Text = text, Alpha = GUI.color.a }); }

        internal static bool ClickedIn(Rect rect) { return click.HasValue && rect.Holds(click.Value); }

        internal static void Register(GameObject go) { Objects.Add(go); colliders = null; }

        internal static void Keep(Object target)
        {
            Transform t = target is GameObject go ? go.transform : ((Component)target).transform;
            while (t.parent != null) t = t.parent;
            t.gameObject.kept = true;
        }

        private static List<Collider> colliders;

        /// <summary>The world's colliders, gathered again only after an object or component comes or goes.</summary>
        internal static List<Collider> Colliders() { return colliders ?? (colliders = All<Collider>()); }

        /// <summary>Every component of that type on the world's objects, in creation order.</summary>
        private static List<T> All<T>() where T : Component
        {
            var found = new List<T>();
            foreach (GameObject go in Objects)
            {
                foreach (Component c in go.components)
                {
                    if (c is T t) found.Add(t);
                }
            }
            return found;
        }

        internal static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Component>();
            foreach (GameObject go in Objects) found.AddRange(go.components.FindAll(type.IsInstanceOfType));
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        /// <summary>Adds required components first, gives script fields the serializer's defaults, then wakes it.</summary>
        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                bool has = go.components.Exists(r.type.IsInstanceOfType);
                if (!has) AddComponent(go, r.type);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            colliders = null;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
            Awake(c);
            return c;
        }

        private static void Awake(Component c)
        {
            if (awaitingAwake != null) { awaitingAwake.Add(c); return; }
            if (c is MonoBehaviour b && !b.awoken && !c.destroyed && !c.gameObject.template)
            {
                b.awoken = true;
                Call(b, "Awake", null);
            }
        }

        /// <summary>Copies the object with its children; references into its own hierarchy point at the copy's parts.</summary>
        internal static Object Clone(Object original, Vector3? position)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            copy.transform.position = position ?? source.transform.position;
            copy.name = source.name + "(Clone)";
            var added = new List<Component>();
            foreach (var pair in map)
            {
                if (!(pair.Key is Component from) || from is Transform) continue;
                var to = (Component)pair.Value;
                added.Add(to);
                for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // For script classes only public fields are copied, while Unity's
                        // Instantiate also copies private fields marked SerializeField.
                        if (f.IsPublic || engine && t != typeof(MonoBehaviour)) f.SetValue(to, MapValue(f.GetValue(from), map));
                    }
                }
            }
            foreach (Component c in added) Awake(c);
            return original is GameObject ? copy : map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null)
            {
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.eulerAngles = source.transform.eulerAngles;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = go;
                go.components.Add(copy);
                colliders = null;
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped)) return mapped;
            if (value is Material m) return new Material(m);
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(MapValue(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(MapValue(item, map));
                return copy;
            }
            return value;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj != null) doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void DestroyNow(GameObject go)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>())
            {
                t.gameObject.destroyed = true;
                foreach (Component c in t.gameObject.components) c.destroyed = true;
                Objects.Remove(t.gameObject);
                colliders = null;
            }
            if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
        }

        private static bool Live(Component c) { return !c.destroyed && !c.gameObject.destroyed; }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner) c.done = true;
            }
        }

        private static void Resume(Coroutine c)
        {
            if (c.done) return;
            if (!Live(c.owner)) { c.done = true; return; }
            if (c.yieldFrame == FrameCount) return;
            if (c.waitingFor is WaitForSeconds && Time.time + 1e-4f < c.resumeAt) return;
            if (c.waitingFor is Coroutine inner && !inner.done) return;
            Step(c);
        }

        private static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
                c.waitingFor = c.routine.Current;
                c.yieldFrame = FrameCount;
                if (c.waitingFor is WaitForSeconds wait) c.resumeAt = Time.time + wait.seconds;
            }
            catch (Exception e)
            {
                c.done = true;
                Error(e.ToString());
            }
        }

        /// <summary>Calls the named method (no or one argument) on every behaviour of the object; true if any had it.</summary>
        internal static bool Send(GameObject go, string method, object argument)
        {
            bool found = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && !c.destroyed) found |= Call(b, method, argument);
            }
            return found;
        }

        /// <summary>Finds the method by name through the whole class chain, private ones included.</summary>
        private static bool Call(MonoBehaviour b, string name, object argument)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m == null) return false;
            try
            {
                m.Invoke(b, m.GetParameters().Length == 1 ? new[] { argument } : null);
            }
            catch (TargetInvocationException e)
            {
                Error(e.InnerException.ToString());
            }
            return true;
        }

        private static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
                }
            }
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Tells both sides when a controller's or rigidbody's box starts or stops overlapping a trigger.</summary>
        private static void Triggers()
        {
            var now = new HashSet<(Collider, Collider)>();
            List<Collider> colliders = Colliders();
            foreach (Collider mover in colliders)
            {
                // A trigger collider never counts as the moving side here, even with a rigidbody,
                // whereas Unity also sends trigger messages when a rigidbody's trigger overlaps
                // another trigger.
                if (!(mover is CharacterController) && (mover.isTrigger || mover.gameObject.GetComponent<Rigidbody>() == null)) continue;
                foreach (Collider trigger in colliders)
                {
                    if (trigger.isTrigger && trigger.gameObject != mover.gameObject && Collider.Overlap(mover, trigger)) now.Add((mover, trigger));
                }
            }
            foreach (var pair in now)
            {
                if (touching.Contains(pair)) continue;
                Send(pair.Item2.gameObject, "OnTriggerEnter", pair.Item1);
                Send(pair.Item1.gameObject, "OnTriggerEnter", pair.Item2);
            }
            foreach (var pair in touching)
            {
                if (now.Contains(pair) || !Live(pair.Item1) || !Live(pair.Item2)) continue;
                Send(pair.Item2.gameObject, "OnTriggerExit", pair.Item1);
                Send(pair.Item1.gameObject, "OnTriggerExit", pair.Item2);
            }
            touching = now;
        }
    }
}
