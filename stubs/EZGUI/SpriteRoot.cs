// Stand-in for the EZ GUI toolkit's sprites (SpriteRoot, SimpleSprite, AutoSpriteBase, PackedSprite):
// nothing is drawn; each keeps the size, colour, anchor, hidden flag, UVs and animation the code sets.
using UnityEngine;

/// <summary>
/// Base of every sprite: its size, colour, anchor and hidden flag.
/// </summary>
public class SpriteRoot : MonoBehaviour {
	public enum ANCHOR_METHOD { MIDDLE_CENTER, UPPER_CENTER }

	public float width;
	public float height;
	public Color color = Color.white;
	public ANCHOR_METHOD anchor;
	/// <summary>Hides the sprite when it starts.</summary>
	public bool hideAtStart;

	private bool hidden;

	private void Start() {
		if (hideAtStart)
			Hide(true);
	}

	public virtual void Hide(bool tf) {
		hidden = tf;
	}

	public bool IsHidden() {
		return hidden;
	}

	public void SetColor(Color c) {
		color = c;
	}

	public void Setup(float w, float h) {
		width = w;
		height = h;
	}

	public void SetAnchor(SpriteRoot.ANCHOR_METHOD a) {
		anchor = a;
	}

	/// <summary>
	/// Takes over the look of another sprite: size, colour and anchor (not its hidden flag).
	/// </summary>
	public virtual void Copy(SpriteRoot s) {
		width = s.width;
		height = s.height;
		color = s.color;
		anchor = s.anchor;
	}
}

/// <summary>
/// A sprite showing one area (UVs) of its texture.
/// </summary>
public class SimpleSprite : SpriteRoot {
	public Rect uvs;

	public void SetUVs(Rect uv) {
		uvs = uv;
	}
}

/// <summary>
/// A sprite with animations: keeps the animation (by name or index) and frame it shows, and
/// whether it plays.
/// </summary>
public class AutoSpriteBase : SpriteRoot {
	private string animName;
	private int animIndex = -1;
	private int frame;
	private bool animating;

	public void PlayAnim(string name, int frame) {
		animName = name;
		animIndex = -1;
		this.frame = frame;
		animating = true;
	}

	public void PlayAnim(int index, int frame) {
		animName = null;
		animIndex = index;
		this.frame = frame;
		animating = true;
	}

	public void PauseAnim() {
		animating = false;
	}

	public override void Copy(SpriteRoot s) {
		base.Copy(s);
		AutoSpriteBase other = s as AutoSpriteBase;
		if (other != null) {
			animName = other.animName;
			animIndex = other.animIndex;
			frame = other.frame;
			animating = other.animating;
		}
	}
}

/// <summary>
/// A sprite whose frames come from a packed atlas.
/// </summary>
public class PackedSprite : AutoSpriteBase {
}
