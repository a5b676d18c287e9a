// Stands in for the Unity engine (part 3: MonoBehaviour, coroutines, Invoke and the yield instructions).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            UnityPlayer.coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines()
        {
            foreach (var c in UnityPlayer.coroutines.Where(c => c.owner == (object)this)) c.done = true;
        }

        public void Invoke(string methodName, float time) => UnityPlayer.invokes.Add(new UnityPlayer.Invocation { owner = this, method = methodName, at = UnityPlayer.time + UnityPlayer.D(time) });
        public void CancelInvoke() => UnityPlayer.invokes.RemoveAll(i => i.owner == (object)this);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double waitStart;
        internal int yieldFrame;
        internal bool done;

        // Runs the routine up to its next yield.
        internal void Step()
        {
            while (!done)
            {
                bool moved;
                try { moved = stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                var y = stack.Peek().Current;
                if (y is IEnumerator inner) { stack.Push(inner); continue; }
                wait = y;
                yieldFrame = UnityPlayer.frameCount;
                waitStart = UnityPlayer.time;
                return;
            }
        }

        internal bool Ready()
        {
            switch (wait)
            {
                case WaitForSeconds w: return UnityPlayer.time >= waitStart + UnityPlayer.D(w.seconds) - 1e-9;
                case Coroutine c: return c.done;
                default: return UnityPlayer.frameCount > yieldFrame;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until = -1;
        readonly float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = UnityPlayer.unscaledTime + UnityPlayer.D(waitTime);
                if (UnityPlayer.unscaledTime < until - 1e-9) return true;
                until = -1;
                return false;
            }
        }
    }
}
