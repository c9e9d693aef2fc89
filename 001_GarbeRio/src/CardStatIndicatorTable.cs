/*
 * Extends the stat overlay for cards on the table with a health delta sprite and optional
 * fast-attack, slow-attack and toughness icons. Awake finds these children before the base Start
 * runs, and Init draws health before the base setup. Each Refresh redraws loyalty, strength,
 * health and icons in that order. Loyalty here shows every indicator as enabled rather than using
 * a computed cost.
 */
using GarbeRio.GameEngine;
using UnityEngine;

public class CardStatIndicatorTable : CardStatIndicatorCommon
{
	protected PackedSprite healthSprite;

	protected PackedSprite fastAttackSprite;

	protected PackedSprite slowAttackSprite;

	protected PackedSprite toughnessSprite;

	private bool dontUpdateLoyalty;

	private Vector3 toughnessOrigPos;

	private void Awake()
	{
		this.healthSprite = this.transform.FindChild("Health").gameObject.GetComponent<PackedSprite>();
		// FindChild returns null for a missing child, so .gameObject throws and the field stays
		// null; later code checks each optional icon for null.
		try
		{
			this.fastAttackSprite = this.transform.FindChild("FastAttack").gameObject.GetComponent<PackedSprite>();
		}
		catch
		{
		}
		try
		{
			this.slowAttackSprite = this.transform.FindChild("SlowAttack").gameObject.GetComponent<PackedSprite>();
		}
		catch
		{
		}
		try
		{
			this.toughnessSprite = this.transform.FindChild("Toughness").gameObject.GetComponent<PackedSprite>();
		}
		catch
		{
		}
		if(this.fastAttackSprite != null)
		{
			this.fastAttackSprite.Hide(true);
		}
		if(this.slowAttackSprite != null)
		{
			this.slowAttackSprite.Hide(true);
		}
		if(this.toughnessSprite != null)
		{
			this.toughnessSprite.Hide(true);
			// Saved so UpdateIcons offsets from a fixed origin instead of adding to the last
			// offset.
			this.toughnessOrigPos = this.toughnessSprite.transform.localPosition;
		}
	}

	protected override void Init()
	{
		this.UpdateHealthSprite();
		base.Init();
	}

	public void UpdateHealthSprite()
	{
		if(!(this.card is Creature))
		{
			this.healthSprite.Hide(true);
			return;
		}
		var creature = this.card as Creature;
		CreatureStats stats = creature.GetActiveStats() as CreatureStats;
		// Example: stamina 5 with 7 damage gives hp -2, which plays "Health lost" at frame 1; hp 0
		// hides the sprite.
		var hp = stats.stamina.Value - stats.damageTaken.Value;
		var anim = (hp < 0) ? "Health lost" : "Health gained";
		var val = Mathf.Abs(hp);
		if(val == 0)
		{
			this.healthSprite.Hide(true);
		}
		else
		{
			this.healthSprite.PlayAnim(anim, val - 1);
			this.healthSprite.PauseAnim();
			this.healthSprite.Hide(false);
		}
	}

	public void UpdateIcons()
	{
		var on = true;
		var creature = this.card as Creature;
		// Only creatures have these stats; any other card keeps the icons Awake hid.
		if(creature == null)
		{
			return;
		}
		var stats = creature.GetActiveStats() as CreatureStats;
		if(this.fastAttackSprite != null)
		{
			// Comparing the nullable flags with true treats null as off.
			if(stats.actsFirstWhenAttacking == on || stats.actsFirstWhenDefending == on)
			{
				this.fastAttackSprite.Hide(false);
			}
			else
			{
				this.fastAttackSprite.Hide(true);
			}
		}
		if(this.slowAttackSprite != null)
		{
			if(stats.actsLastWhenAttacking == on || stats.actsLastWhenDefending == on)
			{
				this.slowAttackSprite.Hide(false);
			}
			else
			{
				this.slowAttackSprite.Hide(true);
			}
		}
		if(this.toughnessSprite != null)
		{
			if((stats.toughness != null) && (stats.toughness > 0))
			{
				this.toughnessSprite.Hide(false);
			}
			else
			{
				this.toughnessSprite.Hide(true);
			}
		}
		var xOffset = 0.0f;
		if(!this.healthSprite.IsHidden())
		{
			// A visible health sprite pushes the toughness icon right by half its width.
			xOffset = this.healthSprite.width / 2;
		}
		if(this.toughnessSprite != null)
		{
			this.toughnessSprite.transform.localPosition = this.toughnessOrigPos + new Vector3(xOffset, 0, 0);
		}
	}

	public override void Refresh()
	{
		base.Refresh();
		this.UpdateHealthSprite();
		this.UpdateIcons();
	}

	protected override void UpdateLoyalty()
	{
		// Unlike the base, no cost is computed, so all LoyaltyCost indicators show enabled.
		if(!(this.indicatorsExist && this.dontUpdateLoyalty))
		{
			this.CreateLoyaltyIndicators();
			for(var i = 0; i < this.card.LoyaltyCost; i++)
			{
				(this.loyaltyIndicators[i] as PackedSprite).PlayAnim("enabled", (int)this.card.Faction - 1);
				(this.loyaltyIndicators[i] as PackedSprite).PauseAnim();
			}
		}
	}
}
