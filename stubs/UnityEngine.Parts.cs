// Stand-in for the Unity engine (UnityEngine), parts that only hold values: AudioSource, AudioClip,
// Texture, Sprite, SpriteRenderer, Animator (parameters remembered and readable),
// ParticleSystem (playing for ParticleSystem.PlayTime seconds of game time after it is created) and CanvasGroup.
// Nothing renders and no sound plays. See UnityEngine.cs for the host hooks.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object { }
	public class Texture : Object { }
	public class Sprite : Object { }

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public AudioClip clip;
		public bool isPlaying;
		/// <summary>The clip of the last PlayOneShot, and how many there were.</summary>
		public AudioClip lastOneShot;
		public int oneShots;
		public void Play() => isPlaying = true;
		public void PlayOneShot(AudioClip clip) { lastOneShot = clip; oneShots++; }
	}

	public class Renderer : Behaviour { }

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	/// <summary>Remembers parameters: SetTrigger stores true.</summary>
	public class Animator : Behaviour
	{
		public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		/// <summary>Triggers in the order they were set.</summary>
		public readonly List<string> triggers = new List<string>();
		public void SetTrigger(string name) { parameters[name] = true; triggers.Add(name); }
		public void SetInteger(string name, int value) => parameters[name] = value;
		public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
	}

	public class ParticleSystem : Component
	{
		public const float PlayTime = 1f;
		double startTime = Engine.time;
		internal override void OnCloned() { startTime = Engine.time; }
		public bool isPlaying => Engine.time - startTime < PlayTime - 1e-6;
	}

	public class CanvasGroup : Behaviour
	{
		public bool interactable = true;
	}
}
