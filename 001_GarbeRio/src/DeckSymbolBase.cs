/*
 * Spawns the symbol prefab as a child during Awake and keeps its PackedSprite. SetSymbol uses that
 * sprite, so it needs Awake to have run first.
 */
using UnityEngine;

public class DeckSymbolBase:MonoBehaviour
{
	const string symbolAnim = "Symbols";
	
	public GameObject symbolPrefab;
	
	protected Vector3 symbolPosition = new Vector3( 0, 0, 0 );
	protected PackedSprite symbolSprite;
	
	protected virtual void Awake()
	{
		GameObject aSymbolGameObject = (GameObject) Instantiate( symbolPrefab, symbolPosition, Quaternion.identity );
		aSymbolGameObject.transform.parent = gameObject.transform;
		symbolSprite = aSymbolGameObject.GetComponent<PackedSprite>();
	}
	
	public void SetSymbol( int symbolIndex )
	{
		// Starting the shared animation at the given frame and then pausing it leaves only that
		// frame on screen.
		symbolSprite.PlayAnim( symbolAnim, symbolIndex );
		symbolSprite.PauseAnim();
	}
}
