// Stand-in for the Unity player's loop (Unity engine not rebuilt): the host's part used by the example and the tests - scene load, frames, input, clicks, reset.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        internal static bool loading;   // inside LoadScene's build: Awake/OnEnable wait
        internal static bool resetting; // inside Reset: callbacks' exceptions swallowed
        internal static List<Component> toWake = new List<Component>();
        static GameObject lastPointer;

        // Object under the pointer: OnMouseOver each frame, OnMouseExit when it changes
        public static GameObject PointerOver;

        // Application.Quit sets it
        public static bool QuitRequested;

        // When set (before the scene loads): PlayerPrefs loaded from it and saved to it on each Set
        public static string PlayerPrefsFile
        {
            get { return PlayerPrefs.file; }
            set { PlayerPrefs.Open(value); }
        }

        // Live scene objects, creation order
        public static IEnumerable<GameObject> Objects
        {
            get
            {
                var list = new List<GameObject>();
                foreach (GameObject go in GameObject.all)
                    if (!go.destroyed && !go.isAsset)
                        list.Add(go);
                return list;
            }
        }

        // Destroys every object (callbacks' exceptions swallowed), clears PlayerPrefs, time, input; then the services' state
        public static void Reset()
        {
            resetting = true;
            try
            {
                for (int pass = 0; pass < 10 && GameObject.all.Count > 0; pass++)
                    foreach (GameObject go in GameObject.all.ToArray())
                        if (!go.destroyed && go.transform.parent == null)
                            Object.DestroyImmediate(go);
            }
            finally
            {
                resetting = false;
            }
            GameObject.all.Clear();
            Component.all.Clear();
            Coroutine.running.Clear();
            Object.pending.Clear();
            toWake.Clear();
            loading = false;
            PlayerPrefs.Open(null);
            Time.frameCount = 0;
            Input.Clear();
            Random.Reset();
            QuitRequested = false;
            PointerOver = null;
            lastPointer = null;
            StandIns.Reset();
        }

        // Objects and components made in build() wake after it returns: Awake then OnEnable per component, in creation order
        // (those on inactive objects at their first activation)
        public static void LoadScene(Action build)
        {
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }
            Component[] list = toWake.ToArray();
            toWake.Clear();
            foreach (Component c in list)
                Component.Refresh(c);
        }

        // One frame of Time.deltaTime
        public static void Frame()
        {
            Time.frameCount++;
            Object.DestroyPending(); // destroyed between frames (by the host's caller): gone before this frame, as in Unity
            Component[] comps = Component.all.ToArray();
            foreach (Component c in comps)
                if (c.on && !c.started && !c.destroyed)
                {
                    c.started = true;
                    var routine = Component.Send(c, "Start") as IEnumerator;
                    if (routine != null)
                        ((MonoBehaviour)c).StartCoroutine(routine);
                }
            // No LateUpdate is ever sent, unlike Unity, which calls it after every Update.
            foreach (Component c in comps)
                if (c.on && c.started && !c.destroyed)
                    Component.Send(c, "Update");
            Coroutine.ResumeAll(false);
            // OnMouseEnter is never sent, unlike Unity, which sends it when the pointer first
            // comes over the object.
            if (!ReferenceEquals(lastPointer, PointerOver))
            {
                if (lastPointer != null)
                    SendOn(lastPointer, "OnMouseExit");
                lastPointer = PointerOver;
            }
            if (PointerOver != null)
                SendOn(PointerOver, "OnMouseOver");
            Coroutine.ResumeAll(true);
            Object.DestroyPending();
            Input.EndFrame();
        }

        static void SendOn(GameObject go, string message)
        {
            foreach (Component c in go.components.ToArray())
                if (c.on)
                    Component.Send(c, message);
        }

        // Frames until that much Time has passed
        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-4f)
                Frame();
        }

        // The Button on go gets the click through its own handler, when active, enabled and interactable
        public static bool Click(GameObject go)
        {
            Button button = go.GetComponent<Button>();
            if (button == null || !go.activeInHierarchy || !button.isActiveAndEnabled || !button.IsInteractable())
                return false;
            button.OnPointerClick(new PointerEventData());
            return true;
        }

        // For the next frame: GetMouseButtonDown(0)
        public static void MouseDown(Vector3 pos)
        {
            Input.mousePosition = pos;
            Input.down = true;
        }

        // For the next frame: GetMouseButtonUp(0)
        public static void MouseUp(Vector3 pos)
        {
            Input.mousePosition = pos;
            Input.up = true;
        }

        public static void MouseMove(Vector3 pos)
        {
            Input.mousePosition = pos;
        }

        // For the next frame: GetKeyDown(key)
        public static void KeyDown(KeyCode key)
        {
            Input.keys.Add(key);
        }

        // Marks root and its hierarchy as an asset: not in the scene; Instantiate makes live copies
        public static GameObject Prefab(GameObject root)
        {
            root.prefab = true;
            Component.RefreshTree(root);
            return root;
        }
    }
}
