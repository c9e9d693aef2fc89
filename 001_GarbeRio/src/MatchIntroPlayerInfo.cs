/*
 * Fills one player's panel on the match intro screen. Awake looks up the child text fields and the
 * image anchor by name. Initialize then writes the hero card's name, places a button instance of
 * that card at the anchor's origin, and sets the player's name and rating.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class MatchIntroPlayerInfo : MonoBehaviour {

	GameObject goHeroCard;

	Transform imageParent;
	SpriteText txtHeroName;

	SpriteText txtPlayerName;

	SpriteText txtPlayerRatingTitle;

	SpriteText txtPlayerRating;

	void Awake () {
		imageParent = transform.FindChild("Hero image");
		txtHeroName = transform.FindChild("Hero name").GetComponent<SpriteText>();
		txtPlayerName = transform.FindChild("Player name").GetComponent<SpriteText>();
		txtPlayerRatingTitle = transform.FindChild("Player rating title").GetComponent<SpriteText>();
		txtPlayerRating = transform.FindChild("Player rating").GetComponent<SpriteText>();
	}
	
	public void Initialize (int heroCardId, string name, int rating) {
		Card c = CardManager.GetCopyOfCard(heroCardId);

		txtHeroName.Text = c.Name;

		goHeroCard = CardToPrefab.GetSimpleUIButtonInstance(c);
		Destroy(goHeroCard.GetComponentInChildren<IfDisabledHandCard>().gameObject);
		goHeroCard.transform.parent = imageParent;
		goHeroCard.transform.localPosition = Vector3.zero;

		// While SinglePlayerGame.gameStarted is set the rating title reads "Level"; otherwise it
		// keeps whatever text the prefab gives it.
		if(SinglePlayerGame.gameStarted) {
			txtPlayerRatingTitle.Text = "Level";
		}
		txtPlayerName.Text = name;
		txtPlayerRating.Text = rating.ToString();
	}
}
