using UnityEngine;

public class TextureLoader : MonoBehaviour {

	public bool SizeHack;

	// Use this for initialization
	void Awake () 
	{
		TextureManager tm = TextureManager.Instance;
		
		tm.LoadTextureForGameObject(gameObject);
		
		
		
		SimpleSprite sprite = gameObject.GetComponent<SimpleSprite>();
		
		
		if(sprite != null)
		{
			Rect rect = new Rect();
			
			// After loading, the sprite's UVs are set to the full 0..1 rectangle.
			rect = Rect.MinMaxRect(0,0, 1, 1);

			
			sprite.SetUVs(rect);
		}
	}
}
