// Stand-in for the Unity engine (UnityEngine), parts that only hold values: AudioSource, AudioClip,
// Texture, Texture2D, Sprite, SpriteRenderer, Animator (parameters remembered and readable),
// ParticleSystem (playing for ParticleSystem.PlayTime seconds of game time after it is created or
// played) and CanvasGroup. Nothing renders and no sound plays. See UnityEngine.cs for the host hooks.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object { }
	public class Texture : Object { }
	public class Texture2D : Texture
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class Sprite : Object { }

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public AudioClip clip;
		public bool loop, mute;
		public bool isPlaying;
		/// <summary>The clip of the last PlayOneShot, and how many there were.</summary>
		public AudioClip lastOneShot;
		public int oneShots;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip clip) { lastOneShot = clip; oneShots++; }
		public void PlayOneShot(AudioClip clip, float volumeScale) => PlayOneShot(clip);
	}

	public class Renderer : Behaviour { }

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	/// <summary>Remembers parameters: SetTrigger stores true, ResetTrigger false.</summary>
	public class Animator : Behaviour
	{
		public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		/// <summary>Triggers in the order they were set.</summary>
		public readonly List<string> triggers = new List<string>();
		public void SetTrigger(string name) { parameters[name] = true; triggers.Add(name); }
		public void ResetTrigger(string name) => parameters[name] = false;
		public void SetInteger(string name, int value) => parameters[name] = value;
		public void SetBool(string name, bool value) => parameters[name] = value;
		public void SetFloat(string name, float value) => parameters[name] = value;
		public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
		public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
		public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
	}

	public class ParticleSystem : Component
	{
		public const float PlayTime = 1f;
		double startTime = Engine.time;
		bool stopped;
		internal override void OnCloned() { startTime = Engine.time; stopped = false; }
		public bool isPlaying => !stopped && Engine.time - startTime < PlayTime - 1e-6;
		public void Play() { startTime = Engine.time; stopped = false; }
		public void Stop() => stopped = true;
	}

	public class CanvasGroup : Behaviour
	{
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public float alpha = 1f;
	}
}
