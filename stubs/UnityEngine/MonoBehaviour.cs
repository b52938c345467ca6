// A plain stand-in for the Unity engine, not the engine: MonoBehaviour, coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs coroutines as a stack of enumerators: StartCoroutine pushes the routine and steps it at
    /// once, Step drives the top enumerator until it yields, pushing nested enumerators and popping
    /// finished ones, and Ready tells when a recorded wait is over.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal double m_WaitUntil;
        internal int m_LastStepFrame = -1;
        internal bool m_Done;

        internal bool Ready()
        {
            switch (m_Wait)
            {
                case null: return true;
                case WaitForSeconds _: return Time.s_Time + 1e-6 >= m_WaitUntil;
                case Coroutine c: return c.m_Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        /// <summary>Runs the coroutine until its next yield.</summary>
        internal void Step()
        {
            m_LastStepFrame = Time.frameCount;
            m_Wait = null;
            while (m_Stack.Count > 0)
            {
                IEnumerator e = m_Stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Engine.ReportException(ex); m_Done = true; m_Stack.Clear(); return; }
                if (!more) { m_Stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
                if (y is WaitForSeconds w) { m_Wait = w; m_WaitUntil = Time.s_Time + w.m_Seconds; return; }
                if (y is Coroutine c && !c.m_Done) { m_Wait = c; return; }
                if (y is AsyncOperation op && !op.isDone) { m_Wait = op; return; }
                return; // null, 0...: next frame
            }
            m_Done = true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started;
        internal List<Coroutine> m_Coroutines = new List<Coroutine>();

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Root = routine };
            c.m_Stack.Push(routine);
            m_Coroutines.Add(c);
            c.Step();
            if (c.m_Done) m_Coroutines.Remove(c);
            return c;
        }
        public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) Stop(c); }
        void Stop(Coroutine c) { c.m_Done = true; c.m_Stack.Clear(); m_Coroutines.Remove(c); }
    }
}
