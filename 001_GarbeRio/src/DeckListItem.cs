/*
 * Spawns a symbol sprite as a child at the SymbolPosition anchor and shows a deck's name and
 * symbol; SetSymbol needs Awake to have run first.
 */
using UnityEngine;

using GarbeRio.GameEngine;

public class DeckListItem : MonoBehaviour {

	public GameObject SymbolPrefab;
	public Transform SymbolPosition;
	public SpriteText DeckNameSpriteText;

	private PackedSprite symbolSprite;

	private const string symbolAnim = "Symbols";

	void Awake() {
		GameObject go = (GameObject) Instantiate(SymbolPrefab, SymbolPosition.position, Quaternion.identity);
		go.transform.parent = gameObject.transform;
		
		symbolSprite = go.GetComponent<PackedSprite>();
	}
	
	public void SetDeckName(string name) {
		DeckNameSpriteText.Text = name;	
	}
	
	public void SetSymbol(int symbolIndex) {
		// Starts the Symbols animation at frame symbolIndex and pauses it, freezing that frame.
		symbolSprite.PlayAnim(symbolAnim, symbolIndex);
		symbolSprite.PauseAnim();
	}
}
