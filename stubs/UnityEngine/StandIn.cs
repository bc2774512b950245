// Stand-in for the Unity engine: the player loop, scenes, the blank-scene rules and the record of
// what a player would see or hear. Not Unity; the host program drives it through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        /// <summary>
        /// Each Step advances a fixed 1/30 s of virtual time. In Unity, frame time follows the real
        /// clock and varies from frame to frame.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        const int MaxPlaceholderDepth = 4;

        static readonly List<GameObject> s_roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Routine> s_routines = new List<Routine>();
        static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Type> s_scenes = new Dictionary<string, Type>();
        static readonly List<string[]> s_sceneFacts = new List<string[]>();
        static readonly Dictionary<string, Type> s_prefabs = new Dictionary<string, Type>();
        static readonly HashSet<string> s_logOnce = new HashSet<string>();
        static string s_pendingScene;
        static int s_spots;
        static float s_fixedAccumulator;

        internal static event Action<float, float> TweenTick;

        static readonly List<KeyValuePair<float, Action>> s_later = new List<KeyValuePair<float, Action>>();

        /// <summary>For the stand-ins of outside services: runs an answer after some seconds of
        /// unscaled time, as a native callback would arrive.</summary>
        internal static void Later(float seconds, Action answer)
        {
            s_later.Add(new KeyValuePair<float, Action>(Time.unscaledTime + seconds, answer));
        }

        /// <summary>Every line of the record, in order.</summary>
        public static readonly List<string> Record = new List<string>();

        /// <summary>Where each line of the record goes besides <see cref="Record"/>.</summary>
        public static Action<string> Output = Console.WriteLine;

        public static string ActiveScene { get; private set; }

        public static void Log(string line)
        {
            Record.Add(line);
            if (Output != null) Output(line);
        }

        internal static void LogOnce(string line)
        {
            if (s_logOnce.Add(line)) Log(line);
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            // Only the first line of the stack trace goes into the record, while Unity's console
            // keeps the whole trace. A TargetInvocationException from a reflected call is first
            // unwrapped to the exception the script threw.
            string where = e.StackTrace == null ? "" : " " + e.StackTrace.Split('\n')[0].Trim();
            Log("exception: " + e.GetType().Name + ": " + e.Message + where);
        }

        // ---- scenes ----

        /// <summary>Registers a scene by name with the type of its root component.</summary>
        public static void RegisterScene(string name, Type rootType) { s_scenes[name] = rootType; }

        /// <summary>A fact of a scene that no blank-scene rule gives: in scene <paramref name="scene"/>, the
        /// object at <paramref name="path"/> (made under the scene root) holds the object that the root's
        /// hierarchy names <paramref name="child"/>.</summary>
        public static void RegisterSceneFact(string scene, string path, string child) { s_sceneFacts.Add(new[] { scene, path, child }); }

        /// <summary>A fact of a scene: the inspector reference that rule 4 filled with the placeholder at
        /// <paramref name="field"/> (a path under the scene root, as "view/pzTrans") is the object at
        /// <paramref name="path"/>, the one the code finds there.</summary>
        public static void RegisterSceneLink(string scene, string path, string field) { s_sceneFacts.Add(new[] { scene, path, field, "link" }); }

        /// <summary>A fact of a scene: it holds an object at <paramref name="path"/>, shown or hidden at
        /// the start.</summary>
        public static void RegisterSceneObject(string scene, string path, bool active) { s_sceneFacts.Add(new[] { scene, path, active ? "shown" : "hidden", "object" }); }

        /// <summary>A fact of a scene: the object at <paramref name="path"/> holds a component of that
        /// type.</summary>
        public static void RegisterSceneComponent(string scene, string path, Type type) { s_sceneFacts.Add(new[] { scene, path, type.AssemblyQualifiedName, "component" }); }

        /// <summary>A fact of a scene: the component of that type on the object at <paramref name="path"/>
        /// is saved disabled.</summary>
        public static void RegisterSceneDisabled(string scene, string path, Type type) { s_sceneFacts.Add(new[] { scene, path, type.AssemblyQualifiedName, "disabled" }); }

        /// <summary>A fact of a scene: the serialized list <paramref name="field"/> of the object at
        /// <paramref name="path"/> holds <paramref name="count"/> entries, not rule 4's ten; the blank
        /// entries past that size are dropped.</summary>
        public static void RegisterSceneListSize(string scene, string path, string field, int count) { s_sceneFacts.Add(new[] { scene, path, field, "size", count.ToString() }); }

        /// <summary>A prefab that Resources.Load gives holding a component of the given type.</summary>
        public static void RegisterPrefab(string name, Type componentType) { s_prefabs[name] = componentType; }

        internal static Type PrefabComponent(string name)
        {
            Type t;
            return s_prefabs.TryGetValue(name, out t) ? t : null;
        }

        internal static void RequestScene(string name) { s_pendingScene = name; }

        public static void LoadSceneNow(string name)
        {
            Type root;
            if (!s_scenes.TryGetValue(name, out root) || root == null)
            {
                Log("scene not available: " + name);
                return;
            }
            foreach (GameObject go in s_roots.ToList())
                if (!go.m_keepOnLoad) DestroyNow(go);
            ActiveScene = name;
            Log("scene loaded: " + name);
            // Unity loads a saved scene file. Here the scene is built from one placeholder root
            // that holds the registered root component, whose empty references rule 4 fills. The
            // registered facts then move, link, add, disable, resize, show or hide the objects at
            // their paths.
            GameObject sceneRoot = NewPlaceholder(name, null, false);
            AddComponent(sceneRoot, root, 0);
            foreach (string[] fact in s_sceneFacts.Where(f => f[0] == name))
            {
                Transform holder = sceneRoot.transform.Find(fact[1]);
                if (fact.Length > 3)
                {
                    if (fact[3] == "link") Link(sceneRoot.transform.Find(fact[2]).gameObject, holder);
                    else if (fact[3] == "component") holder.gameObject.AddComponent(Type.GetType(fact[2]));
                    else if (fact[3] == "size") GrowList(holder.gameObject, fact[2], int.Parse(fact[4]));
                    else if (fact[3] == "disabled") ((Behaviour)holder.GetComponent(Type.GetType(fact[2]))).enabled = false;
                    else holder.gameObject.SetActive(fact[2] == "shown");
                    continue;
                }
                Transform child = sceneRoot.transform.SelfAndDescendants().FirstOrDefault(t => t.name == fact[2]);
                if (holder != null && child != null)
                {
                    child.SetParent(holder, false);
                    child.localPosition = Vector3.zero;
                }
            }
        }

        /// <summary>Points every serialized reference to the placeholder <paramref name="from"/> at
        /// <paramref name="to"/> instead, and drops the placeholder.</summary>
        static void Link(GameObject from, Transform to)
        {
            foreach (Component c in Roots().SelectMany(r => r.GetComponentsInChildren<Component>(true)).ToList())
                foreach (FieldInfo f in GameFields(c.GetType()).Where(IsSerialized))
                {
                    object v = f.GetValue(c);
                    if (v is IList list && !(v is string))
                    {
                        for (int i = 0; i < list.Count; i++)
                            if (Refers(list[i], from)) list[i] = LinkTarget(list[i], to);
                    }
                    else if (Refers(v, from)) f.SetValue(c, LinkTarget(v, to));
                }
            DestroyNow(from);
        }

        static void GrowList(GameObject go, string field, int count)
        {
            foreach (Component c in go.m_components.ToList())
            {
                FieldInfo f = GameFields(c.GetType()).FirstOrDefault(x => x.Name == field);
                if (f == null) continue;
                IList list = (IList)f.GetValue(c);
                while (list.Count > count)
                {
                    if (list[count] is Component k) DestroyNow(k.m_gameObject);
                    list.RemoveAt(count);
                }
                for (int i = list.Count; i < count; i++)
                    list.Add(BlankFor(f.FieldType.GetGenericArguments()[0], field + "[" + i + "]", go, 1));
            }
        }

        static bool Refers(object v, GameObject go)
        {
            return (v is GameObject g && g == go) || (v is Component c && c.m_gameObject == go);
        }

        static object LinkTarget(object v, Transform to)
        {
            if (v is GameObject) return to.gameObject;
            return to.gameObject.GetComponent(v.GetType());
        }

        // ---- hierarchy ----

        internal static void AddRoot(GameObject go) { if (!s_roots.Contains(go)) s_roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { s_roots.Remove(go); }
        internal static List<GameObject> Roots() { return s_roots.Where(g => !g.m_destroyed).ToList(); }

        public static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject root in s_roots.ToList())
                foreach (Transform t in root.transform.SelfAndDescendants())
                    if (!t.gameObject.m_destroyed) yield return t.gameObject;
        }

        internal static GameObject NewPlaceholder(string name, Transform parent) { return NewPlaceholder(name, parent, false); }

        /// <summary>Blank-scene rule 5: each placeholder starts at its own spot and carries a 1x1
        /// BoxCollider2D.</summary>
        internal static GameObject NewPlaceholder(string name, Transform parent, bool asset)
        {
            var go = new GameObject(name, true, asset || (parent != null && parent.gameObject.m_isAsset));
            go.m_isPlaceholder = true;
            if (parent != null)
            {
                go.m_depth = parent.gameObject.m_depth + 1;
                go.transform.SetParent(parent, false);
            }
            PlaceAtNewSpot(go.transform);
            AddComponent(go, typeof(BoxCollider2D), go.m_depth);
            return go;
        }

        static void PlaceAtNewSpot(Transform t)
        {
            int k = s_spots++;
            // Unity places a new child at its parent's origin. Here each placeholder gets a fresh
            // spot on a grid of 100 per row, 3 units apart. The fourth spot handed out (k = 3) is
            // (109, 100, 0), and k = 205 gives (115, 106, 0).
            t.position = new Vector3(100 + 3 * (k % 100), 100 + 3 * (k / 100), 0);
        }

        internal static void MakeRect(GameObject go)
        {
            Transform old = go.m_transform;
            var rect = new RectTransform();
            rect.m_gameObject = go;
            rect.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rect;
            foreach (Transform c in old.m_children) { c.m_parent = rect; rect.m_children.Add(c); }
            rect.localPosition = old.localPosition;
            rect.localRotation = old.localRotation;
            rect.localScale = old.localScale;
            go.m_components[go.m_components.IndexOf(old)] = rect;
            go.m_transform = rect;
            go.m_everHad.Add(typeof(RectTransform));
        }

        // ---- components and lifecycle ----

        internal static Component AddComponent(GameObject go, Type type, int depth)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.m_components.All(c => !req.m_Type0.IsInstanceOfType(c))) AddComponent(go, req.m_Type0, depth);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            go.m_components.Add(c);
            go.m_everHad.Add(type);
            // Unity leaves unset serialized references as they are. On placeholders this stub
            // fills them, but only for objects of depth 0 to 3, so components deeper than that
            // keep their nulls.
            if (go.m_isPlaceholder && depth < MaxPlaceholderDepth) FillSerialized(c, go, depth);
            if (c is MonoBehaviour mb && !go.m_isAsset) s_behaviours.Add(mb);
            if (c is Behaviour b && go.activeInHierarchy) Wake(b);
            return c;
        }

        static void Wake(Behaviour b)
        {
            if (b.m_awoken) return;
            b.m_awoken = true;
            Call(b, "Awake");
            if (b.m_enabled && Object.Alive(b) && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        internal static IEnumerable<FieldInfo> GameFields(Type t)
        {
            for (; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>Blank-scene rule 4: null serialized references of a placeholder's component get
        /// placeholder children or blank assets.</summary>
        static void FillSerialized(Component c, GameObject go, int depth)
        {
            foreach (FieldInfo f in GameFields(c.GetType()).Where(IsSerialized))
            {
                Type ft = f.FieldType;
                object value = f.GetValue(c);
                Type elem = ft.IsArray ? ft.GetElementType() : (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null);
                if (elem != null)
                {
                    if (!(elem == typeof(GameObject) || typeof(Component).IsAssignableFrom(elem) || elem == typeof(Sprite))) continue;
                    if (value != null && ((ICollection)value).Count > 0) continue;
                    var items = new List<object>();
                    // Unity would keep an empty array or list empty. Here an empty or null array
                    // or List of GameObjects, components or sprites gets ten blank entries. If any
                    // one of the ten can't be made, the field is left as it was.
                    for (int i = 0; i < 10; i++)
                    {
                        object item = BlankFor(elem, f.Name + "[" + i + "]", go, depth);
                        if (item == null) break;
                        items.Add(item);
                    }
                    if (items.Count < 10) continue;
                    if (ft.IsArray)
                    {
                        Array arr = Array.CreateInstance(elem, 10);
                        for (int i = 0; i < 10; i++) arr.SetValue(items[i], i);
                        f.SetValue(c, arr);
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(ft);
                        foreach (object o in items) list.Add(o);
                        f.SetValue(c, list);
                    }
                }
                else if (value == null || (value is Object uo && !uo))
                {
                    object blank = BlankFor(ft, f.Name, go, depth);
                    if (blank != null) f.SetValue(c, blank);
                }
            }
        }

        static object BlankFor(Type t, string name, GameObject go, int depth)
        {
            if (t == typeof(Sprite)) return Sprite.Blank(name);
            if (t == typeof(Texture) || t == typeof(Texture2D)) return Texture2D.Blank(name);
            if (t == typeof(Material)) return new Material { name = name };
            if (t == typeof(AudioClip)) return new AudioClip { name = name };
            if (t == typeof(GameObject)) return NewPlaceholder(name, go.transform).gameObject;
            if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
            {
                GameObject child = NewPlaceholder(name, go.transform);
                return child.GetComponent(t);
            }
            return null;
        }

        internal static void ActivationChanged(GameObject go, bool now)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
            {
                if (t.gameObject != go && !t.gameObject.activeSelf) continue;
                if (t.gameObject.activeInHierarchy != now) continue;
                foreach (Behaviour b in t.gameObject.m_components.OfType<Behaviour>().ToList())
                {
                    if (!Object.Alive(b)) continue;
                    if (now)
                    {
                        if (!b.m_awoken) Wake(b);
                        else if (b.m_enabled) Call(b, "OnEnable");
                    }
                    else if (b.m_awoken)
                    {
                        if (b.m_enabled) Call(b, "OnDisable");
                        if (b is MonoBehaviour mb) StopCoroutines(mb);
                    }
                }
            }
        }

        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            MethodInfo m;
            if (s_methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            s_methods[key] = m;
            return m;
        }

        /// <summary>Runs a message method (Awake, Start, Update...) if the behaviour has one; an
        /// exception is logged and the frame goes on.</summary>
        internal static void Call(Behaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            if (m == null) return;
            try
            {
                if (m.Invoke(b, null) is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (Exception e) { LogException(e); }
        }

        public static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { LogException(e); }
        }

        internal static bool SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool any = false;
            foreach (MonoBehaviour b in go.m_components.OfType<MonoBehaviour>().ToList())
            {
                if (!Object.Alive(b)) continue;
                MethodInfo m = FindMethod(b.GetType(), name, 1);
                object[] args = new[] { value };
                if (m == null || (value != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                {
                    m = FindMethod(b.GetType(), name, 0);
                    args = null;
                }
                if (m == null) continue;
                any = true;
                try { m.Invoke(b, args); }
                catch (Exception e) { LogException(e); }
            }
            if (!any && options == SendMessageOptions.RequireReceiver) NoReceiver(go, name);
            return any;
        }

        internal static void NoReceiver(GameObject go, string name)
        {
            Log("error: SendMessage " + name + " has no receiver on " + go.name);
        }

        // ---- instantiate ----

        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                foreach (FieldInfo f in AllFields(original.GetType())) f.SetValue(copy, f.GetValue(original));
                copy.m_destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject clone = CloneTree(source, parent, map);
            clone.name = source.name + "(Clone)";
            // The transforms are set up by CloneTree, under the clone's own parent.
            foreach (KeyValuePair<object, object> pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            // Unity's clone keeps the source's positions. Here, when the cloned root is a
            // placeholder, every placeholder in the copied tree moves to a fresh spot of its own.
            if (clone.m_isPlaceholder)
                foreach (Transform t in clone.transform.SelfAndDescendants())
                    if (t.gameObject.m_isPlaceholder) PlaceAtNewSpot(t);
            foreach (Transform t in clone.transform.SelfAndDescendants().ToList())
                foreach (MonoBehaviour mb in t.gameObject.m_components.OfType<MonoBehaviour>()) s_behaviours.Add(mb);
            if (clone.activeInHierarchy) ActivationChanged(clone, true);
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform, false);
            go.m_isPlaceholder = source.m_isPlaceholder;
            go.m_activeSelf = source.m_activeSelf;
            go.tag = source.tag;
            go.m_depth = source.m_depth;
            foreach (Type t in source.m_everHad) go.m_everHad.Add(t);
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform sr) ((RectTransform)go.transform).sizeDelta = sr.sizeDelta;
            foreach (Component c in source.m_components)
            {
                if (c is Transform || !Object.Alive(c)) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = go;
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_children.ToList())
                if (!child.gameObject.m_destroyed) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static bool IsEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t == typeof(Events.UnityEvent) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Events.UnityEvent<>))) return true;
            return false;
        }

        static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) yield return f;
        }

        /// <summary>Engine components copy their whole state; the game's scripts copy their
        /// serialized fields, as Unity's serializer does.</summary>
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour fb) ((Behaviour)to).m_enabled = fb.m_enabled;
            IEnumerable<FieldInfo> fields = from.GetType().Assembly == typeof(Object).Assembly
                ? AllFields(from.GetType()).Where(f => f.DeclaringType != typeof(Component) && f.DeclaringType != typeof(Behaviour) && f.DeclaringType != typeof(MonoBehaviour) && !IsEvent(f.FieldType))
                : GameFields(from.GetType()).Where(IsSerialized);
            foreach (FieldInfo f in fields)
            {
                object v = f.GetValue(from);
                if (v != null && map.ContainsKey(v)) v = map[v];
                else if (v is Array arr && arr.GetType().GetElementType().IsSubclassOf(typeof(Object)))
                {
                    Array copy = (Array)arr.Clone();
                    for (int i = 0; i < copy.Length; i++) { object e = copy.GetValue(i); if (e != null && map.ContainsKey(e)) copy.SetValue(map[e], i); }
                    v = copy;
                }
                else if (v is IList list && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
                {
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in list) copy.Add(e != null && map.ContainsKey(e) ? map[e] : e);
                    v = copy;
                }
                f.SetValue(to, v);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float at) { s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, at)); }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go) { DestroyTree(go); return; }
            if (obj is Transform t) { DestroyTree(t.gameObject); return; }
            if (obj is Component c)
            {
                Retire(c);
                c.gameObject.m_components.Remove(c);
                return;
            }
            obj.m_destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            var all = go.transform.SelfAndDescendants().ToList();
            foreach (Transform t in all)
                foreach (Component c in t.gameObject.m_components.ToList())
                    Retire(c);
            foreach (Transform t in all) t.gameObject.m_destroyed = true;
            if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
            else s_roots.Remove(go);
        }

        static void Retire(Component c)
        {
            if (c.m_destroyed) return;
            if (c is Behaviour b && b.m_awoken)
            {
                if (b.m_enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
            if (c is MonoBehaviour mb) { StopCoroutines(mb); CancelInvoke(mb); }
            c.m_destroyed = true;
        }

        // ---- coroutines ----

        sealed class Routine
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Coroutine handle = new Coroutine();
            public object waitOn;
            public float waitUntil;
            public bool endOfFrame;
            public Action invoke;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var r = new Routine { owner = owner };
            r.stack.Push(routine);
            s_routines.Add(r);
            Advance(r);
            return r.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Routine r in s_routines.Where(x => x.owner == owner && x.invoke == null).ToList()) Finish(r);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
        {
            MethodInfo m = FindMethod(owner.GetType(), method, 0);
            if (m == null) { Log("error: Invoke " + method + " not found on " + owner.name); return; }
            s_routines.Add(new Routine { owner = owner, waitUntil = Time.time + time, invoke = () => m.Invoke(owner, null) });
        }

        internal static void CancelInvoke(MonoBehaviour owner)
        {
            foreach (Routine r in s_routines.Where(x => x.owner == owner && x.invoke != null).ToList()) Finish(r);
        }

        static void Finish(Routine r)
        {
            r.handle.m_done = true;
            s_routines.Remove(r);
        }

        static bool Waiting(Routine r)
        {
            if (r.endOfFrame) return true;
            if (Time.time < r.waitUntil) return true;
            if (r.waitOn is YieldInstruction y) return y.KeepWaiting;
            if (r.waitOn is CustomYieldInstruction cy) return cy.keepWaiting;
            return false;
        }

        static void Advance(Routine r)
        {
            r.waitOn = null;
            r.waitUntil = 0;
            r.endOfFrame = false;
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); Finish(r); return; }
                if (!moved) { r.stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is WaitForSeconds w) { r.waitUntil = Time.time + w.m_seconds; return; }
                if (cur is WaitForEndOfFrame) { r.endOfFrame = true; return; }
                if (cur is YieldInstruction || cur is CustomYieldInstruction)
                {
                    r.waitOn = cur;
                    if (!Waiting(r)) { r.waitOn = null; continue; }
                    return;
                }
                if (cur is IEnumerator nested) { r.stack.Push(nested); continue; }
                return;
            }
            Finish(r);
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine r in s_routines.ToList())
            {
                if (!s_routines.Contains(r)) continue;
                if (!Object.Alive(r.owner) || !r.owner.gameObject.activeInHierarchy)
                {
                    if (r.invoke == null || !Object.Alive(r.owner)) Finish(r);
                    continue;
                }
                if (endOfFrame)
                {
                    if (r.endOfFrame) Advance(r);
                    continue;
                }
                if (Waiting(r)) continue;
                if (r.invoke != null)
                {
                    Finish(r);
                    Guard(r.invoke);
                }
                else Advance(r);
            }
        }

        // ---- the frame ----

        /// <summary>Runs one frame of 1/30 s of virtual time.</summary>
        public static void Step()
        {
            Time.Advance(FrameTime);
            Input.BeginFrame();
            List<MonoBehaviour> live = s_behaviours.Where(b => Object.Alive(b)).ToList();
            s_behaviours.RemoveAll(b => !Object.Alive(b));
            foreach (MonoBehaviour b in live)
                if (!b.m_started && b.m_awoken && b.isActiveAndEnabled && Object.Alive(b)) { b.m_started = true; Call(b, "Start"); }
            s_fixedAccumulator += Time.deltaTime;
            while (s_fixedAccumulator >= Time.fixedDeltaTime)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                foreach (MonoBehaviour b in live)
                    if (b.m_started && b.isActiveAndEnabled && Object.Alive(b)) Call(b, "FixedUpdate");
            }
            foreach (MonoBehaviour b in live)
                if (b.m_started && b.isActiveAndEnabled && Object.Alive(b)) Call(b, "Update");
            RunRoutines(false);
            foreach (KeyValuePair<float, Action> l in s_later.ToList())
                if (l.Key <= Time.unscaledTime) { s_later.Remove(l); Guard(l.Value); }
            TweenTick?.Invoke(Time.deltaTime, Time.unscaledDeltaTime);
            foreach (MonoBehaviour b in live)
                if (b.m_started && b.isActiveAndEnabled && Object.Alive(b)) Call(b, "LateUpdate");
            RunRoutines(true);
            foreach (KeyValuePair<Object, float> d in s_destroyQueue.ToList())
            {
                if (d.Value > Time.time) continue;
                s_destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
            if (s_pendingScene != null)
            {
                string scene = s_pendingScene;
                s_pendingScene = null;
                LoadSceneNow(scene);
            }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Runs OnApplicationQuit on every live script, as Unity does when the player quits.</summary>
        public static void Quit()
        {
            // Only OnApplicationQuit runs here, followed by saving PlayerPrefs. When Unity quits,
            // it also disables and destroys the remaining objects, calling OnDisable and
            // OnDestroy, which this method does not do.
            foreach (MonoBehaviour b in s_behaviours.Where(x => Object.Alive(x)).ToList()) Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }
}
