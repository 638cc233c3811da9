// Stand-in for 2D Toolkit (tk2d): sprites (id, colour, names from a sprite collection), clipped
// sprites, sprite animation libraries and the animator (frames in game time, Once / Loop,
// AnimationCompleted), the tile map (3.2-unit tiles, lookups, wall colliders on layer 0) and the
// camera zoom. Nothing is drawn; only the values the game reads back behave.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Sprite names of a collection; a sprite id is the index in spriteNames.</summary>
public class tk2dSpriteCollectionData
{
	public string[] spriteNames;

	public tk2dSpriteCollectionData(params string[] spriteNames) { this.spriteNames = spriteNames; }
}

public class tk2dSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData Collection;
	public int spriteId;
	public Color color = Color.white;

	public void SetSprite(int id)
	{
		spriteId = id;
	}

	/// <summary>The id of the named sprite in Collection, -1 when absent or without a collection.</summary>
	public int GetSpriteIdByName(string name)
	{
		if(Collection == null || Collection.spriteNames == null)
			return -1;
		return Array.IndexOf(Collection.spriteNames, name);
	}
}

public class tk2dClippedSprite : tk2dSprite
{
	public Rect ClipRect = new Rect(0, 0, 1, 1);
}

public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once }

	public string name;
	public int[] frames;   // sprite ids
	public float fps = 10;
	public WrapMode wrapMode;

	public tk2dSpriteAnimationClip(string name, float fps, WrapMode wrap, params int[] frames)
	{
		this.name = name;
		this.fps = fps;
		wrapMode = wrap;
		this.frames = frames ?? new int[0];
	}
}

/// <summary>A library of clips, looked up by name.</summary>
public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips;

	public tk2dSpriteAnimationClip GetClipByName(string n)
	{
		if(clips == null)
			return null;
		foreach(var c in clips)
			if(c != null && c.name == n)
				return c;
		return null;
	}
}

/// <summary>
/// Plays clips of Library on the tk2dSprite beside it: advances in Update in game time and sets the
/// sprite's spriteId to each frame's id. A Once clip stops on its last frame, then AnimationCompleted
/// is called; a Loop clip wraps.
/// </summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	tk2dSpriteAnimationClip currentClip;
	tk2dSpriteAnimation currentLibrary;
	bool playing;
	int currentFrame;
	float clipTime;   // seconds since frame 0

	public bool Playing { get { return playing; } }
	public int CurrentFrame { get { return currentFrame; } }
	public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }

	public bool IsPlaying(string name)
	{
		return playing && currentClip != null && currentClip.name == name;
	}

	public void Play(string name)
	{
		if(playing && currentClip != null && currentClip.name == name && currentLibrary == Library)
			return;
		PlayFromFrame(name, 0);
	}

	public void PlayFromFrame(string name, int frame)
	{
		var clip = Library != null ? Library.GetClipByName(name) : null;
		if(clip == null)
		{
			Debug.Log("tk2dSpriteAnimator: no clip named \"" + name + "\" in the library of " + gameObject.name);
			playing = false;
			return;
		}
		currentClip = clip;
		currentLibrary = Library;
		int n = clip.frames.Length;
		if(n == 0) { playing = false; return; }
		if(clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop)
			frame = ((frame % n) + n) % n;
		else
			frame = Mathf.Clamp(frame, 0, n - 1);
		currentFrame = frame;
		clipTime = frame / Fps(clip);
		playing = true;
		ShowFrame();
	}

	public void Stop()
	{
		playing = false;
	}

	static float Fps(tk2dSpriteAnimationClip clip)
	{
		return clip.fps > 0 ? clip.fps : 1f;
	}

	void ShowFrame()
	{
		var sprite = GetComponent<tk2dSprite>();
		if(sprite != null)
			sprite.SetSprite(currentClip.frames[currentFrame]);
	}

	void Update()
	{
		if(!playing || currentClip == null)
			return;
		var clip = currentClip;
		int n = clip.frames.Length;
		clipTime += Time.deltaTime;
		int frame = (int)Math.Floor(clipTime * Fps(clip) + 1e-4);
		if(clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop)
		{
			frame %= n;
			if(frame != currentFrame) { currentFrame = frame; ShowFrame(); }
			return;
		}
		if(frame < n)
		{
			if(frame != currentFrame) { currentFrame = frame; ShowFrame(); }
			return;
		}
		currentFrame = n - 1;
		ShowFrame();
		playing = false;
		if(AnimationCompleted != null)
			AnimationCompleted(this, clip);
	}
}

/// <summary>
/// Square tiles TileSize wide; the lower-left corner of tile (0,0) is at the map's world position.
/// Tile ids per layer, -1 empty. Filled tiles of layer 0 are walls: each gets a child GameObject
/// with a TileSize square BoxCollider2D centred on the tile, on the map's layer (set the map's
/// layer before filling it).
/// </summary>
public class tk2dTileMap : MonoBehaviour
{
	public const float TileSize = 3.2f;
	public int width, height;

	Dictionary<long, int> tiles = new Dictionary<long, int>();
	Dictionary<long, GameObject> walls = new Dictionary<long, GameObject>();

	static long Key(int x, int y, int layer)
	{
		return ((long)layer << 40) ^ ((long)(x & 0xFFFFF) << 20) ^ (long)(y & 0xFFFFF);
	}

	bool Inside(int x, int y)
	{
		return x >= 0 && x < width && y >= 0 && y < height;
	}

	public void SetTile(int x, int y, int layer, int tileId)
	{
		if(!Inside(x, y))
			return;
		long key = Key(x, y, layer);
		if(tileId == -1) tiles.Remove(key);
		else tiles[key] = tileId;
		if(layer != 0)
			return;
		GameObject wall;
		walls.TryGetValue(key, out wall);
		if(tileId == -1)
		{
			if(wall != null) Destroy(wall);
			walls.Remove(key);
		}
		else if(wall == null)
		{
			wall = new GameObject("Wall " + x + "," + y);
			wall.layer = gameObject.layer;
			wall.transform.parent = transform;
			Vector3 corner = GetTilePosition(x, y);
			wall.transform.position = new Vector3(corner.x + TileSize / 2, corner.y + TileSize / 2, corner.z);
			var box = wall.AddComponent<BoxCollider2D>();
			box.size = new Vector2(TileSize, TileSize);
			walls[key] = wall;
		}
	}

	/// <summary>The tile id at (x, y) on layer, -1 when empty or outside.</summary>
	public int GetTile(int x, int y, int layer)
	{
		int id;
		if(!Inside(x, y) || !tiles.TryGetValue(Key(x, y, layer), out id))
			return -1;
		return id;
	}

	/// <summary>The tile under a world point; false outside the map (x and y are still computed).</summary>
	public bool GetTileAtPosition(Vector3 pos, out int x, out int y)
	{
		Vector3 origin = transform.position;
		x = (int)Math.Floor((pos.x - origin.x) / TileSize + 1e-4);
		y = (int)Math.Floor((pos.y - origin.y) / TileSize + 1e-4);
		return Inside(x, y);
	}

	/// <summary>The world position of the tile's lower-left corner (z of the map).</summary>
	public Vector3 GetTilePosition(int x, int y)
	{
		Vector3 origin = transform.position;
		return new Vector3(origin.x + x * TileSize, origin.y + y * TileSize, origin.z);
	}

	public int GetTileIdAtPosition(Vector3 pos, int layer)
	{
		int x, y;
		if(!GetTileAtPosition(pos, out x, out y))
			return -1;
		return GetTile(x, y, layer);
	}
}

/// <summary>The camera's zoom; Camera.ScreenToWorldPoint divides by it (through Engine.ZoomOf).</summary>
public class tk2dCamera : MonoBehaviour
{
	public float ZoomFactor = 1;

	static tk2dCamera()
	{
		Register();
	}

	static void Register()
	{
		Engine.ZoomOf = cam => {
			var t = cam != null ? cam.GetComponent<tk2dCamera>() : null;
			return t != null ? t.ZoomFactor : 1f;
		};
	}

	void Awake()
	{
		Register();
	}
}
