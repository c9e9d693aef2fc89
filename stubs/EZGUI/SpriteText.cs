// Stand-in for the EZ GUI toolkit's SpriteText: nothing is drawn; it keeps the text, colour, font,
// spacing and hidden flag the code sets, and measures its text from the character size.
using System;
using UnityEngine;

/// <summary>
/// A text label.
/// </summary>
public class SpriteText : MonoBehaviour {
	/// <summary>Height of a line, and width of a glyph, in world units (no font metrics here).</summary>
	public float characterSize = 1f;
	public float lineSpacing = 1f;
	public float maxWidth;
	public Color color = Color.white;

	[SerializeField]
	private string text = "";
	private bool hidden;
	private TextAsset font;
	private Material fontMaterial;

	public string Text {
		get { return text; }
		set { text = value ?? ""; }
	}

	/// <summary>
	/// The upper left corner of the text: the text hangs down and to the right of the transform.
	/// </summary>
	public Vector3 TopLeft {
		get { return transform.position; }
	}

	public Vector3 BottomRight {
		get {
			string[] lines = text.Split('\n');
			int widest = 0;
			foreach (string line in lines)
				widest = Math.Max(widest, line.Length);
			return transform.position + new Vector3(widest * characterSize, -lines.Length * characterSize * lineSpacing, 0f);
		}
	}

	public void Hide(bool tf) {
		hidden = tf;
	}

	public bool IsHidden() {
		return hidden;
	}

	public void SetColor(Color c) {
		color = c;
	}

	public void SetFont(TextAsset font, Material fontMaterial) {
		this.font = font;
		this.fontMaterial = fontMaterial;
	}

	public void SetLineSpacing(float spacing) {
		lineSpacing = spacing;
	}
}
