/*
 * Zoomed view of a booster pack: assigning BoosterProduct picks the material by alliance, and
 * Start writes the pack contents into txtContents before the base Start.
 */
using UnityEngine;
using GarbeRio.Extraordinaries.Server;

public class IfZoomedBooster : IfZoomedObject
{
    public BoosterProduct BoosterProduct
    {
        get { return boosterProduct; }
        set
        {
            boosterProduct = value;

            // Any alliance other than these two strings leaves the current material.
            if (boosterProduct.alliance == "primal")
                renderer.material = primalMat;
            else if (boosterProduct.alliance == "dominion")
                renderer.material = dominionMat;
        }
    }

    private BoosterProduct boosterProduct;
    public SpriteText txtContents;
    public Material primalMat, dominionMat;

    protected override void Start()
    {
        // The text is built only if BoosterProduct was set before Start; for rare 1, uncommon 3,
        // common 10 it reads "1 rare", "3 uncommons", "10 commons" on three lines.
        if (boosterProduct != null)
        {
            txtContents.Text = boosterProduct.rare + " rare\n" +
                               boosterProduct.uncommon + " uncommons\n" +
                               boosterProduct.common + " commons";

            // The elite line appears only for a positive numerator.
            if (boosterProduct.eliteChanceNumerator > 0)
                txtContents.Text += "\nAn elite card in " + boosterProduct.eliteChanceNumerator + " out of " + boosterProduct.eliteChanceDenominator + " packs";
        }

        TextureManager tm = TextureManager.Instance;
        tm.LoadTextureForMaterial(primalMat);
        tm.LoadTextureForMaterial(dominionMat);

        base.Start();
    }
}
