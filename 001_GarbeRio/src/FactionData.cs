/*
 * Holds one selectable faction: its hero id, display name, description, faction value and menu
 * position. The four-argument constructor sets everything except Position, which stays a zero
 * vector until the selection menu assigns it. The empty constructor leaves every field at its
 * default.
 */
using GarbeRio.GameEngine;
using UnityEngine;

public class FactionData
{
    public FactionData() { }
    public FactionData(int heroId, string name, string description, GameConstants.Faction faction)
    {
        this.heroId = heroId;
        this.name = name;
        this.description = description;
        this.faction = faction;
    }

    private int heroId;
    public int HeroId {
        get { return heroId; }
        set { heroId = value; }
    }

    private string name;
    public string Name {
        get { return name; }
        set { name = value; }
    }

    private string description;
    public string Description {
        get { return description; }
        set { description = value; }
    }

    private Vector3 position;
    public Vector3 Position {
        get { return position; }
        set { position = value; }
    }

    private GameConstants.Faction faction;
    public GameConstants.Faction Faction {
        get { return faction; }
        set { faction = value; }
    }
}
