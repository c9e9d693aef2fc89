/*
 * On Awake, rescales each child renderer's main texture to the current screen size and assigns the
 * result to that renderer's material.
 */
using UnityEngine;

public class ResizeTexture : MonoBehaviour {

	// Use this for initialization
	void Awake ()
	{
		
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		FixTextures(renderers);
		
	}
	
	void FixTextures(Renderer[] renderers)
	{
		
		foreach(Renderer r in renderers)
		{
			Material mat = r.material;
			Texture2D tex = mat.mainTexture as Texture2D;

			Texture2D newTex = TextureEdit.ScaleToCurrentScreenSize(tex);
			
			// Null means the screen already matches the reference size, so the original texture is
			// kept.
			if(newTex != null)
				mat.mainTexture = newTex;
		}
	}
}
