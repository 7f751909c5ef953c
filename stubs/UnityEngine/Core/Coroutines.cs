// Stands in for Unity's Coroutine, YieldInstruction and the wait instructions, run by the stand-in engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_Until;
                if (!wait) m_Until = -1f;
                return wait;
            }
        }
        public override void Reset() { m_Until = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, Frame, Seconds, FixedUpdate, EndOfFrame, Routine }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal bool m_Done;
        internal Wait m_Wait;
        float m_Until;
        int m_Mark;
        Coroutine m_WaitOn;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        List<Coroutine> m_Waiters;

        Coroutine() { }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            Engine.s_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in Engine.s_Coroutines)
                if (c.m_Owner == (object)owner && !c.m_Done && match(c)) c.m_Done = true;
        }

        // Resumes the coroutines waiting for the given phase of the frame.
        internal static void Resume(Wait phase)
        {
            foreach (var c in Engine.s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_Wait == Wait.None) continue;
                bool go = phase switch
                {
                    Wait.Frame => (c.m_Wait == Wait.Frame && Time.frameCount > c.m_Mark)
                                  || (c.m_Wait == Wait.Seconds && Time.frameCount > c.m_Mark && Time.time >= c.m_Until),
                    Wait.FixedUpdate => c.m_Wait == Wait.FixedUpdate && Engine.s_FixedSteps > c.m_Mark,
                    Wait.EndOfFrame => c.m_Wait == Wait.EndOfFrame,
                    _ => false
                };
                if (go) { c.m_Wait = Wait.None; c.Advance(); }
            }
        }

        void Advance()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, m_Owner); Finish(); return; }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Finish(); return; }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: m_Wait = Wait.Seconds; m_Until = Time.time + w.m_Seconds; m_Mark = Time.frameCount; return;
                    case WaitForFixedUpdate _: m_Wait = Wait.FixedUpdate; m_Mark = Engine.s_FixedSteps; return;
                    case WaitForEndOfFrame _: m_Wait = Wait.EndOfFrame; return;
                    case Coroutine c:
                        if (c.m_Done) continue;
                        m_Wait = Wait.Routine; m_WaitOn = c;
                        (c.m_Waiters ??= new List<Coroutine>()).Add(this);
                        return;
                    case IEnumerator e: m_Stack.Push(e); continue;
                    default: m_Wait = Wait.Frame; m_Mark = Time.frameCount; return;
                }
            }
        }

        void Finish()
        {
            m_Done = true;
            if (m_Waiters == null) return;
            foreach (var w in m_Waiters)
                if (!w.m_Done && w.m_Wait == Wait.Routine && w.m_WaitOn == this) { w.m_Wait = Wait.None; w.Advance(); }
        }
    }
}
