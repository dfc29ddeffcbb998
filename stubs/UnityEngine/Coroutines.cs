// Stand-in for the Unity engine (UnityEngine): coroutines, yield instructions, AsyncOperation, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class YieldInstruction { }
public sealed class WaitForEndOfFrame : YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
// Checked once a frame (as a nested routine); the coroutine goes on when the predicate holds.
public sealed class WaitUntil : IEnumerator
{
    readonly Func<bool> m_p;
    public WaitUntil(Func<bool> predicate) { m_p = predicate; }
    public object Current => null;
    public bool MoveNext() => !m_p();
    public void Reset() { }
}

public class AsyncOperation : YieldInstruction
{
    public bool isDone { get; internal set; }
    public float progress { get; internal set; }
    public bool allowSceneActivation { get; set; } = true;
}

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour m_owner;
    internal IEnumerator m_root;
    internal string m_name;
    internal readonly Stack<IEnumerator> m_stack = new();
    internal object m_wait;
    internal int m_frame;
    internal double m_until;
    internal bool m_done;

    // Advances to the next yield; a yielded IEnumerator runs nested.
    internal void Step()
    {
        while (!m_done)
        {
            if (m_stack.Count == 0) { m_done = true; return; }
            var top = m_stack.Peek();
            bool moved;
            try { moved = top.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); m_done = true; return; }
            if (m_done) return;
            if (!moved) { m_stack.Pop(); continue; }
            var y = top.Current;
            if (y is IEnumerator sub) { m_stack.Push(sub); continue; }
            m_wait = y;
            m_frame = Time.frameCount + (Host.s_endPhase && y is WaitForEndOfFrame ? 1 : 0);
            if (y is WaitForSeconds w) m_until = Time.s_time + w.m_Seconds;
            return;
        }
    }

    internal bool Ready(bool endPhase)
    {
        if (m_wait is WaitForEndOfFrame) return endPhase && Time.frameCount >= m_frame;
        if (endPhase) return false;
        if (m_wait is Coroutine c) return c.m_done;
        if (m_wait is AsyncOperation op) return op.isDone;
        return Time.frameCount > m_frame && (m_wait is not WaitForSeconds || Time.s_time + 1e-7 >= m_until);
    }
}

internal sealed class Invocation
{
    public MonoBehaviour owner;
    public string name;
    public double at;
    public float rate;
    public bool repeat;
}
