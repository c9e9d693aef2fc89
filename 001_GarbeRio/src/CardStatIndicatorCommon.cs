/*
 * Keeps a card's strength, loyalty, resource and faction sprites in step with the Card held by the
 * parent's IfCard. Start gathers the child sprites, then Init shapes the overlay once by card kind
 * and destroys the sprites that kind lacks. FixedUpdate then refreshes the overlay each physics
 * step during the main game, outside fights. Loyalty is shown as a fan of cloned sprites.
 */
using System;
using GarbeRio.GameEngine;
using UnityEngine;

public class CardStatIndicatorCommon : MonoBehaviour
{
	/// <summary>
	/// Set in degrees in the inspector; Init converts it to radians in place, so Init must run only
	/// once.
	/// </summary>
	public float loyaltySeparationAngle = 20.0f;

	protected PackedSprite strengthSprite;

	protected PackedSprite loyaltySprite;

	protected PackedSprite resourceSprite;

	protected PackedSprite factionSprite;

	protected bool indicatorsExist;

	protected Card card;

	protected int loyaltyCost;

	protected System.Collections.ArrayList loyaltyIndicators = new System.Collections.ArrayList();

	private void Start()
	{
		// The card is read from the parent object, so the overlay must sit under a card that
		// already has IfCard by the time Start runs.
		this.card = this.transform.parent.gameObject.GetComponent<IfCard>().Card;
		this.strengthSprite = this.transform.FindChild("Strength").gameObject.GetComponent<PackedSprite>();
		this.resourceSprite = this.transform.FindChild("Resource").gameObject.GetComponent<PackedSprite>();
		this.loyaltySprite = this.transform.FindChild("Loyalty").gameObject.GetComponent<PackedSprite>();
		this.factionSprite = this.transform.FindChild("Faction").gameObject.GetComponent<PackedSprite>();
		this.Init();
	}

	protected virtual void Init()
	{
		this.loyaltySeparationAngle *= 0.01745329f;
		if(this.card is Creature)
		{
			var creature = this.card as Creature;
			CreatureStats stats = creature.GetActiveStats() as CreatureStats;
			var str = stats.strength ?? -1;
			// Frames are zero-based: strength 4 selects frame 3.
			this.strengthSprite.PlayAnim(0, str - 1);
			this.strengthSprite.PauseAnim();
			this.strengthSprite.Hide(false);
		}
		
		if(this.card is Spell)
		{
			// Detaching first takes the sprite out of the hierarchy at once, because Destroy only
			// acts at the end of the frame.
			this.strengthSprite.gameObject.transform.parent = null;
			GameObject.Destroy(this.strengthSprite.gameObject);
		}
		if(this.card is Hero)
		{
			this.loyaltySprite.gameObject.transform.parent = null;
			GameObject.Destroy(this.loyaltySprite.gameObject);
			this.resourceSprite.gameObject.transform.parent = null;
			GameObject.Destroy(this.resourceSprite.gameObject);
			this.strengthSprite.gameObject.transform.parent = null;
			GameObject.Destroy(this.strengthSprite.gameObject);
			this.factionSprite.PlayAnim(0, (int)(this.card.Faction - 1));
			this.factionSprite.PauseAnim();
			this.factionSprite.Hide(false);
		}
		else
		{
			this.UpdateLoyalty();
			this.factionSprite.gameObject.transform.parent = null;
			GameObject.Destroy(this.factionSprite.gameObject);
			this.resourceSprite.PlayAnim(0, (this.card.ResourceCost - 1));
			this.resourceSprite.PauseAnim();
		}
		try
		{
			// Outside a UIListItemContainer this throws, and the empty catch lets Init finish.
			var list = this.transform.parent.parent.GetComponent<UIListItemContainer>();
			list.ScanChildren();
		}
		catch{}
		this.FixedUpdate();
	}

	private void FixedUpdate()
	{
		// Heroes are skipped because Init destroyed their strength and loyalty sprites.
		if(StateMachine.currentState == STATES.MainGame && !MainGameUIController.Instance.OngoingFight && !MainGameUIController.Instance.dontUpdate && !(this.card is Hero))
		{
			this.Refresh();
		}
	}

	public virtual void Refresh()
	{
		this.UpdateLoyalty();
		this.UpdateStrength();
	}

	protected void CreateLoyaltyIndicators()
	{
		if(!this.indicatorsExist)
		{
			Vector3 localPos = this.loyaltySprite.transform.localPosition;
			Vector2 pos = new Vector2(localPos.x, localPos.y);
			var l = pos.magnitude;
			this.loyaltyIndicators.Add(this.loyaltySprite);
			// Each clone steps on from the previous one. With a separation of 20° and the sprite
			// straight above the centre, unit (0,1) has angle 90°. 70° gives step (-0.342, 0.940),
			// and the sum normalises to (-0.174, 0.985). Scaled back to radius l, that is about
			// 10° further round.
			for(var i = 1; i < this.card.LoyaltyCost; i++)
			{
				pos.Normalize();
				var angle = Mathf.Asin(pos.y / pos.magnitude);
				angle -= this.loyaltySeparationAngle;
				var x = -Mathf.Cos(angle);
				var y = Mathf.Sin(angle);
				var newLoyaltyIndicator = GameObject.Instantiate(this.loyaltySprite.gameObject) as GameObject;
				newLoyaltyIndicator.transform.parent = this.transform;
				pos.x += x;
				pos.y += y;
				pos.Normalize();
				pos *= l;
				localPos.x = pos.x;
				localPos.y = pos.y;
				newLoyaltyIndicator.transform.localPosition = localPos;
				this.loyaltyIndicators.Add(newLoyaltyIndicator.GetComponent<PackedSprite>());
			}
		}
		this.indicatorsExist = true;
	}

	protected virtual void UpdateLoyaltyIndicators()
	{
		if(!this.indicatorsExist)
		{
			this.CreateLoyaltyIndicators();
		}
		// Example: LoyaltyCost 3 and a computed cost of 1 enable indicator 0 and disable 1 and 2.
		for(var i = 0; i < this.card.LoyaltyCost; i++)
		{
			if(this.loyaltyCost > i)
			{
				(this.loyaltyIndicators[i] as PackedSprite).PlayAnim("enabled", (int)this.card.Faction - 1);
				(this.loyaltyIndicators[i] as PackedSprite).PauseAnim();
			}
			else
			{
				(this.loyaltyIndicators[i] as PackedSprite).PlayAnim("disabled", (int)this.card.Faction - 1);
				(this.loyaltyIndicators[i] as PackedSprite).PauseAnim();
			}
		}
	}

	protected virtual void UpdateLoyalty()
	{
		if(this.card == null)
		{
			return;
		}
		// Computed by Customization for the owner in the current game, not taken from
		// card.LoyaltyCost.
		this.loyaltyCost = Customization.CalculateLoyaltyCost(Game.Instance, card, this.card.Owner);
		this.UpdateLoyaltyIndicators();
	}

	protected virtual void UpdateStrength()
	{
		if(this.card == null || !(this.card is Creature))
		{
			return;
		}
		var creature = this.card as Creature;
		CreatureStats stats = creature.GetActiveStats() as CreatureStats;
		var str = stats.strength ?? -1;
		this.strengthSprite.PlayAnim(0, str - 1);
		this.strengthSprite.PauseAnim();
	}
}
