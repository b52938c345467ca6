// A plain stand-in for the Unity engine, not the engine: the frame loop that plays the engine for the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop. Frame() runs one frame: time and input edges, scene loads asked before the frame,
    /// Awake of newly active behaviours, OnMouseDown, Start, Update, coroutines, animations,
    /// LateUpdate, audio, OnGUI, then the scene loads asked during the frame and the pending Destroy.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_MethodCache = new Dictionary<(Type, string, int), MethodInfo>();
        static int s_NextOrder;

        /// <summary>True while Frame() runs.</summary>
        public static bool InFrame { get; private set; }
        /// <summary>Exceptions thrown by the game's code inside the frame loop (logged, and kept here, like the engine keeps going).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        // ================= public API =================

        public static void Frame()
        {
            if (InFrame) throw new InvalidOperationException("Engine.Frame() called from inside a frame");
            InFrame = true;
            try
            {
                Time.BeginFrame();
                Input.BeginFrame();
                Application.ProcessPendingLoads(false);
                AwakePending();
                SendMouseEvents();
                StartPass();
                // No FixedUpdate is sent in this stub, unlike Unity, which calls it zero or more
                // times a frame before Update; only Update and LateUpdate come through CallAll.
                CallAll("Update");
                RunCoroutines();
                foreach (Behaviour b in Snapshot()) if (b is Animation a && Live(a)) a.Advance(Time.deltaTime);
                CallAll("LateUpdate");
                foreach (Behaviour b in Snapshot()) if (b is AudioSource s && !s.m_Destroyed) s.Advance(Time.fixedFrameStep);
                GUIPass();
                Application.ProcessPendingLoads(true);
                ProcessDestroyQueue();
            }
            finally { InFrame = false; }
        }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Frame(); }

        /// <summary>Sets the mouse position, presses button 0, runs a frame, releases it, runs a frame.</summary>
        public static void Click(Vector2 screenPos)
        {
            Input.mousePosition = screenPos;
            Input.SetMouseButton(0, true);
            Frame();
            Input.SetMouseButton(0, false);
            Frame();
        }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour.</summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (Behaviour b in Snapshot())
                if (b is MonoBehaviour mb && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                    Call(mb, "OnApplicationPause", paused);
        }

        /// <summary>Destroys every object and resets time, input, registered scenes and the quit flag.</summary>
        public static void Clear()
        {
            foreach (GameObject go in GameObject.s_All.ToArray()) DestroyNow(go);
            s_Behaviours.Clear();
            s_DestroyQueue.Clear();
            Exceptions.Clear();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            Screen.Reset();
            GUI.Reset();
            AudioListener.volume = 1f;
            AudioListener.pause = false;
        }

        // ================= lifecycle =================

        internal static void Register(Behaviour b)
        {
            b.m_Order = ++s_NextOrder;
            s_Behaviours.Add(b);
        }

        internal static void ResetLifecycle(Behaviour b)
        {
            if (b is MonoBehaviour mb)
            {
                mb.m_Awoken = false; mb.m_Started = false;
                mb.m_Coroutines = new List<Coroutine>();
            }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb.m_Awoken || mb.m_Destroyed) return;
            mb.m_Awoken = true;
            Call(mb, "Awake");
        }

        /// <summary>
        /// Only Awake is sent on activation in this stub; Unity also sends OnEnable to each enabled
        /// behaviour that becomes active, which never happens here.
        /// </summary>
        internal static void OnActivated(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (Component c in t.gameObject.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Awoken) Awake(mb);
            }
        }

        /// <summary>
        /// Here the coroutines are stopped but no OnDisable is sent, unlike Unity, which sends it
        /// to each enabled behaviour of the deactivated objects.
        /// </summary>
        internal static void OnDeactivated(GameObject go)
        {
            // The engine stops the coroutines of a game object that is deactivated.
            foreach (Transform t in go.transform.SelfAndDescendants())
                foreach (Component c in t.gameObject.m_Components.ToArray())
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        static Behaviour[] Snapshot()
        {
            if (s_Behaviours.Any(b => b.m_Destroyed)) s_Behaviours.RemoveAll(b => b.m_Destroyed);
            return s_Behaviours.ToArray();
        }

        static bool Live(Behaviour b) => !b.m_Destroyed && b.enabled && b.gameObject != null && b.gameObject.activeInHierarchy;

        static void AwakePending()
        {
            foreach (Behaviour b in Snapshot())
                if (b is MonoBehaviour mb && !mb.m_Awoken && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Awake(mb);
        }

        static void StartPass()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var todo = Snapshot().OfType<MonoBehaviour>().Where(mb => !mb.m_Started && Live(mb)).ToList();
                if (todo.Count == 0) return;
                foreach (MonoBehaviour mb in todo)
                {
                    if (mb.m_Started || !Live(mb)) continue;
                    Awake(mb);
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            }
        }

        static void CallAll(string method)
        {
            foreach (Behaviour b in Snapshot())
                if (b is MonoBehaviour mb && mb.m_Started && Live(mb)) Call(mb, method);
        }

        static void RunCoroutines()
        {
            foreach (Behaviour b in Snapshot())
            {
                if (!(b is MonoBehaviour mb) || mb.m_Coroutines.Count == 0) continue;
                foreach (Coroutine c in mb.m_Coroutines.ToArray())
                {
                    if (mb.m_Destroyed || mb.gameObject == null || !mb.gameObject.activeInHierarchy) break;
                    if (c.m_Done || c.m_LastStepFrame == Time.frameCount || !c.Ready()) continue;
                    c.Step();
                }
                mb.m_Coroutines.RemoveAll(c => c.m_Done);
            }
        }

        static void GUIPass()
        {
            var list = Snapshot().OfType<MonoBehaviour>()
                .Where(mb => mb.m_Started && Live(mb) && FindMethod(mb.GetType(), "OnGUI", 0) != null)
                .OrderBy(mb => GUI.DepthOf(mb)).ThenBy(mb => mb.m_Order).ToList();
            GUI.BeginFrame();
            foreach (MonoBehaviour mb in list)
            {
                if (!Live(mb)) continue;
                GUI.BeginOnGUI(mb);
                // OnGUI runs once a frame here; Unity calls it several times a frame, once for
                // layout and once for each GUI event, such as a repaint or a mouse event.
                Call(mb, "OnGUI");
                GUI.EndOnGUI(mb);
            }
        }

        // ================= mouse events =================

        /// <summary>OnMouseDown, when button 0 goes down, to the behaviours of the object whose collider is under the mouse.</summary>
        static void SendMouseEvents()
        {
            // Only OnMouseDown is sent, on a press of button 0; Unity also sends OnMouseUp,
            // OnMouseEnter, OnMouseOver, OnMouseExit, OnMouseDrag and OnMouseUpAsButton, which
            // this stub never calls.
            if (!Input.GetMouseButtonDown(0)) return;
            GameObject hit = ObjectUnderMouse();
            if (hit == null) return;
            foreach (Component c in hit.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) Call(mb, "OnMouseDown");
        }

        /// <summary>The object whose collider the mouse is over, cameras taken from the highest depth down.</summary>
        internal static GameObject ObjectUnderMouse()
        {
            Vector3 mouse = Input.mousePosition;
            var cams = Camera.allCameras.Where(c => c.targetTexture == null).OrderByDescending(c => c.depth).ToList();
            foreach (Camera cam in cams)
            {
                if (!cam.pixelRect.Contains(mouse)) continue;
                Ray ray = cam.ScreenPointToRay(mouse);
                int mask = cam.cullingMask & ~(1 << 2); // not the Ignore Raycast layer
                if (Physics.Raycast(ray, out RaycastHit h, cam.farClipPlane, mask)) return h.collider.gameObject;
            }
            return null;
        }

        // ================= messages by name =================

        /// <summary>The first declaration, from the most derived type up, of a method with that name and parameter count (private ones too).</summary>
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (s_MethodCache.TryGetValue(key, out MethodInfo mi)) return mi;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition);
                if (mi != null) break;
            }
            s_MethodCache[key] = mi;
            return mi;
        }

        /// <summary>Calls a message on one behaviour (the engine never calls Reset); an IEnumerator result is started as a coroutine.</summary>
        internal static bool Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return false;
            CallMethod(mb, m, args);
            return true;
        }

        internal static void CallMethod(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(mb, args.Length == 0 ? null : args);
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { ReportException(ex.InnerException ?? ex); }
            catch (ArgumentException ex) { ReportException(ex); }
        }

        internal static void ReportException(Exception ex)
        {
            Exceptions.Add(ex);
            Debug.LogException(ex);
        }

        // ================= destruction =================

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, delay)));
        }

        static void ProcessDestroyQueue()
        {
            if (s_DestroyQueue.Count == 0) return;
            var due = s_DestroyQueue.Where(kv => kv.Value <= Time.s_Time + 1e-6).ToList();
            s_DestroyQueue.RemoveAll(kv => kv.Value <= Time.s_Time + 1e-6);
            foreach (var kv in due) if (!kv.Key.m_Destroyed) DestroyNow(kv.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            switch (obj)
            {
                case GameObject go:
                    foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                    foreach (Component c in go.m_Components.ToArray()) KillComponent(c);
                    go.transform.SetParentRaw(null);
                    go.m_Destroyed = true;
                    GameObject.s_All.Remove(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    KillComponent(comp);
                    comp.gameObject?.DetachComponent(comp);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        /// <summary>
        /// A destroyed component gets no OnDisable or OnDestroy here, whereas Unity sends OnDestroy
        /// to a destroyed MonoBehaviour whose object had been active.
        /// </summary>
        static void KillComponent(Component c)
        {
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            c.m_Destroyed = true;
        }
    }
}
