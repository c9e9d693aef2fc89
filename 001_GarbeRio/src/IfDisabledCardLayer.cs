/*
 * Shows or hides a disabled overlay sprite on a card, depending on whether the card can be used
 * now. Start picks one of three contexts from the parent. A coroutine then re-evaluates every
 * physics step, backing off for a second during fights. OnEnable restarts the coroutine after the
 * object is reactivated.
 */
using System;
using System.Collections;
using GarbeRio.GameEngine;
using UnityEngine;

public class IfDisabledCardLayer : MonoBehaviour
{
	private enum TYPE
	{
		HandCard,
		CreatureInspector,
		TableCard
	}

	private Card card;

	private PackedSprite disableOverlay;

	private IfDisabledCardLayer.TYPE type;

	private bool started;

	private void Awake()
	{
		this.disableOverlay = base.gameObject.GetComponent<PackedSprite>();
	}

	private void Start()
	{
		this.card = this.transform.parent.GetComponent<IfCard>().Card;
		if(this.transform.parent.GetComponent<IfMiniCard>() == null)
		{
			if(this.transform.parent.name.Equals("CreatureInspector image"))
			{
				this.type = IfDisabledCardLayer.TYPE.CreatureInspector;
			}
			else
			{
				this.type = IfDisabledCardLayer.TYPE.HandCard;
			}
		}
		else
		{
			this.type = IfDisabledCardLayer.TYPE.TableCard;
		}
		this.started = true;
		if(Game.Instance != null)
		{
			this.StartCoroutine(this.UpdateVisibility());
		}
	}

	private void OnEnable()
	{
		// Requiring started stops the first activation, where OnEnable comes before Start, from
		// running with no card or context.
		if(Game.Instance != null && this.started)
		{
			this.StartCoroutine(this.UpdateVisibility());
		}
	}

	private IEnumerator UpdateVisibility()
	{
		for(; ; )
		{
			// true means the overlay is hidden and the card is usable; card kinds that no branch
			// handles stay usable.
			var hide = true;
			if(MainGameUIController.Instance.OngoingFight)
			{
				yield return new WaitForSeconds(1.0f);
				continue;
			}
			else if(this.type == IfDisabledCardLayer.TYPE.HandCard)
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
			else if(this.type == IfDisabledCardLayer.TYPE.CreatureInspector)
			{
				if(this.card is Hero)
				{
					hide = true;
				}
				else
				{
					hide = Customization.CanActivateAbility(Game.Instance, Game.Instance.LocalPlayerID, this.card);
					if(hide == false)
					{
						var stats = (this.card as Creature).GetActiveStats() as CreatureStats;
						// A null exhausted flag yields false, which shows the overlay; only a
						// creature known not to be exhausted hides it.
						hide = (!stats.exhausted) ?? false;
					}
				}
			}
			else if(this.type == IfDisabledCardLayer.TYPE.TableCard)
			{
				var stats = (this.card as Creature).GetActiveStats() as CreatureStats;
				hide = (!stats.exhausted) ?? false;
			}
			this.disableOverlay.Hide(hide);
			yield return new WaitForFixedUpdate();
		}
	}

	public void HideDisableOverlay(bool hide)
	{
		this.disableOverlay.Hide(hide);
	}
}
