/*
 * Turns a game-over event into a result popup. HandleGameOverEvent records the winner and victory
 * type, builds the headline and reason text and logs analytics; HandleUIModeChanged starts Show
 * when the UI enters GAME_OVER. Show waits out any ongoing fight, appends experience or rating
 * text once, and opens the popup, whose click moves the state machine on. Show reads the fields
 * set by HandleGameOverEvent, so that event has to arrive first for the text to be right.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarbeRio.GameEngine;
using Random = System.Random;

/**
 * This class shows the game over screen.
 */
public class IfGameOverScreen : MonoBehaviour {

    // The type of victory.
    private Game.VictoryType victoryType;

    // Shows if this screen has shown up already, so it only shows up once.
    private bool showing = false;

    /// <summary>
    /// Set from outside through the properties below; Show appends them to the reason text.
    /// </summary>
    private int victoryRatingChange;
    private int defeatRatingChange;

    // result text to show
    private string result = String.Empty;
    private string result_reason = String.Empty;

    // Winner
    private Player.PLAYER_ID winner;

    public int DefeatRatingChange {
        get { return defeatRatingChange; }
        set { defeatRatingChange = value; }
    }

    public int VictoryRatingChange {
        get { return victoryRatingChange; }
        set { victoryRatingChange = value; }
    }

    /** Unity Start() function. */
    void Start() {
        // Both subscriptions are undone in OnDisable, where Game.Instance is null-checked because
        // the singleton can be null at that point.
        MainGameUIController.UIModeChanged += HandleUIModeChanged;
        Game.Instance.GameOverEvent += HandleGameOverEvent;
    }

    private void OnDisable() {
        MainGameUIController.UIModeChanged -= HandleUIModeChanged;
        if (Game.Instance != null) {
            Game.Instance.GameOverEvent -= HandleGameOverEvent;
        } 
    }

    /** Handles a UI mode change. */
    private void HandleUIModeChanged(MainGameUIController.UI_MODE newMode, MainGameUIController.UI_MODE oldMode) {
        if (newMode == MainGameUIController.UI_MODE.GAME_OVER) {
            StartCoroutine(Show());
        }
    }

    /** Handles a game over event. */
    private void HandleGameOverEvent(Player.PLAYER_ID aWinner, Game.VictoryType vt) {
        winner = aWinner;
        victoryType = vt;

        // Add Opponent type to flurry event.
        Dictionary<string, string> eventParameter = new Dictionary<string, string>();
        // Any game type other than LOCAL_AI is reported as a human opponent.
        string opponentType = Game.Instance.Type == Game.GameType.LOCAL_AI ? "AI" : "Human";
        eventParameter.Add("Opponent", opponentType);

        // LOST_CONNECTION matches no case in either switch, so it adds no Reason parameter and
        // leaves result_reason alone until it is cleared below.
        if (aWinner == Game.Instance.LocalPlayerID) {
            switch (vt) {
                case Game.VictoryType.CONQUER:
                    eventParameter.Add("Reason", "Conquest");
                    result_reason = "You stormed your opponent's stronghold.";
                    break;
                case Game.VictoryType.DOMINATION:
                    eventParameter.Add("Reason", "Domination");
                    result_reason = "You reached 60 domination points.";
                    break;
                case Game.VictoryType.FORFEIT:
                    eventParameter.Add("Reason", "Forfeit");
                    result_reason = "Your opponent forfeited.";
                    break;
                case Game.VictoryType.TIME_OUT:
                    eventParameter.Add("Reason", "Time out");
                    result_reason = "Your opponent timed out.";
                    break;
            }
        } else {
            switch (vt) {
                case Game.VictoryType.CONQUER:
                    eventParameter.Add("Reason", "Conquest");
                    result_reason = "Your opponent stormed your stronghold.";
                    break;
                case Game.VictoryType.DOMINATION:
                    eventParameter.Add("Reason", "Domination");
                    result_reason = "Your opponent reached 60 domination points.";
                    break;
                case Game.VictoryType.FORFEIT:
                    eventParameter.Add("Reason", "Forfeit");
                    result_reason = "You forfeited.";
                    break;
                case Game.VictoryType.TIME_OUT:
                    eventParameter.Add("Reason", "Time out");
                    result_reason = "You timed out.";
                    // Only a local time-out also logs this separate event.
                    FlurryCrossplatform.logEvent("Match: Timed Out");
                    break;
            }
        }

        // A lost connection takes priority over whoever is recorded as winner.
        if (vt == Game.VictoryType.LOST_CONNECTION) { // connection lost
            result = "*Lost Connection*";
            result_reason = String.Empty;
            FlurryCrossplatform.logEvent("Match: Connection Lost");
        } else if (aWinner == Game.Instance.LocalPlayerID) { // victory
            result = "*VICTORY*";
            FlurryCrossplatform.logEvent("Match: Won", eventParameter);
        } else { // defeat
            result = "*DEFEATED*";
            FlurryCrossplatform.logEvent("Match: Lost", eventParameter);
        }
    }

    /** Shows this game over screen. */
    private IEnumerator Show() {
        // Wait until the current animation ends before showing the Game Over screen.	
        while (MainGameUIController.Instance.OngoingFight) {
            // Polls once per frame, so the popup opens only after OngoingFight turns false.
            yield return new WaitForEndOfFrame();
        }

        // The flag is set only after the wait, so a second coroutine started during a fight is
        // turned back here once both finish waiting.
        if (showing) { 
            yield break; // don't show it twice
        }
        showing = true;

        var localPlayerWon = winner == Game.Instance.LocalPlayerID;
        // Single-player games report experience (none when offline); otherwise a win gains rating,
        // and any loss or lost connection shows rating lost.
        if (SinglePlayerGame.gameStarted) {
            if (!SinglePlayerGame.offlineGame) {
                var xp = SinglePlayerGame.Instance.XPGained.Value;
                result_reason += "\n" + xp + " experience gained.";
            }
        }
        else if (localPlayerWon && victoryType != Game.VictoryType.LOST_CONNECTION) {
            result_reason += "\n" + VictoryRatingChange.ToString() + " rating gained.";
        }
        else {
            // Negated for display: a DefeatRatingChange of -12 reads "12 rating lost".
            result_reason += "\n" + (-DefeatRatingChange).ToString() + " rating lost.";
        }


        SimplePopup popup = SimplePopup._PopupSmall();
        // The popup calls click below when it is answered.
        popup.Initialize(new DelegatePopup(click), result, result_reason, true, -45, false, false, true, true);
        
        if (localPlayerWon) {
            AudioManager._PlaySfx(SFX.WinningCoda);
        }
    }

    /** Handles a click on the dialogue. */
    private void click(bool response) {
        // Stops any Show coroutine still waiting before the state machine moves on.
        StopAllCoroutines();
        switch (Game.Instance.Type) {
            case Game.GameType.LOCAL_AI:
                if (SinglePlayerGame.gameStarted) {
                    // Only a started single-player game under LOCAL_AI goes to OfflineGame; every
                    // other case triggers GameOver.
                    StateMachine.Trigger(SM_EVENTS.OfflineGame);
                }
                else {
                    StateMachine.Trigger(SM_EVENTS.GameOver);
                }
                break;
            default:
                StateMachine.Trigger(SM_EVENTS.GameOver);
                break;
        }
    }
}
