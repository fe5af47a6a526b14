// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (Unity engine not rebuilt): lookups, enabled, coroutines, and the messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy...) sent by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        // Every component not destroyed yet, in creation order
        internal static List<Component> all = new List<Component>();
        static Dictionary<KeyValuePair<Type, string>, MethodInfo> messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal bool awoken;  // Awake done
        [NonSerialized] internal bool on;      // OnEnable sent, OnDisable not yet
        [NonSerialized] internal bool started; // Start done
        [NonSerialized] internal bool dying;   // being destroyed

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.transform; }
        }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        internal virtual bool enabledSelf
        {
            get { return true; }
        }

        // ---- Messages ----

        // The most derived parameterless method of that name, private ones included
        static MethodInfo Message(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (!messages.TryGetValue(key, out m))
            {
                for (Type t = type; m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = m;
            }
            return m;
        }

        // Exceptions reach the caller (Host.Frame), but in Host.Reset
        internal static object Send(Component c, string message)
        {
            MethodInfo m = Message(c.GetType(), message);
            if (m == null)
                return null;
            // Unity logs an exception thrown by a message and carries on; here it is rethrown
            // unwrapped instead.
            try
            {
                return m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception) when (Host.resetting)
            {
                return null;
            }
        }

        // Brings the component's state in line with its object: Awake at the first activation
        // (not during a scene load), then OnEnable / OnDisable when it goes on or off
        internal static void Refresh(Component c)
        {
            if (c.destroyed || c.dying)
                return;
            GameObject go = c.m_GameObject;
            if (!c.awoken)
            {
                if (Host.loading || !go.activeInHierarchy || go.isAsset)
                    return;
                c.awoken = true;
                Send(c, "Awake");
                if (c.destroyed || c.dying)
                    return;
            }
            bool live = go.activeInHierarchy && !go.isAsset;
            bool on = live && c.enabledSelf;
            if (on == c.on)
                return;
            c.on = on;
            if (!live && c is MonoBehaviour)
                ((MonoBehaviour)c).StopAllCoroutines();
            Send(c, on ? "OnEnable" : "OnDisable");
        }

        // The object's components, then its children's
        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                Refresh(c);
            foreach (Transform child in go.transform.children.ToArray())
                RefreshTree(child.gameObject);
        }

        // Destroying: OnDisable (if on) then OnDestroy (if awoken)
        internal static void Kill(Component c)
        {
            if (c.dying || c.destroyed)
                return;
            c.dying = true;
            if (c is MonoBehaviour)
                ((MonoBehaviour)c).StopAllCoroutines();
            if (c.on)
            {
                c.on = false;
                Send(c, "OnDisable");
            }
            if (c.awoken)
                Send(c, "OnDestroy");
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                Refresh(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && gameObject.activeInHierarchy; }
        }

        internal override bool enabledSelf
        {
            get { return m_Enabled; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        // The method (private ones too) with no parameter or one
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = null;
            for (Type t = GetType(); m == null && t != null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == methodName && mi.GetParameters().Length <= 1 && typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
                        m = mi;
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            var routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            return Coroutine.Start(this, routine, methodName);
        }

        // Only those started by that name (as Unity)
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in Coroutine.running)
                if ((object)co.owner == this && co.methodName == methodName)
                    co.done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in Coroutine.running)
                if ((object)co.owner == this && co.routine == routine)
                    co.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Coroutine.running)
                if ((object)co.owner == this)
                    co.done = true;
        }
    }
}
