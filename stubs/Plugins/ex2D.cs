// Stand-in for the ex2D sprite plug-in (exPlane, exSprite, exSpriteFont, exSpriteBorder, exAtlas,
// exSpriteAnimation with its clips and states, exViewportPosition). Nothing is drawn: each component
// holds what the game sets (text, colours, sizes, scale, the sprite index, the camera), and an
// animation plays for its clip's length over the engine's frames. There is no atlas art: an atlas
// knows each sprite name the game asks for, in the order asked, so an index stands for its name.
using System;
using System.Collections.Generic;
using UnityEngine;

public class exPlane : MonoBehaviour
{
	public float width;
	public float height;
	public Camera renderCamera;

	// Rebuilds the mesh from the values set; the stand-in has no mesh to rebuild.
	public void Commit() { }
}

public class exSpriteBase : exPlane
{
	public Vector2 scale = new Vector2(1f, 1f);
}

[Serializable]
public class exAtlas
{
	[SerializeField] List<string> elementNames = new List<string>();

	public int GetIndexByName(string name)
	{
		int index = elementNames.IndexOf(name);
		if (index < 0) {
			elementNames.Add(name);
			index = elementNames.Count - 1;
		}
		return index;
	}

	internal string NameAt(int index)
	{
		return index >= 0 && index < elementNames.Count ? elementNames[index] : null;
	}
}

public class exSprite : exSpriteBase
{
	public exAtlas atlas = new exAtlas();
	public Color color = Color.white;
	[SerializeField] int index = -1;

	public exSpriteAnimation spanim
	{
		get { return GetComponent<exSpriteAnimation>(); }
	}

	// The name of the sprite shown (the screen print shows it as <name>); null before one is set.
	public string spriteName
	{
		get { return atlas != null ? atlas.NameAt(index) : null; }
	}

	public void SetSprite(exAtlas atlas, int index)
	{
		SetSprite(atlas, index, true);
	}

	public void SetSprite(exAtlas atlas, int index, bool useTextureOffset)
	{
		this.atlas = atlas;
		this.index = index;
	}
}

public class exSpriteFont : exSpriteBase
{
	public string text = "";
	public Color topColor = Color.white;
	public Color botColor = Color.white;
	public bool useOutline;
	public Color outlineColor = Color.black;

	// Size of the text, one unit a character, scaled: per line its scale, and the widest line and
	// the height of all lines (the visible size is the whole size; nothing is clipped).
	public void CalculateSize(out float[] scaleX, out float[] scaleY, out float lenXMaxReal, out float lenYMaxReal, out float lenXMaxVisible, out float lenYMaxVisible)
	{
		string[] lines = (text ?? "").Split('\n');
		scaleX = new float[lines.Length];
		scaleY = new float[lines.Length];
		int longest = 0;
		for (int i = 0; i < lines.Length; i++) {
			scaleX[i] = scale.x;
			scaleY[i] = scale.y;
			longest = Math.Max(longest, lines[i].Length);
		}
		lenXMaxReal = lenXMaxVisible = longest * scale.x;
		lenYMaxReal = lenYMaxVisible = lines.Length * scale.y;
	}
}

public class exSpriteBorder : exSpriteBase
{
}

public class exViewportPosition : MonoBehaviour
{
	public float x;
	public float y;
}

[Serializable]
public class exSpriteAnimClip
{
	public string name = "";
	public float length;
	public List<string> frames = new List<string>();	// the sprite of each frame, by its name
}

public class exSpriteAnimState
{
	internal string name;
	internal float length;
	internal int frame;
	public float time;

	public exSpriteAnimState(exSpriteAnimClip clip)
	{
		name = clip.name;
		length = clip.length;
	}
}

public class exSpriteAnimation : MonoBehaviour
{
	public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();
	public exSpriteAnimClip defaultAnimation;

	exSpriteAnimState m_current;
	bool m_playing;

	// A name that no clip of this sprite has plays nothing.
	public void Play(string name)
	{
		exSpriteAnimClip clip = animations.Find(c => c.name == name);
		if (clip != null) Play(clip);
	}

	public void PlayDefault()
	{
		if (defaultAnimation != null) Play(defaultAnimation);
	}

	void Play(exSpriteAnimClip clip)
	{
		m_current = new exSpriteAnimState(clip);
		m_playing = true;
	}

	public void Stop()
	{
		m_playing = false;
	}

	// Shows one frame of the clip, stopped: the sprite's image becomes that frame's.
	public void SetFrame(string name, int index)
	{
		exSpriteAnimClip clip = animations.Find(c => c.name == name);
		if (clip == null) return;
		m_current = new exSpriteAnimState(clip);
		m_current.frame = index;
		m_playing = false;
		exSprite sprite = GetComponent<exSprite>();
		if (sprite != null && index >= 0 && index < clip.frames.Count) sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(clip.frames[index]));
	}

	public bool IsPlaying(string name)
	{
		return m_playing && m_current.name == name;
	}

	// The state of the clip that is playing, else null.
	public exSpriteAnimState GetCurrentAnimation()
	{
		return m_playing ? m_current : null;
	}

	void Update()
	{
		if (!m_playing) return;
		m_current.time += Time.deltaTime;
		if (m_current.time >= m_current.length) m_playing = false;
	}
}
