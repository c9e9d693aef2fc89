/*
 * Zoomed view of one card. Assigning Card builds the full card sprite under fadeParent; Start then
 * fills name, description, strength, ability cost and text and the resource cost, and shows
 * loyalty and hero faction icons. FadeIn and FadeOut tween those texts and icons, with the name
 * tinted by rarity, then let IfZoomedObject fade the object itself and fadeParent. Card must be
 * assigned before Start runs, since Start reads it without a null check.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class IfZoomedCard : IfZoomedObject
{
    private Card card;

    public Card Card
    {
        get { return card; }
        set 
        {
            card = value; 
            
            // Create the picture of the card
            GameObject cardSprite = CardToPrefab.GetFullCardSprite(card);
            // Placing the picture under fadeParent at its origin lets it fade along with
            // fadeParent.
            cardSprite.transform.parent = fadeParent;
            cardSprite.transform.localPosition = Vector3.zero;
        }
    }

    public SpriteText txtName, txtAbilityDescription, txtDescription, txtStrength, txtCost;
    public GameObject spriteLoyaltyCostHolder;
    public PackedSprite heroFactionIcon, spriteLoyaltyCost1, spriteLoyaltyCost2, spriteLoyaltyCost3, spriteStrengthBg;
    private GameObject cardPicture;
    /// <summary>
    /// Holds the three loyalty sprites by index so Start can show the first LoyaltyCost of them; it
    /// is filled in Awake because a field initializer cannot read other instance fields.
    /// </summary>
    private PackedSprite[] loyaltyCosts = new PackedSprite[3];
    /// <summary>
    /// Rarity tints for the card name, chosen by GetRarityColor.
    /// </summary>
    private Color COLOR_RARE = new Color(18.0f/255.0f, 109.0f/255.0f, 180.0f/255.0f, 1),
                  COLOR_UNCOMMON = new Color(9.0f/255.0f, 134.0f/255.0f, 30.0f/255.0f, 1),
                  COLOR_COMMON = new Color(80.0f/255.0f, 80.0f/255.0f, 80.0f/255.0f, 1),
                  COLOR_DEFAULT = Color.black;

    void Awake()
    {
        loyaltyCosts[0] = spriteLoyaltyCost1;
        loyaltyCosts[1] = spriteLoyaltyCost2;
        loyaltyCosts[2] = spriteLoyaltyCost3;
    }

    protected override void Start()
    {
        if (card.Name != null)
        {
            txtName.Text = card.Name;
        }
        else
        {
            Debug.LogWarning("Card name not found.");
        }
        
        if (card.Description != null)
        {
            txtDescription.Text = card.Description;
        }
        else
        {
            Debug.LogWarning("Card description not found.");
        }
        
        // Only creatures show strength and its background; other cards hide both.
        if (card is Creature)
        {
            Creature c = card as Creature;
            
            if (c.SpecialFeatureDescription != null)
            {
                txtAbilityDescription.Text += c.SpecialFeatureDescription + "\n";
            }

            txtStrength.Text = (c.GetPersistentStats() as CreatureStats).strength.ToString();
            spriteStrengthBg.Hide(false);
        }
        else
        {            
            txtStrength.Hide(true);
            spriteStrengthBg.Hide(true);
        }

		// Ability text is rebuilt from empty: resource cost marked with #, domination cost with @,
		// then a colon, then the descriptions. For resource 2 and domination 1 the prefix is "2#
		// 1@ : ". Spells get no cost prefix.
		txtAbilityDescription.Text = string.Empty;
		if (card.Ability != null && !(card is Spell))
		{
			bool appendColon = false;
			if (card.Ability.resourceCost > 0)
			{
				txtAbilityDescription.Text = card.Ability.resourceCost + "# ";
				appendColon = true;
			}

			if (card.Ability.dominationCost > 0)
			{
				txtAbilityDescription.Text += card.Ability.dominationCost + "@ ";
				appendColon = true;
			}

			if (appendColon)
			{
				txtAbilityDescription.Text += ": ";
			}
		}
		txtAbilityDescription.Text += card.GetAbilityDescriptions();

        // One icon per loyalty point; the animation frame picks the faction, Faction 1 showing
        // frame 0, and PauseAnim holds that frame.
        for (int i = 0; i < card.LoyaltyCost; i ++)
        {
            loyaltyCosts[i].PlayAnim(0, (int)card.Faction - 1);
            loyaltyCosts[i].PauseAnim();
            loyaltyCosts[i].Hide(false);
        }

        PositionLoyaltyCosts();

        if (card is Hero)
        {
            heroFactionIcon.PlayAnim(0, (int)card.Faction - 1);
            heroFactionIcon.PauseAnim();
            heroFactionIcon.Hide(false);
            txtCost.Text = string.Empty;
        }
        else
        {
            txtCost.Text = card.ResourceCost.ToString();
        }
    }

    /// <summary>
    /// Centers the shown icons using the third icon's x as spacing: one icon sits at zero, two sit
    /// at minus and plus half of it. For example, a third icon at x 0.6 puts two icons at -0.3 and
    /// 0.3. Three icons keep their scene positions.
    /// </summary>
    private void PositionLoyaltyCosts()
    {
        float xOffset = loyaltyCosts[2].transform.localPosition.x;

        if (card.LoyaltyCost == 1)
        {
            loyaltyCosts[0].transform.localPosition = Vector3.zero;
        }
        else if (card.LoyaltyCost == 2)
        {
            loyaltyCosts[0].transform.localPosition = new Vector3(-xOffset / 2, 0, 0);
            loyaltyCosts[1].transform.localPosition = new Vector3(xOffset / 2, 0, 0);
        }        
    }

    /// <summary>
    /// Rarity 1, 2 and 3 map to common, uncommon and rare; any other value gives black.
    /// </summary>
    Color GetRarityColor()
    {
        switch(card.Rarity)
        {
            case 1: return COLOR_COMMON;
            case 2: return COLOR_UNCOMMON;
            case 3: return COLOR_RARE;
            default: return COLOR_DEFAULT;
        }
    }

    /// <summary>
    /// Texts tween from clear to their final colors and icons fade in, before the base class fades
    /// the object and fadeParent.
    /// </summary>
    public override void FadeIn(float time)
    {
        iTweenHelper.TweenToColor(txtName.gameObject, Color.clear, GetRarityColor(), time, 0, true);
        iTweenHelper.TweenToColor(txtDescription.gameObject, Color.clear, Color.black, time, 0, true);
        iTweenHelper.TweenToColor(txtAbilityDescription.gameObject, Color.clear, Color.black, time, 0, true);

        iTweenHelper.FadeInGameObject(txtStrength.gameObject, time, 0, 1, true);
        iTweenHelper.FadeInGameObject(txtCost.gameObject, time, 0, 1, true);
        iTweenHelper.FadeInGameObject(spriteLoyaltyCostHolder, time, 0, 1, true);
        iTweenHelper.FadeInGameObject(spriteStrengthBg.gameObject, time, 0, 1, true);
        iTweenHelper.FadeInGameObject(heroFactionIcon.gameObject, time, 0, 1, true);

        base.FadeIn(time);
    }

    /// <summary>
    /// Mirrors FadeIn; the base call also schedules the fade-out completion callback.
    /// </summary>
    public override void FadeOut(float time)
    {
        iTweenHelper.TweenToColor(txtName.gameObject, GetRarityColor(), Color.clear, time, 0, true);
        iTweenHelper.TweenToColor(txtDescription.gameObject, Color.black, Color.clear, time, 0, true);
        iTweenHelper.TweenToColor(txtAbilityDescription.gameObject, Color.black, Color.clear, time, 0, true);

        iTweenHelper.FadeOutGameObject(txtStrength.gameObject, time, 0, 0, true);
        iTweenHelper.FadeOutGameObject(txtCost.gameObject, time, 0, 0, true);
        iTweenHelper.FadeOutGameObject(spriteLoyaltyCostHolder, time, 0, 0, true);
        iTweenHelper.FadeOutGameObject(spriteStrengthBg.gameObject, time, 0, 0, true);
        iTweenHelper.FadeOutGameObject(heroFactionIcon.gameObject, time, 0, 0, true);

        base.FadeOut(time);
    }
}
