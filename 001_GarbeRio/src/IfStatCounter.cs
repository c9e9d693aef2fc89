/*
 * Keeps a NumberDisplay on the same object showing one player's stat: resources, domination, or
 * the size of their deck, graveyard or hand. Start gets the display and, for resources and
 * domination, subscribes to the Customization effect events. Every kind waits for
 * Game.GameStarting, where FinishInit decides which player to follow, sets the starting number
 * and, for card counts, subscribes to that player's CardCountChanged. Each later update reads the
 * value again from the player rather than from the event's arguments and passes it to ChangeTo.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class IfStatCounter : MonoBehaviour
{
    /// <summary>
    /// FIXED keeps fixedWhoseStat as set on the component; LOCAL and REMOTE overwrite it in
    /// FinishInit with the local player's ID or the opposing player's ID.
    /// </summary>
    public enum SelectionType
    {
        FIXED,
        LOCAL,
        REMOTE,
    }

    public enum STATS
    {
        RESOURCES, DOMINATION, DECK, GRAVEYARD, HAND
    }

    /// <summary>
    /// Stays null until Start runs, which lets OnEnable tell the first enable, before Start, apart
    /// from later re-enables.
    /// </summary>
    NumberDisplay number;
    public SelectionType playerType;
    public Player.PLAYER_ID fixedWhoseStat;
    public STATS statType;

    void Start()
    {
        number = gameObject.GetComponent<NumberDisplay>();

        // Only the two player-stat kinds listen to effect events; card-count kinds are updated
        // through CardCountChanged, which FinishInit subscribes once the player is known.
        if (statType == STATS.RESOURCES || statType == STATS.DOMINATION)
        {
            RegisterEventHandlers();
        }

        // FinishInit needs the game's players, so it is deferred to GameStarting instead of
        // running here.
        Game.Instance.GameStarting += FinishInit;
    }

    public void RegisterEventHandlers()
    {
        Customization.PlayerReceivedEffectFromNodeEvent += HandlePlayerEffectFromNode;
        Customization.PlayerReceivedEffectFromCreatureEvent += HandlePlayerEffectFromCreature;
        Customization.PlayerReceivedEffectFromSpellEvent += HandlePlayerEffectFromSpell;
        Customization.PlayerReceivedEffectEvent += HandlePlayerReceivedEffectEvent;
    }

    void OnEnable()
    {
        // Puts back the handlers OnDisable removed; the first time, Start registers them.
        if (number != null && (statType == STATS.RESOURCES || statType == STATS.DOMINATION))
            RegisterEventHandlers();
    }

    void OnDisable()
    {
        Customization.PlayerReceivedEffectFromNodeEvent -= HandlePlayerEffectFromNode;
        Customization.PlayerReceivedEffectFromCreatureEvent -= HandlePlayerEffectFromCreature;
        Customization.PlayerReceivedEffectFromSpellEvent -= HandlePlayerEffectFromSpell;
        Customization.PlayerReceivedEffectEvent -= HandlePlayerReceivedEffectEvent;
        
        // The null check lets the component be disabled even when no Game instance exists.
        if ( Game.Instance != null )
            Game.Instance.GameStarting -= FinishInit;
    }

    void FinishInit()
    {
        if (playerType == SelectionType.LOCAL)
        {
            fixedWhoseStat = Game.Instance.LocalPlayerID;

            SFX soundToPlay = SFX.None;
            if (statType == STATS.RESOURCES)
                soundToPlay = SFX.GainResources;
            else if (statType == STATS.DOMINATION)
                soundToPlay = SFX.GainDominance;
            // Only the local player's resources or domination get a sound, played only when the
            // value passed to the delegate is above zero.
            if (soundToPlay != SFX.None)
                number.SetChangeNotifyDelegate(x => { if (x > 0) AudioManager.Instance.PlaySfx(soundToPlay); });
        }
        else if (playerType == SelectionType.REMOTE)
        {
            fixedWhoseStat = Game.Instance.OpposingPlayer.PlayerID;
        }

        // The stats object is cast with as, and a null resources or domination value is shown as
        // 0.
        PlayerStats playerStats = Game.Instance.PlayerWithID(fixedWhoseStat).GetPlayerStats() as PlayerStats;

        switch (statType)
        {
            case STATS.DOMINATION: number.SetNumber(playerStats.domination ?? 0); break;
            case STATS.RESOURCES: number.SetNumber(playerStats.resources ?? 0); break;
            // Card-count kinds show the current size at once, then follow that player's
            // CardCountChanged.
            case STATS.DECK: number.SetNumber(Game.Instance.PlayerWithID(fixedWhoseStat).DeckSize); Game.Instance.PlayerWithID(fixedWhoseStat).CardCountChanged += HandleCardCountChanged; break;
            case STATS.GRAVEYARD: number.SetNumber(Game.Instance.PlayerWithID(fixedWhoseStat).GraveyardSize); Game.Instance.PlayerWithID(fixedWhoseStat).CardCountChanged += HandleCardCountChanged; break;
            case STATS.HAND: number.SetNumber(Game.Instance.PlayerWithID(fixedWhoseStat).HandSize); Game.Instance.PlayerWithID(fixedWhoseStat).CardCountChanged += HandleCardCountChanged; break;
        }
    }

    /// <summary>
    /// Does not check which count changed; it reads again the one this counter shows, so any card
    /// move refreshes it.
    /// </summary>
    void HandleCardCountChanged()
    {
        Player p = Game.Instance.PlayerWithID(fixedWhoseStat);

        switch (statType)
        {
            case STATS.DECK: number.ChangeTo(p.DeckSize); break;
            case STATS.GRAVEYARD: number.ChangeTo(p.GraveyardSize); break;
            case STATS.HAND: number.ChangeTo(p.HandSize); break;
        }
    }

    /// <summary>
    /// Reached only for resources or domination, the kinds that register effect handlers; the total
    /// comes from the player's current stats, not from the effect.
    /// </summary>
    void HandlePlayerEffectCommon(Player player, PlayerEffect pe)
    {
        int amount = 0;

        if (statType == STATS.RESOURCES)
            amount = (player.GetPlayerStats() as PlayerStats).resources ?? 0;
        else if (statType == STATS.DOMINATION)
            amount = (player.GetPlayerStats() as PlayerStats).domination ?? 0;

        number.ChangeTo(amount);
    }

    void HandlePlayerEffectFromCreature(Player player, PlayerEffect pe, Creature critter)
    {
        // Effects on any other player are ignored.
        if (player.PlayerID != fixedWhoseStat)
            return;

        HandlePlayerEffectCommon(player, pe);
    }

    void HandlePlayerEffectFromNode(Player player, PlayerEffect pe, Node node)
    {
        if (player.PlayerID != fixedWhoseStat)
            return;

        HandlePlayerEffectCommon(player, pe);
    }

    /// <summary>
    /// Spell and payload-less effects go through the node handler with nulls so they share its
    /// player-ID filter.
    /// </summary>
    void HandlePlayerEffectFromSpell(Player player, PlayerEffect pe, Spell spell)
    {
        HandlePlayerEffectFromNode(player, pe, null);
    }

    void HandlePlayerReceivedEffectEvent(Player player)
    {
        HandlePlayerEffectFromNode(player, null, null);
    }
}
