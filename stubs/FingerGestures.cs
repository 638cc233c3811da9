// Stand-in for the FingerGestures input library: the gesture types the game's handlers read
// (TapGesture, DragGesture, FingerGestures.Finger, ContinuousGesturePhase) and one recognizer
// component that reads the pointer through UnityEngine.Input each frame (the mouse is finger 0) and
// sends OnTap / OnDoubleTap / OnDrag to its own GameObject.
using UnityEngine;

public class FingerGestures
{
	public class Finger
	{
		public int Index;
	}
}

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public class TapGesture
{
	public GameObject Selection;
	public Vector2 Position;
}

public class DragGesture
{
	public FingerGestures.Finger[] Fingers;
	public ContinuousGesturePhase Phase;
	public Vector2 Position, StartPosition, DeltaMove;
	public GameObject Selection;
}

/// <summary>
/// Each Update: a press and release that never moved more than MoveTolerance pixels from the press
/// is a tap (OnTap; a second tap within DoubleTapTime unscaled seconds of the first also sends
/// OnDoubleTap). A held pointer that has moved more than MoveTolerance from the press starts a drag
/// (OnDrag Started), then Updated every frame while held, Ended on release. Selection is the
/// GameObject of the 2D collider under the pointer's current position on selectionLayers.
/// </summary>
public class GestureRecognizer : MonoBehaviour
{
	public const float MoveTolerance = 5f;
	public const float DoubleTapTime = 0.3f;

	public int selectionLayers = ~0;

	FingerGestures.Finger finger = new FingerGestures.Finger { Index = 0 };
	bool down, dragging;
	Vector2 pressPos, lastPos;
	float clock;               // unscaled seconds since this recognizer started
	float lastTapTime = -1f;   // -1: no tap waiting for a second one

	void Update()
	{
		clock += Time.unscaledDeltaTime;
		bool held = Input.GetMouseButton(0);
		Vector3 mouse = Input.mousePosition;
		Vector2 pos = new Vector2(mouse.x, mouse.y);

		if(held && !down)
		{
			down = true;
			dragging = false;
			pressPos = pos;
			lastPos = pos;
		}
		else if(held)
		{
			if(!dragging)
			{
				if((pos - pressPos).magnitude > MoveTolerance)
				{
					dragging = true;
					SendDrag(ContinuousGesturePhase.Started, pos);
				}
			}
			else
			{
				SendDrag(ContinuousGesturePhase.Updated, pos);
			}
			lastPos = pos;
		}
		else if(down)
		{
			down = false;
			if(dragging)
			{
				dragging = false;
				SendDrag(ContinuousGesturePhase.Ended, pos);
			}
			else if((pos - pressPos).magnitude <= MoveTolerance)
			{
				var tap = new TapGesture { Position = pos, Selection = Pick(pos) };
				gameObject.SendMessage("OnTap", tap, SendMessageOptions.DontRequireReceiver);
				if(lastTapTime >= 0 && clock - lastTapTime <= DoubleTapTime + 1e-4f)
				{
					lastTapTime = -1f;
					gameObject.SendMessage("OnDoubleTap", tap, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					lastTapTime = clock;
				}
			}
		}
	}

	void SendDrag(ContinuousGesturePhase phase, Vector2 pos)
	{
		var drag = new DragGesture {
			Fingers = new[] { finger },
			Phase = phase,
			Position = pos,
			StartPosition = pressPos,
			DeltaMove = pos - lastPos,
			Selection = Pick(pos)
		};
		gameObject.SendMessage("OnDrag", drag, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The GameObject of the 2D collider under a screen point, or null.</summary>
	GameObject Pick(Vector2 screenPos)
	{
		Camera cam = Camera.main;
		if(cam == null)
			return null;
		Vector3 world = cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
		RaycastHit2D hit = Physics2D.Raycast(new Vector2(world.x, world.y), Vector2.zero, float.PositiveInfinity, selectionLayers);
		return hit.collider != null ? hit.collider.gameObject : null;
	}
}
