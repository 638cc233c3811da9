// Stand-in for SimplePixelizer (a camera image effect, part of rendering): a component holding the
// pixel size the game sets; nothing is drawn.
using UnityEngine;

public class SimplePixelizer : MonoBehaviour
{
	public int pixelize = 1;
}
