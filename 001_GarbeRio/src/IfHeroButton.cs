/*
 * Labels one hero button, local or opponent side, with that player's hero name when the game
 * starts, and runs its targeting animation while the UI asks for that side's hero to be selected.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class IfHeroButton : MonoBehaviour {
    
    public enum LocalOrOpponent {
        LOCAL,
        OPPONENT
    }
    
    private IfTargeting targeting;
    private SpriteText heroName;
    public LocalOrOpponent localOrOpponent;
    
    // Use this for initialization
    void Start () {
        targeting = gameObject.transform.FindChild("Hero targeting").GetComponent<IfTargeting>();
        heroName = gameObject.transform.FindChild("Hero name").GetComponent<SpriteText>();
        Game.Instance.GameStarting += HandleGameStarting;
    }

    private void OnDisable() {
        if (Game.Instance != null) {
            Game.Instance.GameStarting -= HandleGameStarting;
        }
        MainGameUIController.UIModeChanged -= HandleUIModeChanged;
    }

    private void HandleGameStarting() {
        // Mode changes are followed only once a game is starting; OnDisable removes this handler.
        MainGameUIController.UIModeChanged += HandleUIModeChanged;
        
        if (localOrOpponent == LocalOrOpponent.LOCAL) {
            heroName.Text = Game.Instance.LocalPlayer.HeroCard.Name;
        } else {
            heroName.Text = Game.Instance.OpposingPlayer.HeroCard.Name;
        }
    }

    private void HandleUIModeChanged(MainGameUIController.UI_MODE newMode, MainGameUIController.UI_MODE oldMode) {
        // Every mode change first stops the animation, so it runs only while HERO_SELECTION
        // targets the local button or ENEMY_HERO_SELECTION targets the opponent's.
        targeting.StopAnimation();
        if ((newMode == MainGameUIController.UI_MODE.HERO_SELECTION && localOrOpponent == LocalOrOpponent.LOCAL) ||
            (newMode == MainGameUIController.UI_MODE.ENEMY_HERO_SELECTION && localOrOpponent == LocalOrOpponent.OPPONENT)) {
            targeting.StartAnimation();       
        }
    }    
}
