/*
 * Loads the texture and font data that match this object's material at 640x960 from
 * TextureManager, swaps the texture in only when one is found, then gives both to the SpriteText.
 */
using UnityEngine;

public class FontLoader : MonoBehaviour
{
	void Awake()
	{
		SpriteText thisText = gameObject.GetComponent<SpriteText>();
		Material material = renderer.sharedMaterial;
		TextureManager textureManager = TextureManager.Instance;
		Texture2D texture = textureManager.LoadTexture(material.name, TextureManager.RESOLUTION._640X960);

		if(texture != null)
		{
			renderer.sharedMaterial.mainTexture = texture;
		}

		TextAsset font = textureManager.LoadFont(material.name, TextureManager.RESOLUTION._640X960);
		thisText.SetFont(font, material);

	}
}
