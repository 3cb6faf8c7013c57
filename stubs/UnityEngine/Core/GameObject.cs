// Stand-in for the game engine's GameObject (not the engine): components, activation, tags, layers, finding, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        static readonly List<GameObject> allList = new List<GameObject>();
        internal static int deadCount;
        // Every live GameObject in creation order (destroyed ones are dropped lazily).
        internal static List<GameObject> all
        {
            get
            {
                if (deadCount > 64 && deadCount > allList.Count / 4) { allList.RemoveAll(g => g.destroyed); deadCount = 0; }
                return allList;
            }
        }
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool activeSelfFlag = true;
        internal int sceneHandle;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            sceneHandle = SceneManager.activeHandle;
            allList.Add(this);
            if (withTransform) { AttachTransform(new Transform()); Transform.roots.Add(transformRef); }
        }
        internal void AttachTransform(Transform t)
        {
            t.gameObjectRef = this;
            transformRef = t;
            components.Insert(0, t);
        }

        public Transform transform => transformRef;
        public GameObject gameObject => this;
        public int layer { get; set; }
        public bool isStatic { get; set; }
        /// <summary>
        /// This stub accepts any string and turns null or empty into Untagged; Unity rejects a tag
        /// that is not defined in its tag list.
        /// </summary>
        public string tag { get => tagName; set => tagName = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        /// <summary>
        /// This stub compares an undefined tag as false without a word; Unity also reports an error
        /// for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) => tagName == t;
        public Scene scene => new Scene(transform.root.gameObject.sceneHandle);

        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transformRef; t != null; t = t.parentRef)
                    if (!t.gameObjectRef.activeSelfFlag) return false;
                return !destroyed;
            }
        }
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }
        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || destroyed) return;
            bool parentActive = transformRef.parentRef == null || transformRef.parentRef.gameObjectRef.activeInHierarchy;
            activeSelfFlag = value;
            if (parentActive) Lifecycle.HierarchyActivation(this, value);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transformRef)) return transformRef;
                return ReplaceTransform((Transform)Activator.CreateInstance(type, true));
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsGenericTypeDefinition)
            {
                Debug.LogError("AddComponent asking for invalid type " + type.Name);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null && !req.IsAbstract) AddComponent(req);
            // [DisallowMultipleComponent] is not checked here, so a second instance of such a type
            // is added; Unity refuses it.
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = this;
            FillSerializedFields(c);
            components.Add(c);
            Lifecycle.Added(c);
            return c;
        }
        // As the engine's serialization does for a new component: a null serialized field of a
        // string, [Serializable] class, list or array type gets an empty value.
        static void FillSerializedFields(Component c)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null) continue;
                    var ft = f.FieldType;
                    try
                    {
                        if (ft == typeof(string)) f.SetValue(c, string.Empty);
                        else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                        else if (ft.IsClass && !ft.IsAbstract && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                                 && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
                            f.SetValue(c, Activator.CreateInstance(ft));
                    }
                    catch (Exception) { }
                }
            }
        }

        Transform ReplaceTransform(Transform nt)
        {
            var old = transformRef;
            nt.CopyFrom(old);
            nt.gameObjectRef = this;
            nt.parentRef = old.parentRef;
            if (old.parentRef != null) old.parentRef.children[old.parentRef.children.IndexOf(old)] = nt;
            nt.children.AddRange(old.children);
            foreach (var ch in nt.children) ch.parentRef = nt;
            old.children.Clear();
            if (old.parentRef == null) Transform.roots[Transform.roots.IndexOf(old)] = nt;
            components[components.IndexOf(old)] = nt;
            transformRef = nt;
            old.destroyed = true;
            Lifecycle.Added(nt);
            return nt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null && !(component is Object o && o == null); }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public void GetComponents(Type type, List<Component> results) { results.Clear(); results.AddRange(GetComponents(type)); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => InChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => InChildren(type, includeInactive).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)InParent(typeof(T), includeInactive).FirstOrDefault();
        public Component GetComponentInParent(Type type) => InParent(type, false).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => InParent(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInParent<T>(includeInactive)); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) => InParent(type, includeInactive).ToArray();

        internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var ch in transformRef.children.ToArray())
                foreach (var c in ch.gameObjectRef.InChildren(type, includeInactive)) yield return c;
        }
        internal IEnumerable<Component> InParent(Type type, bool includeInactive)
        {
            for (var t = transformRef; t != null; t = t.parentRef)
            {
                var go = t.gameObjectRef;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (var t = transformRef; t != null; t = t.parentRef) any |= Messages.Send(t.gameObjectRef, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = Broadcast(this, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        static bool Broadcast(GameObject go, string m, object p)
        {
            if (!go.activeInHierarchy) return false;
            bool any = Messages.Send(go, m, p);
            foreach (var ch in go.transformRef.children.ToArray()) any |= Broadcast(ch.gameObjectRef, m, p);
            return any;
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool path = name.Contains("/");
            string[] parts = path ? name.Trim('/').Split('/') : null;
            foreach (var go in all)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (!path) { if (go.name == name) return go; continue; }
                if (go.name != parts[parts.Length - 1]) continue;
                var t = go.transformRef; int i = parts.Length - 1;
                while (i > 0 && t.parentRef != null && t.parentRef.name == parts[i - 1]) { t = t.parentRef; i--; }
                if (i == 0 && (!name.StartsWith("/") || t.parentRef == null)) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// This stub returns null or an empty array for a tag that is not defined; Unity throws for
        /// such a tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => all.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.tagName == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => !g.destroyed && g.activeInHierarchy && g.tagName == tag).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            if (PrimitiveFactory != null) { PrimitiveFactory(go, type); return go; }
            string collider = type == PrimitiveType.Cube ? "BoxCollider" : type == PrimitiveType.Sphere ? "SphereCollider"
                : type == PrimitiveType.Plane || type == PrimitiveType.Quad ? "MeshCollider" : "CapsuleCollider";
            // This stub adds only these components, with no mesh or material set, and skips any of
            // them whose type does not exist in this assembly; Unity's primitive comes with its
            // built-in mesh and default material.
            foreach (var n in new[] { "MeshFilter", "MeshRenderer", collider })
            {
                var t = typeof(GameObject).Assembly.GetType("UnityEngine." + n);
                if (t != null && !t.IsAbstract) go.AddComponent(t);
            }
            return go;
        }
        // Other parts of the stand-in may replace how a primitive is filled (by default: MeshFilter, MeshRenderer and a collider when those types exist).
        public static Action<GameObject, PrimitiveType> PrimitiveFactory;
    }
}
