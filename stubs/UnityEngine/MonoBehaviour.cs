// Stand-in for UnityEngine.MonoBehaviour, coroutines (Coroutine, YieldInstruction, WaitFor…) and Invoke; EngineHost runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = EngineHost.FindMethod(GetType(), methodName, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
		}
		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); return null; }
			var c = new Coroutine { owner = this, routine = routine, methodName = methodName };
			c.stack.Push(routine);
			EngineHost.coroutines.Add(c);
			c.Step();
			return c;
		}
		public void StopCoroutine(string methodName) { Stop(c => c.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Stop(c => c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { Stop(c => c == routine); }
		public void StopAllCoroutines() { Stop(c => true); }
		void Stop(Func<Coroutine, bool> which) { foreach (Coroutine c in EngineHost.coroutines.Where(c => c.owner == this && which(c)).ToArray()) c.Finish(); }

		public void Invoke(string methodName, float time) { EngineHost.AddTimer(this, methodName, time, -1f, null); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddTimer(this, methodName, time, repeatRate, null); }
		public void CancelInvoke() { EngineHost.timers.RemoveAll(t => t.owner == this); }
		public void CancelInvoke(string methodName) { EngineHost.timers.RemoveAll(t => t.owner == this && t.method == methodName); }
		public bool IsInvoking() { return EngineHost.timers.Any(t => t.owner == this); }
		public bool IsInvoking(string methodName) { return EngineHost.timers.Any(t => t.owner == this && t.method == methodName); }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object waitFor;
		internal int yieldFrame;
		internal float resumeAt;

		internal void Finish() { done = true; stack.Clear(); EngineHost.coroutines.Remove(this); }

		// True when what it waits for has come; endOfFrame tells in which phase the host asks.
		internal bool Ready(bool endOfFrame)
		{
			if (waitFor is WaitForEndOfFrame) return endOfFrame;
			// Every other yield (null, a Coroutine, or WaitForFixedUpdate) can resume only in a
			// later frame and outside the end-of-frame phase, where Unity resumes a coroutine
			// waiting on WaitForFixedUpdate right after the physics step.
			if (endOfFrame || Time.frameCount <= yieldFrame) return false;
			if (waitFor is WaitForSeconds) return Time.time >= resumeAt;
			if (waitFor is Coroutine c) return c.done;
			return true;
		}

		// Runs the routine up to its next yield (nested IEnumerators run inline).
		internal void Step()
		{
			while (!done)
			{
				if (owner == null || owner.gameObject == null) { Finish(); return; }
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { EngineHost.Report(e); Finish(); return; }
				if (!more)
				{
					stack.Pop();
					if (stack.Count > 0) continue;
					Finish();
					foreach (Coroutine p in EngineHost.coroutines.Where(x => x.waitFor == this).ToArray()) p.Step();
					return;
				}
				object y = top.Current;
				if (y is IEnumerator inner) { stack.Push(inner); continue; }
				waitFor = y;
				yieldFrame = Time.frameCount;
				if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				return;
			}
		}
	}
}
