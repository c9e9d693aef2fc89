// Stand-in for the Unity engine (UnityEngine): the player's frame loop, which the host drives —
// Start/FixedUpdate/Update/LateUpdate/OnGUI of active behaviours, Invoke, coroutines and their
// yield instructions, delayed Destroy, deferred scene loads — and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine {

	public class YieldInstruction { }

	/// <summary>Resumes the coroutine once that many seconds of game time have passed.</summary>
	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Resumes the coroutine at the end of the frame, after OnGUI.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>Resumes the coroutine after the next FixedUpdate.</summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A running coroutine; yielding it waits until it has finished.</summary>
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float resumeAt;
		internal int steppedFrame = -1;
		internal bool done;
	}

	/// <summary>A scene load in progress (Application.LoadLevelAsync).</summary>
	public class AsyncOperation : YieldInstruction {
		internal bool done;
		public bool isDone { get { return done; } }
	}

	/// <summary>Game time, advanced by PlayerLoop.RunFrame.</summary>
	public sealed class Time {
		internal static float _time, _deltaTime, _fixedTime, _timeScale = 1f;
		internal static int _frameCount;

		public static float time { get { return _time; } }
		public static float deltaTime { get { return _deltaTime; } }
		public static float fixedTime { get { return _fixedTime; } }
		public static float timeScale { get { return _timeScale; } set { _timeScale = value; } }
		internal const float fixedDeltaTime = 0.02f;
	}

	/// <summary>
	/// The frame loop, driven by the host: each RunFrame() advances Time and calls the scripts'
	/// Start (once), FixedUpdate (per 0.02 s step of game time), Update, due Invokes and coroutines,
	/// LateUpdate and OnGUI, then resumes WaitForEndOfFrame, carries out Destroy and a pending scene load.
	/// </summary>
	public static class PlayerLoop {
		/// <summary>Seconds each RunFrame advances; 0 (the default) uses the real time since the last frame.</summary>
		public static float frameStep = 0f;
		/// <summary>Exceptions thrown by the game's scripts inside engine calls; each is also logged, as the engine does.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		internal static readonly List<GameObject> world = new List<GameObject>();
		internal static bool buildingScene;
		internal static bool inFrame;
		internal static Action atEndOfFrame;

		private class Invocation { public MonoBehaviour target; public string method; public float due; }
		private static readonly List<Invocation> invokes = new List<Invocation>();
		private static readonly List<Coroutine> routines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static double lastFrameAt;

		/// <summary>Runs one frame.</summary>
		public static void RunFrame() {
			double now = clock.Elapsed.TotalSeconds;
			float dt = frameStep > 0f ? frameStep : (float)Math.Min(now - lastFrameAt, 0.3333);
			lastFrameAt = now;
			inFrame = true;
			try {
				Time._frameCount++;
				Input.NextFrame();
				Time._deltaTime = dt * Time._timeScale;
				Time._time += Time._deltaTime;

				foreach (MonoBehaviour b in Behaviours())
					if (!b.started && Live(b)) {
						b.started = true;
						Messages.Call(b, "Start", null);
					}
				while (Time._fixedTime + Time.fixedDeltaTime <= Time._time && Time._timeScale > 0f) {
					Time._fixedTime += Time.fixedDeltaTime;
					CallAll("FixedUpdate");
					Resume(w => w is WaitForFixedUpdate);
				}
				CallAll("Update");
				foreach (Invocation inv in invokes.ToArray()) {
					if (inv.due > Time._time || !invokes.Remove(inv))
						continue;
					if (inv.target != null)
						Messages.Call(inv.target, inv.method, null);
				}
				Resume(w => w == null || (w is WaitForSeconds) || (w is WWW && ((WWW)w).isDone)
					|| (w is AsyncOperation && ((AsyncOperation)w).isDone) || (w is Coroutine && ((Coroutine)w).done)
					|| !(w is YieldInstruction || w is WWW));
				DoDestroys();
				CallAll("LateUpdate");
				GUI.NextFrame();
				CallAll("OnGUI");
				Resume(w => w is WaitForEndOfFrame);
				DoDestroys();
			} finally {
				inFrame = false;
			}
			Action end = atEndOfFrame;
			atEndOfFrame = null;
			if (end != null)
				end();
		}

		private static bool Live(MonoBehaviour b) {
			return !b.destroyed && b.awoken && b.enabled && b.go.activeInHierarchy;
		}

		private static List<MonoBehaviour> Behaviours() {
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (GameObject g in world.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is MonoBehaviour)
							all.Add((MonoBehaviour)c);
			return all;
		}

		private static void CallAll(string message) {
			foreach (MonoBehaviour b in Behaviours())
				if (b.started && Live(b))
					Messages.Call(b, message, null);
		}

		/// <summary>Sends the message to every script on an active object (OnLevelWasLoaded, OnApplicationQuit).</summary>
		internal static void SendToAll(string message, object arg) {
			foreach (MonoBehaviour b in Behaviours())
				if (!b.destroyed && b.awoken && b.go.activeInHierarchy)
					Messages.Call(b, message, arg);
		}

		internal static List<Object> FindAll(Type type) {
			List<Object> found = new List<Object>();
			foreach (GameObject g in world.ToArray())
				if (g.activeInHierarchy) {
					if (type.IsInstanceOfType(g))
						found.Add(g);
					foreach (Component c in g.components)
						if (type.IsInstanceOfType(c) && !c.destroyed)
							found.Add(c);
				}
			return found;
		}

		public static void Report(Exception e) {
			exceptions.Add(e);
			Debug.LogError(e.ToString());
		}

		// Invoke

		internal static void AddInvoke(MonoBehaviour target, string method, float time) {
			invokes.Add(new Invocation { target = target, method = method, due = Time._time + time });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method) {
			invokes.RemoveAll(i => ReferenceEquals(i.target, target) && (method == null || i.method == method));
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			if (routine == null)
				return null;
			if (!owner.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, methodName = methodName };
			c.stack.Push(routine);
			routines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName) {
			foreach (Coroutine c in routines.ToArray())
				if (ReferenceEquals(c.owner, owner) && (methodName == null || c.methodName == methodName)) {
					c.done = true;
					routines.Remove(c);
				}
		}

		/// <summary>Resumes the waiting coroutines whose wait is over and that did not already run this frame.</summary>
		private static void Resume(Predicate<object> ready) {
			foreach (Coroutine c in routines.ToArray()) {
				if (c.done || c.steppedFrame == Time._frameCount || !ready(c.wait))
					continue;
				if (c.wait is WaitForSeconds && Time._time < c.resumeAt)
					continue;
				Step(c);
			}
		}

		/// <summary>Runs the coroutine to its next yield; a yielded IEnumerator runs nested inside it.</summary>
		private static void Step(Coroutine c) {
			c.steppedFrame = Time._frameCount;
			while (true) {
				if (c.owner.destroyed) {
					Finish(c);
					return;
				}
				IEnumerator top = c.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Report(e);
					Finish(c);
					return;
				}
				if (c.done)
					return;
				if (!more) {
					c.stack.Pop();
					if (c.stack.Count == 0) {
						Finish(c);
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) {
					c.stack.Push((IEnumerator)y);
					continue;
				}
				if (y is Coroutine && ((Coroutine)y).done)
					continue;
				c.wait = y;
				if (y is WaitForSeconds)
					c.resumeAt = Time._time + ((WaitForSeconds)y).seconds;
				return;
			}
		}

		private static void Finish(Coroutine c) {
			c.done = true;
			routines.Remove(c);
		}

		// Destroy

		internal static void ScheduleDestroy(Object obj, float t) {
			destroys.Add(new KeyValuePair<Object, float>(obj, Time._time + t));
		}

		private static void DoDestroys() {
			foreach (KeyValuePair<Object, float> d in destroys.ToArray())
				if (d.Value <= Time._time) {
					destroys.Remove(d);
					DestroyNow(d.Key);
				}
		}

		/// <summary>
		/// Destroys an object now: OnDisable and OnDestroy of its scripts, its children with it, and the
		/// placeholders that stand for its inspector references (in a real prefab, parts of it).
		/// </summary>
		internal static void DestroyNow(Object obj) {
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if ((object)go != null) {
				foreach (Transform child in go.tr.children.ToArray())
					DestroyNow(child.go);
				foreach (GameObject g in world.ToArray())
					if (ReferenceEquals(g.refOwner, go))
						DestroyNow(g);
				bool wasActive = go.activeInHierarchy;
				foreach (Component c in go.components.ToArray())
					DestroyComponent(c, wasActive);
				if (go.tr.parent != null)
					go.tr.parent.children.RemoveAll(t => ReferenceEquals(t, go.tr));
				world.RemoveAll(g => ReferenceEquals(g, go));
				go.destroyed = true;
				return;
			}
			Component comp = obj as Component;
			if ((object)comp != null && !(comp is Transform)) {
				DestroyComponent(comp, comp.go.activeInHierarchy);
				comp.go.components.RemoveAll(c => ReferenceEquals(c, comp));
				return;
			}
			obj.destroyed = true;
		}

		private static void DestroyComponent(Component c, bool active) {
			if (c.destroyed)
				return;
			if (active && c.awoken)
				c.Deactivated();
			if (c.awoken)
				Messages.Call(c, "OnDestroy", null, false);
			c.destroyed = true;
			invokes.RemoveAll(i => ReferenceEquals(i.target, c));
			routines.RemoveAll(r => ReferenceEquals(r.owner, c));
		}
	}
}
