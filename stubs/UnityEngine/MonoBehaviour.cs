// A plain stand-in for the Unity engine, not the engine: MonoBehaviour, coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator m_Root;
        internal string m_MethodName;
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
        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutineInternal(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Engine.FindMethod(GetType(), methodName, 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator e;
            try { e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException ex) { Engine.ReportException(ex.InnerException ?? ex); return null; }
            return StartCoroutineInternal(e, methodName);
        }
        internal Coroutine StartCoroutineInternal(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            m_Coroutines.Add(c);
            c.Step();
            if (c.m_Done) m_Coroutines.Remove(c);
            return c;
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (c.m_MethodName == methodName) Stop(c);
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (ReferenceEquals(c.m_Root, routine)) Stop(c);
        }
        public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) Stop(c); }
        void Stop(Coroutine c) { c.m_Done = true; c.m_Stack.Clear(); m_Coroutines.Remove(c); }
    }
}
