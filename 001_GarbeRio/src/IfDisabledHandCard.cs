/*
 * Greys out a card whose action is unavailable by broadcasting SetColor to the card and its
 * children, instead of toggling an overlay sprite. Start classifies the parent as a hand card or
 * the creature inspector. A coroutine then re-checks each physics step, pausing for a second
 * during fights or while the card is dragged. OnEnable restarts the check after reactivation.
 */
using System;
using System.Collections;
using GarbeRio.GameEngine;
using UnityEngine;

public class IfDisabledHandCard : MonoBehaviour
{
	private enum TYPE
	{
		HandCard,
		CreatureInspector
	}

	private Card card;

	private PackedSprite disableOverlay;

	private IfDisabledHandCard.TYPE type;

	private bool started;

	private GameObject parent;

	private UIButton cardButton;

	private void Start()
	{
		this.card = this.transform.parent.GetComponent<IfCard>().Card;
		// A parent with IfMiniCard leaves type at its default, HandCard.
		if(this.transform.parent.GetComponent<IfMiniCard>() == null)
		{
			if(this.transform.parent.name.Equals("CreatureInspector image"))
			{
				this.type = IfDisabledHandCard.TYPE.CreatureInspector;
			}
			else
			{
				this.type = IfDisabledHandCard.TYPE.HandCard;
			}
		}
		this.parent = this.transform.parent.gameObject;
		this.cardButton = this.parent.GetComponent<UIButton>();
		this.started = true;
		if(Game.Instance != null)
		{
			this.StartCoroutine(this.UpdateVisibility());
		}
	}

	private void OnEnable()
	{
		if(Game.Instance != null && this.started)
		{
			this.StartCoroutine(this.UpdateVisibility());
		}
	}

	private IEnumerator UpdateVisibility()
	{

		for(; ; )
		{
			var hide = true;
			if(MainGameUIController.Instance.OngoingFight || this.cardButton.IsDragging)
			{
				yield return new WaitForSeconds(1.0f);
				continue;
			}
			else if(this.type == IfDisabledHandCard.TYPE.HandCard)
			{
				if(this.card is Creature)
				{
					hide = Customization.PlayerDeploysCreature(Game.Instance, this.card.Owner, this.card as Creature, true);
				}
				else if(this.card is Spell)
				{
					hide = Customization.CanActivateSpell(Game.Instance, this.card.Owner, this.card as Spell);
				}
			}
			else if(this.type == IfDisabledHandCard.TYPE.CreatureInspector)
			{
				hide = Customization.CanActivateAbility(Game.Instance, Game.Instance.LocalPlayerID, this.card);
				if(hide == false && !(card is Hero))
				{
					var stats = (this.card as Creature).GetActiveStats() as CreatureStats;
					hide = (!stats.exhausted) ?? false;
				}
				// A usable inspector card leaves the current colour untouched rather than
				// resetting it to white.
				if(hide == true)
				{
					yield return new WaitForFixedUpdate();
					continue;
				}
			}
			
			HideDisableOverlay(hide);
			yield return new WaitForFixedUpdate();
		}
	}

	public void HideDisableOverlay(bool hide)
	{
		// Filled lazily because this can be called before Start has stored the parent.
		if(this.parent == null)
		{
			this.parent = this.transform.parent.gameObject;
		}

		if(hide)
		{
			this.parent.gameObject.BroadcastMessage("SetColor", new Color(1f, 1f, 1f, 1f), SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			// Grey 0.3 with full alpha darkens the card; white restores it.
			this.parent.gameObject.BroadcastMessage("SetColor", new Color(0.3f, 0.3f, 0.3f, 1f), SendMessageOptions.DontRequireReceiver);
		}
	}
}
