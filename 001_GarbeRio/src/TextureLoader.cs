/*
 * On Awake, has TextureManager load textures for this object, then sets any SimpleSprite's UVs to
 * the full 0-1 rectangle.
 */
using UnityEngine;

public class TextureLoader : MonoBehaviour {

	public bool SizeHack;

	// Use this for initialization
	void Awake () 
	{
		TextureManager.Instance.LoadTextureForGameObject(gameObject);
		
		
		
		SimpleSprite sprite = gameObject.GetComponent<SimpleSprite>();
		
		
		if(sprite != null)
		{
			Rect rect = Rect.MinMaxRect(0,0, 1, 1);

			
			sprite.SetUVs(rect);
		}
	}
}
