/*
 * Shows the faction icon of either the local or the opposing player, plus a spinning turn
 * indicator that is visible only on that player's turn. Start subscribes to the game's start and
 * turn-change events, takes this object's sprite, and creates the indicator as a child. Each event
 * picks a paused sprite frame from the hero card's faction. Clicking the visible indicator can
 * open a tip.
 */
using GarbeRio.GameEngine;
using System;
using UnityEngine;

public class BarFactionSymbol : MonoBehaviour 
{
	public enum LocalOrRemote
	{
		LOCAL      , 
		REMOTE     ,
	};

	public LocalOrRemote localOrRemotePlayer;
	public GameObject turnIndicatorPrefab;

	private PackedSprite indicator;
	private PackedSprite sprite;
	
	public void Start()
	{
		Game.Instance.GameStarting += HandleGameStarting;
		Game.Instance.TurnChangedEvent += HandleTurnChangedEvent;

		sprite = gameObject.GetComponent<PackedSprite>();
		// The indicator is a fresh instance of the prefab, parented here so it moves with the
		// symbol and is offset 0.1 along local z.
		indicator = (UnityEngine.Object.Instantiate(turnIndicatorPrefab) as GameObject).GetComponent<PackedSprite>();
		indicator.transform.parent = transform;
		indicator.transform.localPosition = new Vector3(0, 0, 0.1f);
		indicator.GetComponent<UIButton3D>().SetValueChangedDelegate(IndicatorClicked);
	}

	private void HandleTurnChangedEvent(Player.PLAYER_ID playerID)
	{
		Player player = GetPlayer();
		GameConstants.Faction faction = player.HeroCard.Faction;

		if (playerID == player.PlayerID)
		{
			// The faction's integer value minus one selects the frame, so a faction with value 1
			// shows frame 0; pausing holds that single frame.
			sprite.PlayAnim("enabled", (int)faction - 1);
			sprite.PauseAnim();
			indicator.Hide(false);
			// iTween multiplies the amount by 360, so -100π (about -314 turns) over 500 seconds,
			// looping and linear, gives a steady spin about z.
			iTween.RotateBy(indicator.gameObject, iTween.Hash("amount", new Vector3(0, 0, -100f * Mathf.PI), 
			                                                  "time", 500f, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear));
		}
		else
		{
			sprite.PlayAnim("disabled", (int)faction - 1);
			sprite.PauseAnim();
			indicator.Hide(true);
			// Stopping the tween keeps a hidden indicator from spinning until it is shown again.
			iTween.Stop(indicator.gameObject);
		}
	}

	private void IndicatorClicked(IUIObject uiObj)
	{
		// A tip opens only while the indicator is rendered (its player's turn) and tips are
		// enabled in saved settings.
		if (uiObj.gameObject.renderer.enabled && SaveManager.GetShowTips())
		{
			Tip._CreateTip(Tip.TIP_ID.TURN_MARKER, uiObj.transform.position);
		}
	}

	/// <summary>
	/// Each handler added in Start is removed separately, with null checks in case the game
	/// instance is already gone.
	/// </summary>
	public void OnDisable()
	{
		if ((Game.Instance != null))
		{
			Game.Instance.GameStarting -= HandleGameStarting;
		}
	}

	public void OnDestroy()
	{
		if (Game.Instance != null)
		{
			Game.Instance.TurnChangedEvent -= HandleTurnChangedEvent;
		}
	}
	
	private void HandleGameStarting()
	{
		Player player = GetPlayer();
		GameConstants.Faction faction = player.HeroCard.Faction;
		sprite.PlayAnim(0, (int)faction-1);
		sprite.PauseAnim();
	}
	
	private Player GetPlayer()
	{
		// LOCAL maps to the local player; any other value maps to the opposing player.
		if (localOrRemotePlayer == LocalOrRemote.LOCAL)
		{
			return Game.Instance.LocalPlayer;
		}
		else
		{
			return Game.Instance.OpposingPlayer;
		}
	}
}
