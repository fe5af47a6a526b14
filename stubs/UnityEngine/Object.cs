// Stand-in for UnityEngine.Object (Unity engine not rebuilt): name, Unity-null, Instantiate (hierarchy copy), Destroy/DestroyImmediate, FindObjectOfType(s).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] string m_Name = "";
        [NonSerialized] internal bool destroyed;

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        // Destroy() waits for the end of the frame
        internal static List<Object> pending = new List<Object>();

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        // Unity-null: a destroyed object equals null and converts to false
        static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return (other == null || other is Object) && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, true, position, rotation);
        }

        // Copies the whole hierarchy of a GameObject (or of a component's object) with copies of its components;
        // fields referring into the copied hierarchy refer to the copies. The copies wake at once (deferred in a scene load).
        static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            // Only GameObjects and components can be copied here: any other Object fails this
            // cast, while Unity also instantiates other objects such as ScriptableObjects.
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = CopyTree(src, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            copy.name = src.name + "(Clone)";
            copy.transform.localPosition = place ? position : src.transform.position;
            copy.transform.localRotation = place ? rotation : src.transform.rotation;
            Component.RefreshTree(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(src.name, src.transform is RectTransform ? typeof(RectTransform) : typeof(Transform));
            copy.m_Active = src.m_Active;
            copy.layer = src.layer;
            copy.tag = src.tag;
            map[src] = copy;
            map[src.transform] = copy.transform;
            foreach (Component c in src.components)
                if (!(c is Transform))
                    map[c] = copy.Attach(c.GetType());
            if (parent != null)
            {
                copy.transform.m_Parent = parent;
                parent.children.Add(copy.transform);
            }
            foreach (Transform child in src.transform.children)
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        // Every instance field but [NonSerialized] ones (the engine's own state)
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            // Private fields without [SerializeField] are copied too, so a copy keeps the
            // original's runtime state; Unity's Instantiate copies only serialized fields and
            // leaves the others at their initial values.
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        // Objects: the copy when in the copied hierarchy; arrays, lists and [Serializable] classes: copied; other collections: shallow copies
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null)
                return null;
            Object o = v as Object;
            if ((object)o != null)
            {
                Object c;
                return map.TryGetValue(o, out c) ? c : o;
            }
            Type t = v.GetType();
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                var a = (Array)v;
                Array b = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    b.SetValue(CopyValue(a.GetValue(i), map), i);
                return b;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                    l.Add(CopyValue(e, map));
                return l;
            }
            if (v is ICollection && t.IsGenericType)
                return Activator.CreateInstance(t, v);
            if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !(v is Delegate))
            {
                object n = memberwiseClone.Invoke(v, null);
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            if (obj != null && !pending.Contains(obj))
                pending.Add(obj);
        }

        /// <summary>
        /// No asset check here: objects of a prefab are destroyed like scene objects, where Unity
        /// refuses to destroy assets unless allowDestroyingAssets is passed.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
                return;
            var go = obj as GameObject;
            var c = obj as Component;
            if ((object)go != null)
            {
                var tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                    foreach (Component k in g.components.ToArray())
                        Component.Kill(k);
                Transform parent = go.transform.m_Parent;
                if (parent != null)
                    parent.children.Remove(go.transform);
                go.transform.m_Parent = null;
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component k in g.components)
                        k.destroyed = true;
                }
                GameObject.all.RemoveAll(g => g.destroyed);
                Component.all.RemoveAll(k => k.destroyed);
            }
            else if ((object)c != null)
            {
                // Destroying a Transform is silently ignored here; Unity refuses it and logs an
                // error.
                if (c is Transform)
                    return;
                Component.Kill(c);
                c.gameObject.components.Remove(c);
                Component.all.Remove(c);
                c.destroyed = true;
            }
            else
                obj.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, tree);
        }

        // End of frame (OnDestroy may destroy more)
        internal static void DestroyPending()
        {
            while (pending.Count > 0)
            {
                Object[] list = pending.ToArray();
                pending.Clear();
                foreach (Object o in list)
                    DestroyImmediate(o);
            }
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T));
            var result = new T[found.Length];
            Array.Copy(found, result, found.Length);
            return result;
        }

        // Active scene objects and their components, in creation order (no assets, nothing inactive)
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.all)
            {
                if (go.destroyed || !go.activeInHierarchy || go.isAsset)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c))
                        found.Add(c);
            }
            return found.ToArray();
        }
    }
}
