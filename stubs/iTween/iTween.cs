// Stand-in for iTween, the tweening library: each call adds an iTween component to its target that
// the Unity stand-in's frames advance over the tween's time (after its delay); it ends on the end
// value and sends the onupdate and oncomplete messages by name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One running tween, and the static calls that start and stop them.
/// </summary>
public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeOutQuad, easeOutQuart, easeOutSine, easeOutExpo }
	public enum LoopType { none, loop }

	private enum Kind { MoveTo, MoveBy, ScaleTo, RotateBy, ShakePosition, PunchPosition, ValueTo, AudioTo }

	private static readonly List<iTween> running = new List<iTween>();
	private static readonly System.Random random = new System.Random();

	private Kind kind;
	private Hashtable args;
	private float time;
	private float startTime;
	private EaseType easeType;
	private LoopType loopType;
	private bool begun;
	private bool stopped;
	/// <summary>The eased share of a By tween already applied.</summary>
	private float applied;
	private Vector3 fromVector;
	private AudioSource audioSource;
	private float fromVolume;

	/// <summary>A Hashtable of the argument pairs: name, value, name, value...</summary>
	public static Hashtable Hash(params object[] args) {
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.MoveTo, args); }
	public static void MoveBy(GameObject target, Vector3 amount, float time) { MoveBy(target, Hash("amount", amount, "time", time)); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, Kind.MoveBy, args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.ScaleTo, args); }
	/// <summary>Rotates by "amount" in full turns about each axis.</summary>
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, Kind.RotateBy, args); }
	public static void ShakePosition(GameObject target, Vector3 amount, float time) { ShakePosition(target, Hash("amount", amount, "time", time)); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, Kind.ShakePosition, args); }
	public static void PunchPosition(GameObject target, Vector3 amount, float time) { Launch(target, Kind.PunchPosition, Hash("amount", amount, "time", time)); }
	/// <summary>Sends onupdate the values from "from" to "to" (an int, a float or a Color); moves nothing.</summary>
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.ValueTo, args); }
	/// <summary>Fades the target's AudioSource to "volume".</summary>
	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, Kind.AudioTo, args); }

	/// <summary>Ends every tween of the target where it stands, without oncomplete.</summary>
	public static void Stop(GameObject target) {
		foreach (iTween tween in running.ToArray()) {
			if ((object)tween.gameObject == (object)target) {
				tween.stopped = true;
				running.Remove(tween);
				Destroy(tween);
			}
		}
	}

	/// <summary>Starts a tween; it first moves in a later frame, so it never ends inside this call.</summary>
	private static void Launch(GameObject target, Kind kind, Hashtable args) {
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		// iTween's defaults: one second, no delay, easeOutExpo, no loop.
		tween.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.startTime = Time.time + (args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f);
		tween.easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		tween.loopType = args.Contains("looptype") ? (LoopType)args["looptype"] : LoopType.none;
		running.Add(tween);
	}

	private void Update() {
		if (stopped || Time.time < startTime)
			return;
		if (!begun) {
			Begin();
			begun = true;
		}
		float t = time > 0f ? Math.Min(1f, (Time.time - startTime) / time) : 1f;
		Apply(t, Ease(t));
		if (t < 1f)
			return;
		if (loopType == LoopType.loop) {
			startTime = Time.time;
			applied = 0f;
			return;
		}
		stopped = true;
		running.Remove(this);
		Destroy(this);
		if (args.Contains("oncomplete")) {
			GameObject receiver = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
			receiver.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnDestroy() {
		running.Remove(this);
	}

	/// <summary>Takes the start values when the tween starts to move (after its delay).</summary>
	private void Begin() {
		bool local = args.Contains("islocal") && (bool)args["islocal"];
		switch (kind) {
			case Kind.MoveTo:
				fromVector = local ? transform.localPosition : transform.position;
				break;
			case Kind.ScaleTo:
				fromVector = transform.localScale;
				break;
			case Kind.ShakePosition:
			case Kind.PunchPosition:
				fromVector = transform.position;
				break;
			case Kind.AudioTo:
				audioSource = GetComponent<AudioSource>();
				fromVolume = audioSource.volume;
				break;
		}
	}

	/// <summary>Sets the values for time share t (0 to 1), e being t eased.</summary>
	private void Apply(float t, float e) {
		Vector3 amount = args.Contains("amount") ? (Vector3)args["amount"] : Vector3.zero;
		switch (kind) {
			case Kind.MoveTo:
				Vector3 position = fromVector + ((Vector3)args["position"] - fromVector) * e;
				if (args.Contains("islocal") && (bool)args["islocal"])
					transform.localPosition = position;
				else
					transform.position = position;
				break;
			case Kind.MoveBy:
				transform.Translate(amount * (e - applied));
				applied = e;
				break;
			case Kind.RotateBy:
				transform.Rotate(amount * (360f * (e - applied)));
				applied = e;
				break;
			case Kind.ScaleTo:
				transform.localScale = fromVector + ((Vector3)args["scale"] - fromVector) * e;
				break;
			case Kind.ShakePosition:
				// A random offset within amount that dies away, back at the start at the end.
				Vector3 shake = new Vector3(amount.x * Spread(), amount.y * Spread(), amount.z * Spread());
				transform.position = fromVector + shake * (1f - t);
				break;
			case Kind.PunchPosition:
				// Out towards amount and back, swinging less and less.
				transform.position = fromVector + amount * ((float)Math.Sin(t * Math.PI * 2) * (1f - t));
				break;
			case Kind.ValueTo:
				if (args.Contains("onupdate"))
					SendMessage((string)args["onupdate"], Value(args["from"], args["to"], e), SendMessageOptions.DontRequireReceiver);
				break;
			case Kind.AudioTo:
				audioSource.volume = fromVolume + (Convert.ToSingle(args["volume"]) - fromVolume) * e;
				break;
		}
	}

	private static object Value(object from, object to, float e) {
		if (from is Color) {
			Color a = (Color)from, b = (Color)to;
			return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
		}
		float f = Convert.ToSingle(from);
		float value = f + (Convert.ToSingle(to) - f) * e;
		if (from is int)
			return (int)Math.Round(value);
		return value;
	}

	private float Ease(float t) {
		switch (easeType) {
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.easeOutQuart: return 1f - (float)Math.Pow(1f - t, 4);
			case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			default: return t;
		}
	}

	private static float Spread() {
		return (float)(random.NextDouble() * 2 - 1);
	}
}
