/*
 * Shows one leaderboard row. Awake loads textures for the Button and SilverLine children, and
 * Initialize writes the rank, name and points into the three text fields.
 */
using UnityEngine;

public class LeaderboardListItem : MonoBehaviour
{
    public SpriteText PlayerNameSpriteText;
    public SpriteText PlayerRankSpriteText;
    public SpriteText PlayerPointsSpriteText;

    void Awake()
    {
        TextureManager texManager = TextureManager.Instance;
        
        var button = transform.FindChild("Button");
        texManager.LoadTextureForGameObject(button.gameObject);

        var line = transform.FindChild("SilverLine");
        texManager.LoadTextureForGameObject(line.gameObject);
    }

    public void Initialize(int rank, string name, int points)
    {
        SetRank(rank);
        SetPlayerName(name);
        SetPoints(points);
    }
    
    public void SetPlayerName(string name)
    {
        PlayerNameSpriteText.Text = name;
    }

    public void SetRank(int rank)
    {
        // Adding the number to an empty string turns it into text, so 7 becomes "7".
        PlayerRankSpriteText.Text = string.Empty + rank;
    }

    public void SetPoints(int points)
    {
        // The points are shown with a suffix, so 1500 becomes "1500 Points".
        PlayerPointsSpriteText.Text = points + " Points";
    }
}
