/*
 * Every public tween call goes through StartTween, which records a TweenJob in _jobs and starts
 * RunTween. RunTween waits out any delay, reads or applies the start value, then each frame feeds
 * the elapsed rate through Ease (or Slerp for rotation) and writes the result with Apply. The Stop
 * methods mark matching jobs and drop them from _jobs; RunTween checks that mark after each yield.
 * Nothing stops an earlier tween of the same kind on an object, so two can run at once, and the
 * later one to write in a frame wins.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// The game's tween engine. Each tween is a coroutine on the manager's own persistent object:
/// it moves, scales or turns one GameObject over frames (Time.deltaTime), sets the exact target
/// at the end and then calls the callback with param. A destroyed target or a Stop call ends
/// the tween without its callback.
/// </summary>
public class TweenManager : MonoBehaviour
{
	/// <summary>
	/// Clerp treats values as angles in degrees; the Back curves go outside 0..1 on the way.
	/// </summary>
	public enum EaseType
	{
		Linear,
		Clerp,
		EaseInQuad,
		EaseOutQuad,
		EaseInOutQuad,
		EaseInCubic,
		EaseOutCubic,
		EaseInExpo,
		EaseOutExpo,
		EaseOutSine,
		EaseInOutSine,
		EaseOutCirc,
		EaseInBack,
		EaseOutBack,
		EaseInOutBack,
		EaseOutBounce,
		EaseOutBounce2,
		EaseInOutBounce
	}

	private enum TweenKind { Position, Scale, Rotation }

	/// <summary>
	/// Shared by StopTweens, which sets stopped, and RunTween, which reads it after each yield and
	/// removes the job when it ends.
	/// </summary>
	private class TweenJob
	{
		public GameObject target;
		public TweenKind kind;
		public bool stopped;
	}

	/// <summary>
	/// Searched by StopTweens; a job leaves this list when it is stopped, its target is destroyed
	/// or it finishes.
	/// </summary>
	private List<TweenJob> _jobs = new List<TweenJob>();


	#region singleton
	private static TweenManager _instance;

	/// <summary>
	/// DontDestroyOnLoad keeps the manager, and its coroutines, across scene loads.
	/// </summary>
	public static TweenManager GetSharedInstance()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject();
			go.name = "TweenManager";
			_instance = go.AddComponent<TweenManager>();
			DontDestroyOnLoad(go);
		}
		return _instance;
	}
	#endregion


	#region position
	public void PositionEase(GameObject o, EaseType e, Vector3 target, float duration, bool isLocal = true, EventHandler cb = null, object param = null)
	{
		// hasFrom false: RunTween reads the start from the object once any delay is over, not at
		// this call.
		StartTween(o, TweenKind.Position, e, false, Vector3.zero, target, Quaternion.identity, duration, 0f, isLocal, cb, param);
	}

	public void PositionEase(GameObject o, EaseType e, Vector3 target, float duration, EventHandler cb, object param = null)
	{
		// This overload always tweens the local position.
		StartTween(o, TweenKind.Position, e, false, Vector3.zero, target, Quaternion.identity, duration, 0f, true, cb, param);
	}

	public void PositionEase(GameObject o, EaseType e, Vector3 from, Vector3 to, float duration, bool isLocal = true, EventHandler cb = null, object param = null)
	{
		// The object jumps to from when the movement begins.
		StartTween(o, TweenKind.Position, e, true, from, to, Quaternion.identity, duration, 0f, isLocal, cb, param);
	}

	public void PositionEaseDelay(GameObject o, EaseType e, Vector3 target, float duration, float delay, bool isLocal = true, EventHandler cb = null, object param = null)
	{
		StartTween(o, TweenKind.Position, e, false, Vector3.zero, target, Quaternion.identity, duration, delay, isLocal, cb, param);
	}

	public void PositionEaseStop(GameObject o)
	{
		// Stops local and world position tweens of o alike, and none of their callbacks run.
		StopTweens(o, TweenKind.Position);
	}
	#endregion


	#region scale
	public void ScaleEase(GameObject o, EaseType e, Vector3 target, float duration, EventHandler cb = null, object param = null)
	{
		// Scale always uses localScale; Apply ignores the isLocal flag for it.
		StartTween(o, TweenKind.Scale, e, false, Vector3.zero, target, Quaternion.identity, duration, 0f, true, cb, param);
	}

	public void ScaleEase(GameObject o, EaseType e, Vector3 from, Vector3 to, float duration, EventHandler cb = null, object param = null)
	{
		StartTween(o, TweenKind.Scale, e, true, from, to, Quaternion.identity, duration, 0f, true, cb, param);
	}

	public void ScaleEaseDelay(GameObject o, EaseType e, Vector3 target, float duration, float delay, EventHandler cb = null, object param = null)
	{
		StartTween(o, TweenKind.Scale, e, false, Vector3.zero, target, Quaternion.identity, duration, delay, true, cb, param);
	}

	public void ScaleEaseStop(GameObject o)
	{
		StopTweens(o, TweenKind.Scale);
	}
	#endregion


	#region rotation
	public void RotationEase(GameObject o, EaseType e, Quaternion target, float duration, bool isLocal = true, EventHandler cb = null, object param = null)
	{
		StartTween(o, TweenKind.Rotation, e, false, Vector3.zero, Vector3.zero, target, duration, 0f, isLocal, cb, param);
	}
	#endregion


	#region tween coroutine
	private void StartTween(GameObject o, TweenKind kind, EaseType e, bool hasFrom, Vector3 from, Vector3 to, Quaternion toRotation,
	                        float duration, float delay, bool isLocal, EventHandler cb, object param)
	{
		// With a null object nothing starts and the callback never runs.
		if (o == null)
			return;

		TweenJob job = new TweenJob();
		job.target = o;
		job.kind = kind;
		_jobs.Add(job);

		StartCoroutine(RunTween(job, e, hasFrom, from, to, toRotation, duration, delay, isLocal, cb, param));
	}

	private void StopTweens(GameObject o, TweenKind kind)
	{
		// The loop runs backwards so RemoveAt does not skip the entry after one it removes.
		for (int i = _jobs.Count - 1; i >= 0; i--)
		{
			if (ReferenceEquals(_jobs[i].target, o) && _jobs[i].kind == kind)
			{
				_jobs[i].stopped = true;
				_jobs.RemoveAt(i);
			}
		}
	}

	private IEnumerator RunTween(TweenJob job, EaseType e, bool hasFrom, Vector3 from, Vector3 to, Quaternion toRotation,
	                             float duration, float delay, bool isLocal, EventHandler cb, object param)
	{
		Transform t = job.target.transform;

		// The delay counts game time, like the tween itself.
		float waited = 0f;
		while (waited < delay)
		{
			yield return null;
			// Unity's == reports a destroyed object as null, so this also ends the tween when the
			// target is destroyed.
			if (job.stopped || job.target == null)
			{
				_jobs.Remove(job);
				yield break;
			}
			waited += Time.deltaTime;
		}

		// Without a start value the tween starts where the object is when it begins to move.
		if (!hasFrom)
			from = GetVector(t, job.kind, isLocal);
		// The start rotation is read at the same moment as the start vector, after the delay.
		Quaternion fromRotation = job.kind == TweenKind.Rotation ? (isLocal ? t.localRotation : t.rotation) : Quaternion.identity;

		if (hasFrom)
			Apply(t, job.kind, isLocal, from, fromRotation);

		float elapsed = 0f;
		while (true)
		{
			yield return null;
			if (job.stopped || job.target == null)
			{
				_jobs.Remove(job);
				yield break;
			}

			elapsed += Time.deltaTime;
			// A zero or negative duration gives rate 1 on the first frame, so the object snaps to
			// the target one frame in. Duration 0.5 with 0.25 s elapsed gives rate 0.5.
			float rate = duration > 0f ? elapsed / duration : 1f;
			// Breaking here lets the exact target be set below instead of the last eased value.
			if (rate >= 1f)
				break;

			// Rotation eases a 0..1 weight and slerps with it; the other kinds ease each axis on
			// its own.
			if (job.kind == TweenKind.Rotation)
				Apply(t, job.kind, isLocal, Vector3.zero, Slerp(fromRotation, toRotation, Ease(e, 0f, 1f, rate)));
			else
				Apply(t, job.kind, isLocal, new Vector3(Ease(e, from.x, to.x, rate), Ease(e, from.y, to.y, rate), Ease(e, from.z, to.z, rate)), Quaternion.identity);
		}

		Apply(t, job.kind, isLocal, to, toRotation);
		// The job is removed before the callback, so a callback that starts or stops tweens on the
		// same object does not find this finished job.
		_jobs.Remove(job);

		if (cb != null)
			cb(param);
	}

	private static Vector3 GetVector(Transform t, TweenKind kind, bool isLocal)
	{
		// Scale ignores isLocal and always reads localScale.
		if (kind == TweenKind.Scale)
			return t.localScale;
		return isLocal ? t.localPosition : t.position;
	}

	private static void Apply(Transform t, TweenKind kind, bool isLocal, Vector3 v, Quaternion q)
	{
		switch (kind)
		{
		case TweenKind.Position:
			if (isLocal)
				t.localPosition = v;
			else
				t.position = v;
			break;
		case TweenKind.Scale:
			t.localScale = v;
			break;
		case TweenKind.Rotation:
			if (isLocal)
				t.localRotation = q;
			else
				t.rotation = q;
			break;
		}
	}

	/// <summary>
	/// Spherical interpolation along the shorter arc; a rate above 1 (back and bounce curves)
	/// turns on past the target.
	/// </summary>
	private static Quaternion Slerp(Quaternion a, Quaternion b, float rate)
	{
		// q and -q are the same rotation; a negative dot means the other sign is closer, so b's
		// weight is negated to take the shorter arc.
		float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		float sign = 1f;
		if (dot < 0f)
		{
			dot = -dot;
			sign = -1f;
		}

		float wa, wb;
		// When the rotations are nearly equal, sin(angle) is close to zero and would blow up the
		// division, so plain linear weights are used and the length fix below rescales the result.
		if (dot > 0.9995f)
		{
			wa = 1f - rate;
			wb = rate;
		}
		else
		{
			float angle = (float)Math.Acos(dot);
			float sin = (float)Math.Sin(angle);
			// At rate 0.5 both weights are sin(angle/2)/sin(angle), the midpoint of the arc.
			wa = (float)Math.Sin((1f - rate) * angle) / sin;
			wb = (float)Math.Sin(rate * angle) / sin;
		}
		wb *= sign;

		float x = a.x * wa + b.x * wb;
		float y = a.y * wa + b.y * wb;
		float z = a.z * wa + b.z * wb;
		float w = a.w * wa + b.w * wb;
		// Normalising keeps the result a unit quaternion after the linear fallback.
		float len = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
		if (len > 0f)
		{
			x /= len; y /= len; z /= len; w /= len;
		}
		return new Quaternion(x, y, z, w);
	}
	#endregion


	#region easing
	/// <summary>
	/// The usual back-easing constant, giving an overshoot of about 10 percent.
	/// </summary>
	private const float BackOvershoot = 1.70158f;

	/// <summary>
	/// Circular lerp of an angle in degrees: goes the shorter way round the 360 circle.
	/// </summary>
	public static float clerp(float start, float end, float value)
	{
		// C# % keeps the dividend's sign. Start 350, end 10: diff is -340, becomes +20, so value 1
		// gives 370, not 10.
		float diff = (end - start) % 360f;
		if (diff > 180f)
			diff -= 360f;
		else if (diff < -180f)
			diff += 360f;
		return start + diff * value;
	}

	/// <summary>
	/// The value between start and end at rate t (0 at the start, 1 at the end) for the curve e.
	/// </summary>
	private static float Ease(EaseType e, float start, float end, float t)
	{
		float c = end - start;

		switch (e)
		{
		case EaseType.Clerp:
			return clerp(start, end, t);
		case EaseType.EaseInQuad:
			return start + c * t * t;
		case EaseType.EaseOutQuad:
			return start + c * t * (2f - t);
		case EaseType.EaseInOutQuad:
			if (t < 0.5f)
				return start + c * 2f * t * t;
			// Both halves give 0.5 at t = 0.5; t = 0.25 gives 2 × 0.0625 = 0.125.
			return start + c * (1f - 2f * (1f - t) * (1f - t));
		case EaseType.EaseInCubic:
			return start + c * t * t * t;
		case EaseType.EaseOutCubic:
			{
				float u = 1f - t;
				return start + c * (1f - u * u * u);
			}
		case EaseType.EaseInExpo:
			// 2^(10(t-1)) is about 0.001 at t = 0, not 0, so the ends are pinned to exact values
			// here and in EaseOutExpo.
			return start + c * (t <= 0f ? 0f : (float)Math.Pow(2, 10f * (t - 1f)));
		case EaseType.EaseOutExpo:
			return start + c * (t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10f * t));
		case EaseType.EaseOutSine:
			return start + c * (float)Math.Sin(t * Math.PI / 2);
		case EaseType.EaseInOutSine:
			return start + c * 0.5f * (1f - (float)Math.Cos(t * Math.PI));
		case EaseType.EaseOutCirc:
			{
				float u = t - 1f;
				// Math.Max guards against a slightly negative value from rounding.
				return start + c * (float)Math.Sqrt(Math.Max(0f, 1f - u * u));
			}
		case EaseType.EaseInBack:
			// It first dips below start: at t = 0.5 the factor is 0.25 × (1.35 − 1.70) ≈ −0.088 of
			// c.
			return start + c * t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
		case EaseType.EaseOutBack:
			{
				float u = t - 1f;
				return start + c * (u * u * ((BackOvershoot + 1f) * u + BackOvershoot) + 1f);
			}
		case EaseType.EaseInOutBack:
			{
				// 1.525 scales the overshoot for each half, which covers only half the time.
				float s = BackOvershoot * 1.525f;
				float u = 2f * t;
				if (u < 1f)
					return start + c * 0.5f * (u * u * ((s + 1f) * u - s));
				u -= 2f;
				return start + c * 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
			}
		case EaseType.EaseOutBounce:
			return start + c * Bounce(t);
		case EaseType.EaseOutBounce2:
			{
				// The same fall, with rebounds half as high.
				float b = Bounce(t);
				// At t = 0.6 Bounce gives about 0.7725, so this gives 1 − 0.2275 × 0.5 ≈ 0.886.
				return start + c * (t < 1f / 2.75f ? b : 1f - (1f - b) * 0.5f);
			}
		case EaseType.EaseInOutBounce:
			// The first half is the bounce run backwards and mirrored; each half covers half of c.
			if (t < 0.5f)
				return start + c * 0.5f * (1f - Bounce(1f - 2f * t));
			return start + c * 0.5f * (1f + Bounce(2f * t - 1f));
		case EaseType.Linear:
		default:
			return start + c * t;
		}
	}

	/// <summary>
	/// A fall to 1 at t = 1/2.75 followed by three shrinking rebounds (parabolas) ending at 1.
	/// </summary>
	private static float Bounce(float t)
	{
		// k = 2.75², so k·t² reaches exactly 1 at t = 1/2.75. Each later parabola is 1 at both
		// ends of its span and dips to 0.75, 0.9375, then 0.984375 at its middle. At t = 1 the
		// last one gives 0.015625 + 0.984375 = 1.
		const float k = 7.5625f;
		if (t < 1f / 2.75f)
			return k * t * t;
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return k * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return k * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return k * t * t + 0.984375f;
	}
	#endregion
}
