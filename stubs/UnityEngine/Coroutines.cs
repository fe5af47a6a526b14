// Stand-in for UnityEngine's coroutines (Unity engine not rebuilt): Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, resumed by Host.Frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        // Started and not finished, in start order
        internal static List<Coroutine> running = new List<Coroutine>();

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName; // when started by name
        internal bool done;
        object waitFor;   // what the routine yielded last
        int readyFrame;   // not resumed before that frame
        float readyTime;  // WaitForSeconds

        Coroutine()
        {
        }

        // Runs the routine to its first yield at once
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine();
            co.owner = owner;
            co.routine = routine;
            co.methodName = methodName;
            running.Add(co);
            co.Step();
            return co;
        }

        void Step()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (System.Exception e)
            {
                done = true; // as in Unity: the error is logged and the coroutine ends
                Debug.LogError(e.ToString());
                return;
            }
            if (!more)
            {
                done = true;
                return;
            }
            waitFor = routine.Current;
            readyFrame = Time.frameCount + 1;
            var w = waitFor as WaitForSeconds;
            if (w != null)
                readyTime = Time.time + w.seconds;
        }

        // null, a number or anything else: one frame; WaitForSeconds: Time.time
        bool Ready()
        {
            if (waitFor is WaitForEndOfFrame)
                return false;
            if (Time.frameCount < readyFrame)
                return false;
            return !(waitFor is WaitForSeconds) || Time.time >= readyTime - 1e-4f;
        }

        // After the Updates (endOfFrame false) or at the frame's end (WaitForEndOfFrame)
        internal static void ResumeAll(bool endOfFrame)
        {
            foreach (Coroutine co in running.ToArray())
                if (!co.done && (endOfFrame ? co.waitFor is WaitForEndOfFrame : co.Ready()))
                    co.Step();
            running.RemoveAll(co => co.done);
        }
    }
}
