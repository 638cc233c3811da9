// Stand-in for the HOTween tween library (namespace Holoville.HOTween): tweens public fields and
// properties (float, int, Vector2, Vector3, Color) of any object by reflection, with the eases,
// loops (Restart / Yoyo, -1 for ever), delay, speed-based duration, time-scale independent
// update, OnStart / OnComplete callbacks (plain or with parms), From, IsTweening and Sequence that
// the game uses. Tweens advance on UnityEngine.Engine.Tick and are dropped on Engine.Resetting.
// Written from the game's calls only; nothing renders.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville { internal static class NamespaceMarker { } }
namespace Holoville.HOTween.Core { internal static class NamespaceMarker { } }
namespace Holoville.HOTween.Core.Easing { internal static class NamespaceMarker { } }
namespace Holoville.HOTween.Plugins { internal static class NamespaceMarker { } }
namespace Holoville.HOTween.Plugins.Core { internal static class NamespaceMarker { } }

namespace Holoville.HOTween
{
	/// <summary>
	/// The real HOTween EaseType has many more curves, such as quad, cubic, elastic and bounce,
	/// each with in, out and in-out forms. This stub offers only these four, so any other ease the
	/// game names will not compile against it.
	/// </summary>
	public enum EaseType { Linear, EaseOutSine, EaseInOutSine, EaseOutBack }
	/// <summary>
	/// Besides Restart and Yoyo, the real LoopType also has YoyoInverse and Incremental, which this
	/// stub lacks.
	/// </summary>
	public enum LoopType { Restart, Yoyo }
	/// <summary>
	/// Real HOTween can also update on LateUpdate and FixedUpdate. Here only these two values
	/// exist: Update steps with Time.deltaTime, and the other uses Time.unscaledDeltaTime.
	/// </summary>
	public enum UpdateType { Update, TimeScaleIndependentUpdate }

	/// <summary>What a callback taking parms receives: the extra values given with it, in order.</summary>
	public class TweenEvent
	{
		public object[] parms;
		public TweenEvent(object[] parms) { this.parms = parms; }
	}

	public class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent e);
	}

	internal class Callback
	{
		TweenDelegate.TweenCallback plain;
		TweenDelegate.TweenCallbackWParms withParms;
		object[] parms;
		public Callback(TweenDelegate.TweenCallback c) { plain = c; }
		public Callback(TweenDelegate.TweenCallbackWParms c, object[] p) { withParms = c; parms = p ?? new object[0]; }
		public void Invoke()
		{
			if(plain != null) plain();
			if(withParms != null) withParms(new TweenEvent(parms));
		}
	}

	internal interface ITweenItem
	{
		bool Alive { get; set; }
		bool Unscaled { get; }
		bool Drives(object target);
		bool Advance(float dt);   // true when finished (or killed)
	}

	internal static class Eases
	{
		public static float Apply(EaseType e, float t)
		{
			switch(e)
			{
			case EaseType.EaseOutSine: return MathF.Sin(t * MathF.PI / 2f);
			case EaseType.EaseInOutSine: return -0.5f * (MathF.Cos(MathF.PI * t) - 1f);
			case EaseType.EaseOutBack:
				const float s = 1.70158f;
				t -= 1f;
				return t * t * ((s + 1f) * t + s) + 1f;
			default: return t;
			}
		}
	}

	public class TweenParms
	{
		internal class PropSpec { public string name; public object value; public bool relative; }
		internal List<PropSpec> props = new List<PropSpec>();
		internal EaseType ease = EaseType.Linear;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal float delay;
		internal bool speedBased;
		internal UpdateType updateType = Holoville.HOTween.UpdateType.Update;
		internal Callback onStart, onComplete;

		internal TweenParms Copy()
		{
			var c = (TweenParms)MemberwiseClone();
			c.props = new List<PropSpec>(props);
			return c;
		}

		public TweenParms Prop(string name, object endValue, bool isRelative = false)
		{
			props.Add(new PropSpec { name = name, value = endValue, relative = isRelative });
			return this;
		}
		public TweenParms Ease(EaseType e) { ease = e; return this; }
		public TweenParms Loops(int n, LoopType t = LoopType.Restart) { loops = n; loopType = t; return this; }
		public TweenParms Delay(float seconds) { delay = seconds; return this; }
		public TweenParms SpeedBased() { speedBased = true; return this; }
		public TweenParms UpdateType(UpdateType t) { updateType = t; return this; }
		public TweenParms OnStart(TweenDelegate.TweenCallback c) { onStart = new Callback(c); return this; }
		public TweenParms OnStart(TweenDelegate.TweenCallbackWParms c, params object[] parms) { onStart = new Callback(c, parms); return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback c) { onComplete = new Callback(c); return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms c, params object[] parms) { onComplete = new Callback(c, parms); return this; }
	}

	public class SequenceParms
	{
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Callback onStart;

		public SequenceParms Loops(int n, LoopType t = LoopType.Restart) { loops = n; loopType = t; return this; }
		public SequenceParms OnStart(TweenDelegate.TweenCallbackWParms c, params object[] parms) { onStart = new Callback(c, parms); return this; }
	}

	/// <summary>One tweened member: values are handled as float arrays (1 to 4 components).</summary>
	internal class PropTween
	{
		public string name;
		public object value;
		public bool relative;
		FieldInfo field;
		PropertyInfo property;
		public Type type;
		public float[] start, end;

		public static PropTween Find(object target, TweenParms.PropSpec spec)
		{
			var p = new PropTween { name = spec.name, value = spec.value, relative = spec.relative };
			for(Type t = target.GetType(); t != null; t = t.BaseType)
			{
				const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
				var pi = t.GetProperty(spec.name, flags);
				if(pi != null && pi.CanRead && pi.CanWrite) { p.property = pi; p.type = pi.PropertyType; break; }
				var fi = t.GetField(spec.name, flags);
				if(fi != null) { p.field = fi; p.type = fi.FieldType; break; }
			}
			if(p.type == null || !Supported(p.type))
			{
				Debug.Log("HOTween: " + target.GetType().Name + " has no tweenable field or property \"" + spec.name + "\"");
				return null;
			}
			return p;
		}

		static bool Supported(Type t)
		{
			// Real HOTween tweens more types through its plugins, such as Quaternion, Rect and
			// string. This stub accepts only float, int, Vector2, Vector3 and Color. For any other
			// member, Find logs a line and returns null, so that member is skipped while the rest
			// of the tween still runs.
			return t == typeof(float) || t == typeof(int) || t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color);
		}

		public float[] Read(object target) { return ToArr(property != null ? property.GetValue(target) : field.GetValue(target)); }

		public void Write(object target, float[] v)
		{
			object boxed = FromArr(type, v);
			if(property != null) property.SetValue(target, boxed);
			else field.SetValue(target, boxed);
		}

		/// <summary>The given value as an array of the member's size; missing components come from cur.</summary>
		public float[] Given(float[] cur)
		{
			float[] g = ToArr(value);
			var r = new float[cur.Length];
			for(int i = 0; i < r.Length; i++)
			{
				float gi = i < g.Length ? g[i] : (relative ? 0f : cur[i]);
				r[i] = relative ? cur[i] + gi : gi;
			}
			return r;
		}

		public void Lerp(object target, float k)
		{
			var v = new float[start.Length];
			for(int i = 0; i < v.Length; i++)
				v[i] = start[i] + (end[i] - start[i]) * k;
			Write(target, v);
		}

		public float Distance()
		{
			float sum = 0;
			for(int i = 0; i < start.Length; i++)
				sum += (end[i] - start[i]) * (end[i] - start[i]);
			return MathF.Sqrt(sum);
		}

		static float[] ToArr(object v)
		{
			switch(v)
			{
			case float f: return new[] { f };
			case int n: return new float[] { n };
			case double d: return new[] { (float)d };
			case Vector2 a: return new[] { a.x, a.y };
			case Vector3 b: return new[] { b.x, b.y, b.z };
			case Color c: return new[] { c.r, c.g, c.b, c.a };
			}
			throw new ArgumentException("HOTween: cannot tween a value of type " + (v == null ? "null" : v.GetType().Name));
		}

		static object FromArr(Type t, float[] a)
		{
			if(t == typeof(float)) return a[0];
			if(t == typeof(int)) return (int)MathF.Round(a[0], MidpointRounding.AwayFromZero);
			if(t == typeof(Vector2)) return new Vector2(a[0], a[1]);
			if(t == typeof(Vector3)) return new Vector3(a[0], a[1], a[2]);
			return new Color(a[0], a[1], a[2], a[3]);
		}
	}

	public class Tweener : ITweenItem
	{
		const float Epsilon = 1e-4f;
		internal object target;
		internal float durationOrSpeed;
		internal TweenParms p;
		internal List<PropTween> props = new List<PropTween>();
		internal bool captured;
		internal float legDuration;
		internal bool started;
		double elapsed;

		public bool Alive { get; set; }
		bool ITweenItem.Unscaled { get { return p.updateType == UpdateType.TimeScaleIndependentUpdate; } }
		bool ITweenItem.Drives(object t) { return ReferenceEquals(target, t); }

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			durationOrSpeed = duration;
			p = parms == null ? new TweenParms() : parms.Copy();   // the caller may reuse its parms
			foreach(var spec in target == null ? new List<TweenParms.PropSpec>() : p.props)
			{
				var pt = PropTween.Find(target, spec);
				if(pt != null) props.Add(pt);
			}
		}

		internal int LegCount { get { return p.loops < 0 ? -1 : Math.Max(1, p.loops); } }
		internal float Delay { get { return p.delay; } }

		/// <summary>Length of all legs after the delay (infinity for endless loops).</summary>
		internal float Length { get { return LegCount < 0 ? float.PositiveInfinity : legDuration * LegCount; } }

		internal bool TargetGone { get { return target == null || (target is UnityEngine.Object o && o == null); } }

		internal void SetDuration()
		{
			if(!p.speedBased) legDuration = durationOrSpeed;
			else legDuration = props.Count == 0 || durationOrSpeed <= 0 ? 0 : props[0].Distance() / durationOrSpeed;
		}

		/// <summary>Reads the start values now and works out the end values.</summary>
		internal void Capture()
		{
			if(captured) return;
			captured = true;
			foreach(var pt in props)
			{
				pt.start = pt.Read(target);
				pt.end = pt.Given(pt.start);
			}
			SetDuration();
		}

		/// <summary>From: the given values become the start (set at once), the current ones the end.</summary>
		internal void CaptureFrom()
		{
			captured = true;
			foreach(var pt in props)
			{
				pt.end = pt.Read(target);
				pt.start = pt.Given(pt.end);
				pt.Write(target, pt.start);
			}
			SetDuration();
		}

		/// <summary>Puts the target where the tween is t seconds after its start (delay excluded).</summary>
		internal void ApplyAt(double t)
		{
			int legs = LegCount;
			long leg;
			float local;
			if(legs >= 0 && t >= Length - Epsilon) { leg = legs - 1; local = 1f; }
			else if(legDuration <= 0) { leg = 0; local = 1f; }
			else
			{
				leg = (long)Math.Floor(t / legDuration);
				local = (float)((t - leg * (double)legDuration) / legDuration);
				if(local > 1f) local = 1f;
				if(local < 0f) local = 0f;
			}
			bool back = p.loopType == LoopType.Yoyo && (leg % 2) == 1;
			float k = Eases.Apply(p.ease, back ? 1f - local : local);
			foreach(var pt in props)
				pt.Lerp(target, k);
		}

		internal bool Finished(double t) { return LegCount >= 0 && t >= Length - Epsilon; }

		bool ITweenItem.Advance(float dt)
		{
			if(TargetGone) { HOTween.Remove(this); return true; }
			elapsed += dt;
			if(elapsed < p.delay - Epsilon) return false;
			if(!started)
			{
				started = true;
				if(p.onStart != null) p.onStart.Invoke();
				if(!Alive) return true;
				if(TargetGone) { HOTween.Remove(this); return true; }
				Capture();
			}
			double t = Math.Max(0, elapsed - p.delay);
			ApplyAt(t);
			if(Finished(t))
			{
				HOTween.Remove(this);
				if(p.onComplete != null) p.onComplete.Invoke();
				return true;
			}
			return false;
		}
	}

	/// <summary>Appended tweens play one after another, driven by the sequence.</summary>
	public class Sequence : ITweenItem
	{
		const float Epsilon = 1e-4f;
		SequenceParms p;
		List<Tweener> steps = new List<Tweener>();
		List<int> state = new List<int>();   // per step in this pass: 0 waiting, 1 running, 2 done
		bool started;
		int pass;
		double passTime;

		public bool Alive { get; set; }
		bool ITweenItem.Unscaled { get { return false; } }
		bool ITweenItem.Drives(object t)
		{
			foreach(var s in steps)
				if(ReferenceEquals(s.target, t)) return true;
			return false;
		}

		public Sequence(SequenceParms parms) { p = parms ?? new SequenceParms(); }

		public void Append(Tweener t)
		{
			if(t == null) return;
			HOTween.Remove(t);   // from now on the sequence drives it
			steps.Add(t);
			state.Add(0);
		}

		public void Play()
		{
			if(!Alive) HOTween.Add(this);
		}

		bool ITweenItem.Advance(float dt)
		{
			foreach(var s in steps)
				if(s.TargetGone) { HOTween.Remove(this); return true; }
			if(!started)
			{
				started = true;
				if(p.onStart != null) p.onStart.Invoke();
				if(!Alive) return true;
			}
			passTime += dt;
			int legs = p.loops < 0 ? -1 : Math.Max(1, p.loops);
			for(int guard = 0; guard < 1000; guard++)
			{
				double passLength = RunPass();
				if(!Alive) return true;
				if(state.Contains(0) || state.Contains(1)) return false;
				pass++;
				if(legs >= 0 && pass >= legs)
				{
					HOTween.Remove(this);
					return true;
				}
				// Restart: every step goes back to its start values (last first, so the earliest wins).
				for(int i = steps.Count - 1; i >= 0; i--)
				{
					if(steps[i].captured) steps[i].ApplyAt(0);
					state[i] = 0;
				}
				passTime = Math.Max(0, passTime - passLength);
				if(passLength <= 0) return false;
			}
			return false;
		}

		/// <summary>Applies every step that has begun at passTime; returns the pass length so far.</summary>
		double RunPass()
		{
			double offset = 0;
			for(int i = 0; i < steps.Count; i++)
			{
				var s = steps[i];
				double begin = offset + s.Delay;
				if(passTime < begin - Epsilon) return double.PositiveInfinity;
				if(state[i] == 0)
				{
					state[i] = 1;
					if(s.p.onStart != null) s.p.onStart.Invoke();
					if(!Alive) return 0;
				}
				s.Capture();
				double t = Math.Max(0, passTime - begin);
				s.ApplyAt(t);
				if(!s.Finished(t)) return double.PositiveInfinity;
				if(state[i] == 1)
				{
					state[i] = 2;
					if(s.p.onComplete != null) s.p.onComplete.Invoke();
					if(!Alive) return 0;
				}
				offset = begin + s.Length;
			}
			return offset;
		}
	}

	public static class HOTween
	{
		static readonly List<ITweenItem> running = new List<ITweenItem>();

		static HOTween()
		{
			Engine.Tick += Update;
			Engine.Resetting += Clear;
		}

		/// <summary>Starts tweening target's members to the values in p over duration seconds (or at that speed).</summary>
		public static Tweener To(object target, float duration, TweenParms p)
		{
			var t = new Tweener(target, duration, p);
			Add(t);
			return t;
		}

		/// <summary>Sets target's members to the values in p at once and tweens them back to where they were.</summary>
		public static Tweener From(object target, float duration, TweenParms p)
		{
			var t = new Tweener(target, duration, p);
			t.CaptureFrom();
			Add(t);
			return t;
		}

		/// <summary>True while an unfinished tween (or a playing sequence's step) drives target.</summary>
		public static bool IsTweening(object target)
		{
			foreach(var item in running)
				if(item.Alive && item.Drives(target)) return true;
			return false;
		}

		internal static void Add(ITweenItem item)
		{
			item.Alive = true;
			running.Add(item);
		}

		internal static void Remove(ITweenItem item)
		{
			item.Alive = false;
			running.Remove(item);
		}

		static void Update()
		{
			foreach(var item in running.ToArray())
			{
				if(!item.Alive) continue;
				item.Advance(item.Unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
			}
		}

		static void Clear()
		{
			foreach(var item in running) item.Alive = false;
			running.Clear();
		}
	}
}
