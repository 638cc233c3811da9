// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems,
// UnityEngine.SocialPlatforms): Text, Image, RawImage, Selectable (interactable), Button (onClick),
// Toggle (isOn, onValueChanged), UnityEvent, EventSystem.current. Setting Toggle.isOn does not raise
// onValueChanged; a press through the host hook Engine.Click does (see UnityEngine.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> listeners = new List<Delegate>();
		// A copy for Instantiate: listeners bound to objects inside the copied hierarchy are bound to their copies.
		internal UnityEventBase CloneFor(Func<object, object> remap)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (var d in listeners)
			{
				var target = d.Target == null ? null : remap(d.Target);
				copy.listeners.Add(ReferenceEquals(target, d.Target) ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
			}
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic { public string text = ""; }
	public class Image : Graphic { public Sprite sprite; }
	public class RawImage : Graphic { public Texture texture; }

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public bool isOn;
		public ToggleEvent onValueChanged = new ToggleEvent();
	}
}

namespace UnityEngine.EventSystems
{
	/// <summary>One instance always exists (current); Engine.Click selects the pressed object.</summary>
	public class EventSystem
	{
		public static EventSystem current { get; } = new EventSystem();
		GameObject selected;
		public GameObject currentSelectedGameObject => selected;
		public void SetSelectedGameObject(GameObject selected) => this.selected = selected;
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum TimeScope { Today = 0, Week = 1, AllTime = 2 }
}
