/*
 * Runs the main match screen of a card game. It holds the current interaction mode, the selected
 * card and any card whose ability still needs a target or a sacrifice. It turns taps on cards,
 * nodes, hero names and bar buttons into calls on PlayController. Game, ability and fight events
 * subscribed in Start move it into targeting, turn, fight and game-over modes. Every mode change
 * goes through the UIMode setter, which records the previous mode, shows a prompt and raises the
 * static UIModeChanged event. Networked games run a self-rescheduling one-second timer for idle
 * and turn limits, and local AI games poll the AI opponent from a coroutine until its turn ends.
 */
using UnityEngine;
using System.Collections;
using System;
using Object = UnityEngine.Object;

using GarbeRio.GameEngine;
using GarbeRio.Extraordinaries.Server;

/// <summary>
/// Other components reach the one scene copy through the Instance property, which finds it by tag
/// rather than by a reference set in the editor.
/// </summary>
public class MainGameUIController : MonoBehaviour
{
    /// <summary>
    /// Used to find the mini card for a card ID during fights and ability activations, and told to
    /// ExecuteDelayed whenever OngoingFight is assigned.
    /// </summary>
    public GridTest grid;

    public CreatureInspector creatureInspector;

    public delegate bool SelectionHandler(GameObject card, bool selected);

    /// <summary>
    /// Listeners receive the new mode first and the mode it replaced second.
    /// </summary>
    public delegate void UIModeChangedHandler(UI_MODE newMode, UI_MODE oldMode);

    public UIButton musicToggleButton, soundToggleButton;

    public UIButton endturnButton;

    /// <summary>
    /// The attacker shakes by the full amount and the defender by half, so the default of (0.1,
    /// 0.1, 0) gives the defender (0.05, 0.05, 0).
    /// </summary>
    public Vector3 shakeAmount = new Vector3(0.1f, 0.1f, 0);

    public GameObject playerBar, opponentBar;

    public IfGameOverScreen gameOverScreen;

    public TimeOutView timeOutview;

    public UIButton graveyardButton, opponentGraveyardButton;

    // Track how long graveyard button is held down for
    private float graveyardPress = 0.0f;

    /// <summary>
    /// While false, SelectCard still resets the idle timer but ignores the tap itself.
    /// </summary>
    private bool allowCardSelection = true;

    /// <summary>
    /// Static, so it is cleared in OnDestroy to drop subscribers that would otherwise outlive this
    /// component.
    /// </summary>
    public static event MainGameUIController.UIModeChangedHandler UIModeChanged;

    /// <summary>
    /// Starts with an empty delegate so the SelectedIfCard setter can raise it without a null
    /// check.
    /// </summary>
    public event Action<IfCard> SelectedCardChangedEvent = delegate { };

    public UIPanel pauseMenu;

    /// <summary>
    /// Besides tracking the menu, this blocks AI moves through AllowAIMove while the pause menu is
    /// shown.
    /// </summary>
    private bool isPauseMenuOpen = false;

    /// <summary>
    /// Found by tag in Start; the UIMode setter and the timers write prompts and warnings through
    /// it.
    /// </summary>
    private MessageBar mainNotifier;

    //Current Interaction Mode (Main Field mode)

    public enum UI_MODE
    {
        NORMAL, 
        CARD_INSPECT, 
        ZOOMED_CARD_VIEW, 
        UNIT_MOVE, 
        UNIT_DEPLOY, 
        HERO_SELECTION, 
        ENEMY_HERO_SELECTION, 
        ENEMY_CREATURE_SELECTION, 
        FRIENDLY_CREATURE_SELECTION, 
        ANY_CREATURE_SELECTION, 
        ADJACENT_ENEMY_SELECTION, 
        ADJACENT_FRIENDLY_SELECTION, 
        SACRIFICE_SELECTION, 
        NEUTRAL_NODE_SELECTION, 
        ANY_NODE_SELECTION,
        /// <summary>
        /// TurnChangedHandler sets LOCAL_TURN and then NORMAL straight away, so listeners see the
        /// turn start as a transition before the normal state.
        /// </summary>
        LOCAL_TURN,
        OPPONENTS_TURN,
        GAME_OVER
    }

    /// <summary>
    /// Written only by the UIMode setter, and starts as NORMAL because that is the first enum
    /// value.
    /// </summary>
    private UI_MODE uiMode;

    /// <summary>
    /// Only updated when the mode actually changes, so reassigning the current mode keeps the
    /// earlier history for ReturnToPreviousMode.
    /// </summary>
    private UI_MODE oldMode;

    //(A card chosen to be a target for spells that require a targeted card)
    private GarbeRio.GameEngine.Card abilityCard;

    private bool ongoingFight;

    private DateTime localTurnStartTime;  //Time at which local player began his turn

    /// <summary>
    /// Subtracted from the current time to get idle seconds; reset on turn changes, on each
    /// ResetIdleTimer call and while it is not the local turn.
    /// </summary>
    private DateTime previousActionTime;  //Time since local player last performed an action

    public DateTime LocalTurnStartTime
    {
        get { return localTurnStartTime; }
        set { localTurnStartTime = value; }
    }

    public GarbeRio.GameEngine.Card AbilityCard
    {
        get { return abilityCard; }
    }

    //(Current card selected)
    private IfCard selectedIfCard;

    private SelectionHandler cardSelector;

    /// <summary>
    /// Set by ShowZoomedViewOf and by AbilityActivatedHandler for an opponent's spell, and exposed
    /// read-only through ZoomedCard.
    /// </summary>
    private GarbeRio.GameEngine.Card zoomedCard;

    private static MainGameUIController _instance;

    /// <summary>
    /// Set true when an AI turn begins and between AI moves, and set false just before each AI move
    /// is made.
    /// </summary>
    public bool dontUpdate = false;

    /// <summary>
    /// Searches by tag only while no instance is cached, and returns null when no tagged object
    /// exists; the cached value stays until Release.
    /// </summary>
    public static MainGameUIController Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainGameUIController");
                if (go != null)
                {
                    _instance = go.GetComponent<MainGameUIController>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Drops the cached instance so the next Instance access searches the scene again.
    /// </summary>
    public static void Release()
    {
        _instance = null;
    }

    /// <summary>
    /// Subscribes as a non-AI caller, so the game-over handler is included; the timeout timer only
    /// runs in networked games.
    /// </summary>
    private void Start()
    {
        RegisterEventHandlers(false);

        if (Game.Instance.Type != Game.GameType.LOCAL_HOTSEAT && Game.Instance.Type != Game.GameType.LOCAL_AI)
        {
            localTurnStartTime = DateTime.Now;
            previousActionTime = DateTime.Now;
            // The first tick comes after one second, and TimeoutTimerElapsed then reschedules
            // itself each second until OnDisable cancels it.
            Invoke("TimeoutTimerElapsed", 1.0f);
        }

        mainNotifier = GameObject.FindWithTag("MainGameNotifier").GetComponent<MessageBar>();

        // Both graveyard buttons share one input delegate, and their Data strings tell
        // BarGraveyardInput which side was pressed.
        graveyardButton.SetInputDelegate(BarGraveyardInput);
        graveyardButton.Data = "player";
        opponentGraveyardButton.SetInputDelegate(BarGraveyardInput);
        opponentGraveyardButton.Data = "opponent";
    }

    /// <summary>
    /// With AI true, every event except GameOverEvent is subscribed; AImovePoller calls it that way
    /// before each AI move.
    /// </summary>
    public void RegisterEventHandlers(bool AI) {
        Ability.TargetingRequiredEvent += this.AbilityTargetingHandler;
        Ability.SacrificeRequiredEvent += this.SacrificeTargetingHandler;
        if (!AI) {
            Game.Instance.GameOverEvent += this.GameOver;
        }
        Game.Instance.TurnChangedEvent += this.TurnChangedHandler;
        Game.Instance.GameStarting += this.GameStartHandler;
        Ability.AbilityActivated += this.AbilityActivatedHandler;
        Customization.FightEvent += HandleFightEvent;
        Customization.UnitMovedToNode += this.HandleUnitMovedToNode;
        PlayController.Instance.FightStartingEvent += HandleFightStartingEvent;
        MessageReplyHandler.DesyncronizedEvent += Desyncronized;
    }

    /// <summary>
    /// Mirrors RegisterEventHandlers, so the same AI flag must be passed to remove the same set of
    /// handlers.
    /// </summary>
    public void UnregisterEventHandlers(bool AI) {
        Ability.TargetingRequiredEvent -= this.AbilityTargetingHandler;
        Ability.SacrificeRequiredEvent -= this.SacrificeTargetingHandler;
        if (!AI) {
            Game.Instance.GameOverEvent -= this.GameOver;
        }
        Game.Instance.TurnChangedEvent -= this.TurnChangedHandler;
        Game.Instance.GameStarting -= this.GameStartHandler;
        Ability.AbilityActivated -= this.AbilityActivatedHandler;
        Customization.FightEvent -= HandleFightEvent;
        Customization.UnitMovedToNode -= this.HandleUnitMovedToNode;
        PlayController.Instance.FightStartingEvent -= HandleFightStartingEvent;
        MessageReplyHandler.DesyncronizedEvent -= Desyncronized;
    }

    /// <summary>
    /// Removes every handler, including GameOverEvent, without an AI flag; removing a handler that
    /// was never added is harmless for C# events. The null checks cover teardown, when Game or
    /// PlayController may already be gone.
    /// </summary>
    void OnDisable() {
        Ability.TargetingRequiredEvent -= this.AbilityTargetingHandler;
        Ability.SacrificeRequiredEvent -= this.SacrificeTargetingHandler;
        if (Game.Instance != null) {
            Game.Instance.GameOverEvent -= this.GameOver;
            Game.Instance.TurnChangedEvent -= this.TurnChangedHandler;
            Game.Instance.GameStarting -= this.GameStartHandler;
        }
        Ability.AbilityActivated -= this.AbilityActivatedHandler;
        Customization.FightEvent -= HandleFightEvent;
        Customization.UnitMovedToNode -= this.HandleUnitMovedToNode;
        if (PlayController.Instance != null) {
            PlayController.Instance.FightStartingEvent -= HandleFightStartingEvent;
        }
        MessageReplyHandler.DesyncronizedEvent -= Desyncronized;
        CancelInvoke("TimeoutTimerElapsed");
    }

    /// <summary>
    /// Clears the static event and drops references to the grid and inspector.
    /// </summary>
    void OnDestroy() {
        UIModeChanged = null;
        grid = null;
        creatureInspector = null;
    }

    void Desyncronized() {
    }

    /// <summary>
    /// Rescheduling comes first so the once-per-second tick continues even when the early return
    /// below runs.
    /// </summary>
    void TimeoutTimerElapsed() {
        Invoke("TimeoutTimerElapsed", 1.0f);

        TimeSpan timeSinceTurnStart = DateTime.Now - LocalTurnStartTime;
        TimeSpan timeSinceLastAction = DateTime.Now - previousActionTime;
        // Off the local turn, or after the game ends, both clocks are reset so a countdown always
        // starts from the moment the local turn begins.
        if (Game.Instance.IsGameOver() || Game.Instance.LocalPlayerID != Game.Instance.PlayerIDWithTurn) {
            localTurnStartTime = DateTime.Now;
            previousActionTime = DateTime.Now;
            return;
        }
        //Check for idle warning period
        float idleTimeLeft = GameConstants.IDLE_TIME_LIMIT - (float)timeSinceLastAction.TotalSeconds;

        //Check for turn warning period
        float turnTimeLeft = GameConstants.TURN_TIME_LIMIT - (float)timeSinceTurnStart.TotalSeconds;

        // The nearer of the two limits decides what happens: with, say, 20 idle seconds left and
        // 50 turn seconds left, the idle branch runs; on a tie the turn branch runs.
        float timeLeftDisplay = 0;
        float warningBoundary = GameConstants.TURN_TIME_LIMIT_WARNING_START;
        string timerWarningDescription = "Turn time-limit in: ";
        // In the idle branch the countdown goes to timeOutview. Once idle time is more than 3
        // seconds past zero, a still-alive message is sent on every tick.
        if (idleTimeLeft < turnTimeLeft) {
            timeLeftDisplay = idleTimeLeft;
            warningBoundary = GameConstants.IDLE_TIME_LIMIT_WARNING_START;
            timerWarningDescription = "Idle time-out in: ";

            timeOutview.UpdateTimeLeft(timeLeftDisplay);

            if (timeLeftDisplay + 3f < 0) {
                MessageCreator._StillAlive();
            }
        } else {
            timeOutview.Hide();
            timeLeftDisplay = turnTimeLeft;
            warningBoundary = GameConstants.TURN_TIME_LIMIT_WARNING_START;
            timerWarningDescription = "Turn time-limit in: ";

            if (timeLeftDisplay < 0) {
                PlayController.Instance.EndTurn(Game.Instance.LocalPlayerID);
            }
            else if (timeLeftDisplay < warningBoundary && timeLeftDisplay >= 0) {
                AudioManager._PlaySfx(SFX.Timer);

                
                mainNotifier.DisplayMessage(timerWarningDescription + Mathf.FloorToInt(timeLeftDisplay) + " seconds.");
            }
        }
    }

    /// <summary>
    /// Only networked games track idleness. SelectCard and SelectNode call this first, so any tap
    /// on a card or node restarts the idle countdown and tells the server the player is present.
    /// </summary>
    public void ResetIdleTimer()
    {
        if (Game.Instance.Type != Game.GameType.LOCAL_HOTSEAT && Game.Instance.Type != Game.GameType.LOCAL_AI)
        {
            previousActionTime = DateTime.Now;
            MessageCreator._StillAlive();
        }
    }

    /// <summary>
    /// Goes through the property so grid.ExecuteDelayed runs as the fight begins.
    /// </summary>
    private void HandleFightStartingEvent() {
        OngoingFight = true;
    }

    /// <summary>
    /// Each fight event starts its own coroutine, so overlapping fights animate in parallel.
    /// </summary>
    private void HandleFightEvent(Creature attacker, Customization.FightEventHelper attackerDamage, Creature defender, Customization.FightEventHelper defenderDamage)
    {
        StartCoroutine(FightCoroutine(attacker, attackerDamage, defender, defenderDamage));
    }

    /// <summary>
    /// Input stays locked for the whole animation, and the finally block unlocks it when the
    /// coroutine completes or an exception leaves it. The timing is a 1.5 second opening plus 1.5
    /// seconds for each phase that has damage, so a fight with only normal damage lasts 3 seconds
    /// and one with all three phases lasts 6.
    /// </summary>
    IEnumerator FightCoroutine(Creature attacker, 
                                  Customization.FightEventHelper attackerDamage, 
                                  Creature defender, 
                                  Customization.FightEventHelper defenderDamage)
    {
        UIManager.instance.LockInput();
        try
        {
            mainNotifier.DisplayMessage (attacker.Name+" attacks "+defender.Name);
            AudioManager.Instance.PlaySfx(SFX.BattleBegin);
            IfMiniCard attMiniCard = grid.GetMiniCardWithID(attacker.CardID);
            IfMiniCard defMiniCard = grid.GetMiniCardWithID(defender.CardID);
            iTween.ShakePosition(attMiniCard.gameObject, shakeAmount, 1f);
            iTween.ShakePosition(defMiniCard.gameObject, shakeAmount * 0.5f, 1f);
            // Only the first phase that runs moves the attacker, so it lunges once however many
            // phases follow.
            bool punched = false;

            yield return new WaitForSeconds(1.5f);

            // Points from the attacker toward the defender; the punch moves the attacker 40
            // percent of that distance.
            Vector3 direction = defMiniCard.transform.position - attMiniCard.transform.position;

            // A phase runs if either side takes damage in it, and both cards then display their
            // value for it, including a zero.
            if (attackerDamage.quick > 0 || defenderDamage.quick > 0) {
                mainNotifier.DisplayMessage ("Quick Strike phase");
                yield return new WaitForSeconds(0.5f);
                if (!punched) {
                    iTween.PunchPosition(attMiniCard.gameObject, direction * 0.4f, 1.5f);
                    punched = true;
                }
                AudioManager.Instance.PlaySfx(SFX.Strike);
                attMiniCard.DisplayDamage (attackerDamage.quick);
                defMiniCard.DisplayDamage (defenderDamage.quick);

                yield return new WaitForSeconds(1f);
            }
            
            if (attackerDamage.normal > 0 || defenderDamage.normal > 0) {
                mainNotifier.DisplayMessage ("Strike phase");
                yield return new WaitForSeconds(0.5f);
                if (!punched) {
                    iTween.PunchPosition(attMiniCard.gameObject, direction * 0.4f, 1.5f);
                    punched = true;
                }
                AudioManager.Instance.PlaySfx(SFX.Strike);
                attMiniCard.DisplayDamage (attackerDamage.normal);
                defMiniCard.DisplayDamage (defenderDamage.normal);

                yield return new WaitForSeconds(1f);
            }

            if (attackerDamage.slow > 0 || defenderDamage.slow > 0) {
                mainNotifier.DisplayMessage ("Slow Strike phase");
                yield return new WaitForSeconds(0.5f);
                if (!punched) {
                    iTween.PunchPosition(attMiniCard.gameObject, direction * 0.4f, 1.5f);
                    punched = true;
                }
                AudioManager.Instance.PlaySfx(SFX.Strike);
                attMiniCard.DisplayDamage (attackerDamage.slow);
                defMiniCard.DisplayDamage (defenderDamage.slow);

                yield return new WaitForSeconds(1f);
            }

            // Stats refresh only after all phases have been shown, and clearing OngoingFight lets
            // the grid run its delayed work and lets AImovePoller continue.
            attMiniCard.StatIndicator.Refresh();
            defMiniCard.StatIndicator.Refresh();
            OngoingFight = false;
        }
        finally
        {
            UIManager.instance.UnlockInput();
        }
    }

    void CreatureHealthChanged (Creature critter, int points)
    {
    }

    /// <summary>
    /// The timed analytics event started here is ended in GameOver.
    /// </summary>
    private void GameStartHandler() {
        FlurryCrossplatform.logEvent("Match: Start");
        FlurryCrossplatform.logTimedEvent("Time: Match length");
    }

    /// <summary>
    /// The setter picks a sound by case. Clearing an existing selection plays the deselect sound, a
    /// mini card plays the unit sound, and any other card plays the card sound. Setting null when
    /// nothing was selected is silent. The change event is raised on every assignment, even when
    /// the value is the same.
    /// </summary>
    private IfCard SelectedIfCard
    {
        get
        {
            return selectedIfCard;
        }
        set
        {
            if(value == null && selectedIfCard != null) {
                AudioManager.Instance.PlaySfx(SFX.DeselectUnit);
            }
            else if (value != null && value is IfMiniCard) {
                AudioManager.Instance.PlaySfx(SFX.SelectUnit);
            }
            else if (value != null) {
                AudioManager.Instance.PlaySfx(SFX.SelectCard);
            }
            
            selectedIfCard = value;

            SelectedCardChangedEvent(selectedIfCard);
        }
    }

    public UI_MODE UIMode
    {
        get
        {
            return this.uiMode;
        }
        private set
        {
            // Reassigning the current mode leaves oldMode alone but still runs every side effect
            // below.
            if (this.uiMode != value) {
                this.oldMode = this.uiMode;
            }
            this.uiMode = value;

            // Returning to NORMAL abandons a pending ability, clearing its chosen sacrifice along
            // with the stored ability card.
            if (this.uiMode == MainGameUIController.UI_MODE.NORMAL && this.abilityCard != null)
            {
                this.abilityCard.Ability.chosenSacrifice = null;
                this.abilityCard = null;
            }

            // Targeting modes show a prompt with the second argument set to true; any other mode
            // turns the notifier's autohide back on.
            if (this.uiMode == MainGameUIController.UI_MODE.ENEMY_CREATURE_SELECTION)
            {
                mainNotifier.DisplayMessage ("Choose enemy unit to target", true);
            }
            else if (this.uiMode == MainGameUIController.UI_MODE.FRIENDLY_CREATURE_SELECTION)
            {
                mainNotifier.DisplayMessage ("Choose friendly unit to target", true);
            }
            else if (this.uiMode == MainGameUIController.UI_MODE.HERO_SELECTION)
            {
                mainNotifier.DisplayMessage ("Activate ability by pressing hero name", true);
            }
            else if (this.uiMode == MainGameUIController.UI_MODE.ENEMY_HERO_SELECTION)
            {
                mainNotifier.DisplayMessage ("Activate ability by pressing enemy hero name", true);
            }
            else if (this.uiMode == MainGameUIController.UI_MODE.NEUTRAL_NODE_SELECTION)
            {
                mainNotifier.DisplayMessage ("Choose neutral point to target", true);
            }
            else if (this.uiMode == MainGameUIController.UI_MODE.SACRIFICE_SELECTION)
            {
                mainNotifier.DisplayMessage ("Choose unit to sacrifice", true);
            }
            else 
            {
                mainNotifier.Autohide = true;
            }
            if (UIModeChanged != null)
            {
                UIModeChanged(this.uiMode, this.oldMode);
            }
        }
    }

    /// <summary>
    /// For example, going from NORMAL to CARD_INSPECT and then calling this sets NORMAL again, and
    /// oldMode becomes CARD_INSPECT.
    /// </summary>
    public void ReturnToPreviousMode()
    {
        this.UIMode = this.oldMode;
    }

    /// <summary>
    /// The setter calls grid.ExecuteDelayed on every assignment, whether a fight is starting or
    /// ending.
    /// </summary>
    public bool OngoingFight
    {
        get
        {
            return ongoingFight;
        }
        private set
        {
            ongoingFight = value;
            grid.ExecuteDelayed();
        }
    }

    public GarbeRio.GameEngine.Card ZoomedCard
    {
        get
        {
            return zoomedCard;
        }
    }

    /// <summary>
    /// Only a remote play controller needs its cards updated each physics step; local games skip
    /// this.
    /// </summary>
    void FixedUpdate() {
        if (PlayController.Instance is RemotePlayController) {
            RemotePlayController rpc = PlayController.Instance as RemotePlayController;
            rpc.UpdateCards();
        }
    }

    public void ShowZoomedViewOf(GarbeRio.GameEngine.Card card)
    {
        this.zoomedCard = card;
        this.UIMode = UI_MODE.ZOOMED_CARD_VIEW;
    }

    /// <summary>
    /// Reassigning the current mode re-runs the setter after activation, so the prompt and
    /// UIModeChanged match whatever mode the activation left behind, and a pending ability card is
    /// cleared if that mode is NORMAL.
    /// </summary>
    public bool UseAbility(GarbeRio.GameEngine.Card aCard)
    {
        bool ret = PlayController.Instance.ActivateAbility(Game.Instance.LocalPlayerID, aCard);

        this.UIMode = this.UIMode;

        return ret;
    }

    /// <summary>
    /// Raised when an ability needs a target. It stores the card, then maps its target type to a
    /// selection mode that SelectCard or SelectNode later resolves. Target types without a case
    /// here, such as FRIENDLY_NODE and ENEMY_NODE, throw after abilityCard has already been stored.
    /// </summary>
    public void AbilityTargetingHandler(GarbeRio.GameEngine.Card aCard)
    {
        this.abilityCard = aCard;

        switch (aCard.Ability.targetType)
        {
            case GarbeRio.GameEngine.Ability.TARGET.ENEMY_CREATURE:
                this.UIMode = UI_MODE.ENEMY_CREATURE_SELECTION;
                break;
            case GarbeRio.GameEngine.Ability.TARGET.NEUTRAL_NODE:
                this.UIMode = UI_MODE.NEUTRAL_NODE_SELECTION;
                break;
            case GarbeRio.GameEngine.Ability.TARGET.FRIENDLY_CREATURE:
                this.UIMode = UI_MODE.FRIENDLY_CREATURE_SELECTION;
                break;
            case GarbeRio.GameEngine.Ability.TARGET.SINGLE_ADJACENT_ENEMY:
                this.UIMode = UI_MODE.ADJACENT_ENEMY_SELECTION;
                break;
            case GarbeRio.GameEngine.Ability.TARGET.SINGLE_ADJACENT_FRIENDLY:
                this.UIMode = UI_MODE.ADJACENT_FRIENDLY_SELECTION;
                break;
            case GarbeRio.GameEngine.Ability.TARGET.ANY_CREATURE:
                this.UIMode = UI_MODE.ANY_CREATURE_SELECTION;
                break;
            case GarbeRio.GameEngine.Ability.TARGET.ANY_NODE:
                this.UIMode = UI_MODE.ANY_NODE_SELECTION;
                break;
            default :
                throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// The mode is set before the card is stored, so UIModeChanged listeners still see the previous
    /// abilityCard.
    /// </summary>
    public void SacrificeTargetingHandler(GarbeRio.GameEngine.Card aCard)
    {
        this.UIMode = UI_MODE.SACRIFICE_SELECTION;
        this.abilityCard = aCard;
    }

    /// <summary>
    /// Has no null check, so callers must only use it while a card is selected.
    /// </summary>
    public GameObject SelectedCardGO() {
        return SelectedIfCard.gameObject;
    }

    /// <summary>
    /// Returns null when nothing is selected; callers such as PlayCreatureTo and the hero click
    /// handlers rely on this.
    /// </summary>
    public GarbeRio.GameEngine.Card SelectedCard() {
        if (SelectedIfCard == null) {
            return null;
        }
        return SelectedIfCard.Card;
    }

    public bool AllowCardSelection
    {
        get
        {
            return allowCardSelection;
        }
        set
        {
            allowCardSelection = value;
        }
    }

    /// <summary>
    /// Branches in priority order: first a pending sacrifice, then a pending targeted ability, then
    /// a tap on an enemy card, and last a tap on the player's own card.
    /// </summary>
    public void SelectCard(IfMainGameCard ifCard)
    {
        ResetIdleTimer();
        if (allowCardSelection)
        {
            GarbeRio.GameEngine.Card card = ifCard.Card;
            // In sacrifice mode only mini cards on the board count, and only the local player's
            // own units are accepted. An enemy unit leaves the mode unchanged.
            if ((this.UIMode == UI_MODE.SACRIFICE_SELECTION) && ifCard.GetType() == typeof(IfMiniCard))
            {
                bool usedAbility = false;
                if (card.Owner == Game.Instance.LocalPlayerID)
                {
                    // The sacrifice is stored on the ability before activation, so the engine can
                    // read it; on failure the mode stays so another unit can be chosen.
                    this.abilityCard.Ability.chosenSacrifice = card;
                    usedAbility = PlayController.Instance.ActivateAbility(Game.Instance.PlayerIDWithTurn, this.abilityCard);
                }
                if (usedAbility)
                {
                    this.UIMode = UI_MODE.NORMAL;
                }
            }
            else if ((this.abilityCard != null) && (ifCard.GetType() == typeof(IfMiniCard)))
            {
                // A pending ability card with a valid target for the current mode is fired at that
                // creature. Otherwise the tap is treated like an ordinary enemy or own card, as in
                // the branches further down.
                IfMiniCard miniCard = ifCard as IfMiniCard;
                if (miniCard.IsValidAbilityTargetForMode(this.uiMode))
                {
                    PlayController.Instance.ActivateAbilityWithTargetCreature(Game.Instance.LocalPlayerID, this.abilityCard, card as GarbeRio.GameEngine.Creature);
                    this.UIMode = UI_MODE.NORMAL;
                    this.abilityCard = null;
                }
                else if (card.Owner != Game.Instance.LocalPlayerID)
                {
                    // An enemy unit whose node the selected creature can enter becomes a move or
                    // attack onto that node. Otherwise the selection is dropped and the enemy is
                    // shown in the inspector.
                    if (Customization.CanEnterNode(SelectedCard() as Creature, ((Creature)card).HostNode)) {
                        SelectNode(((Creature)card).HostNode);
                    }
                    else {
                        this.SelectedIfCard = null;
                        this.UIMode = UI_MODE.CARD_INSPECT;
                        this.creatureInspector.BringIn(card);
                    }
                }
                else 
                {
                    // Same handling as the own-card branch further down: the tap is stored as the
                    // selection, and the mode only changes on the local player's turn.
                    this.SelectedIfCard = ifCard;
                    if (Game.Instance.LocalPlayerID == Game.Instance.PlayerIDWithTurn)
                    {
                        if (ifCard is IfMiniCard)
                        {
                            this.UIMode = UI_MODE.CARD_INSPECT;
                            this.creatureInspector.BringIn(card);
                        }
                        else if (card is GarbeRio.GameEngine.Creature)
                        {
                            this.UIMode = UI_MODE.UNIT_DEPLOY;
                        }
                        else if (card is GarbeRio.GameEngine.Spell)
                        {
                            if (!Customization.CanHandCardBePlayed(Game.Instance, card, card.Owner))
                            {
                                this.UIMode = UI_MODE.NORMAL;
                            }
                            else
                            {
                                if ((card.Ability.RequiresTargeting() || card.Ability.requiresSacrifice))
                                {
                                    // Activation raises the targeting or sacrifice event, which
                                    // stores abilityCard and sets a selection mode. The early
                                    // return keeps that stored card from being cleared below.
                                    PlayController.Instance.ActivateAbility(card.Owner, card);
                                    return;
                                }
                                // Spells aimed at a player wait in HERO_SELECTION until the hero
                                // name is pressed, which triggers LocalHeroClick.
                                if (card.Ability.TargetsPlayer().HasValue)
                                {
                                    this.UIMode = UI_MODE.HERO_SELECTION;
                                }
                            }
                        }
                    }
                    // Any earlier pending ability is abandoned once an own card has been selected
                    // this way.
                    this.abilityCard = null;
                }
            }
            else if (card.Owner != Game.Instance.LocalPlayerID)
            {
                // The cast assumes every enemy card reaching this branch is a Creature, since it
                // needs the creature's host node.
                if (Customization.CanEnterNode(SelectedCard() as Creature, ((Creature)card).HostNode)) {
                    SelectNode(((Creature)card).HostNode);
                }
                else {
                    this.SelectedIfCard = null;
                    this.UIMode = UI_MODE.CARD_INSPECT;
                    this.creatureInspector.BringIn(card);
                }
            }
            else 
            {
                // The selection is stored even on the opponent's turn, but the mode only changes
                // while the local player has the turn. A board unit opens the inspector, a
                // creature from the hand waits in UNIT_DEPLOY for a node, and a spell is checked
                // for playability first.
                this.SelectedIfCard = ifCard;
                if (Game.Instance.LocalPlayerID == Game.Instance.PlayerIDWithTurn)
                {
                    if (ifCard is IfMiniCard)
                    {
                        this.UIMode = UI_MODE.CARD_INSPECT;
                        this.creatureInspector.BringIn(card);
                    }
                    else if (card is GarbeRio.GameEngine.Creature)
                    {
                        this.UIMode = UI_MODE.UNIT_DEPLOY;
                    }
                    else if (card is GarbeRio.GameEngine.Spell)
                    {
                        if (!Customization.CanHandCardBePlayed(Game.Instance, card, card.Owner))
                        {
                            this.UIMode = UI_MODE.NORMAL;
                        }
                        else
                        {
                            // Returning here keeps the abilityCard that the targeting or sacrifice
                            // handler has just stored.
                            if ((card.Ability.RequiresTargeting() || card.Ability.requiresSacrifice))
                            {
                                PlayController.Instance.ActivateAbility(card.Owner, card);
                                return;
                            }
                            if (((card.Ability.TargetsPlayer().HasValue)))
                            {
                                this.UIMode = UI_MODE.HERO_SELECTION;
                            }
                        }
                    }
                }
                // Any pending ability is dropped after an own card is selected without starting a
                // targeted spell.
                this.abilityCard = null;
            }
        }
    }

    /// <summary>
    /// A pending node-targeting ability fires at any node that is not a Stronghold and reports true
    /// without checking the engine's result. Any other node, including a Stronghold while such an
    /// ability is pending, is passed to PlayCreatureTo. The selection is cleared either way.
    /// </summary>
    public bool SelectNode(GarbeRio.GameEngine.Node node)
    {
        ResetIdleTimer();
        if ((this.abilityCard != null) && !(node is GarbeRio.GameEngine.Stronghold) && ((this.abilityCard.Ability.targetType == GarbeRio.GameEngine.Ability.TARGET.FRIENDLY_NODE) || (this.abilityCard.Ability.targetType == GarbeRio.GameEngine.Ability.TARGET.NEUTRAL_NODE) || (this.abilityCard.Ability.targetType == GarbeRio.GameEngine.Ability.TARGET.ENEMY_NODE) || (this.abilityCard.Ability.targetType == GarbeRio.GameEngine.Ability.TARGET.ANY_NODE)))
        {
            PlayController.Instance.ActivateAbilityWithTargetNode(Game.Instance.LocalPlayerID, this.abilityCard, node);
            DeselectAll();
            return true;
        }
        bool ret = PlayCreatureTo(node);
        DeselectAll();
        return ret;
    }

    /// <summary>
    /// Only a selected Creature is played, passed with the node to PlayCard. The mode returns to
    /// NORMAL only on success.
    /// </summary>
    public bool PlayCreatureTo(GarbeRio.GameEngine.Node node)
    {
        bool played = false;
        if (this.SelectedIfCard != null && this.SelectedCard() is Creature)
        {
            played = PlayController.Instance.PlayCard(Game.Instance.LocalPlayerID, this.SelectedIfCard.Card, node);
            if (played)
            {
                this.UIMode = UI_MODE.NORMAL;
            }
        }
        return played;
    }

    /// <summary>
    /// abilityCard is cleared before the mode is set, so the setter's NORMAL branch finds no
    /// ability card and leaves its chosen sacrifice untouched.
    /// </summary>
    public void DeselectAll()
    {
        this.SelectedIfCard = null;
        this.abilityCard = null;
        this.UIMode = UI_MODE.NORMAL;
    }

    public void EndTurn()
    {
        PlayController.Instance.EndTurn(Game.Instance.LocalPlayerID);
    }

    /// <summary>
    /// Waits out any fight, then checks once a second for a ready AI move while the game is not
    /// paused or zoomed. After half a second it re-subscribes handlers in AI form and makes the
    /// move. A move that reports done, or the game ending, leaves the loop, and the opponent's turn
    /// is then ended on its behalf.
    /// </summary>
    IEnumerator AImovePoller() {
        bool done = false;
        while (!done) {
            while (OngoingFight) {
                yield return new WaitForSeconds(1f);
            }

            yield return new WaitForSeconds(1f);
            if (AIOpponent.Instance.IsAIMoveReady() && AllowAIMove()) {
                dontUpdate = false;
                yield return new WaitForSeconds(0.5f);
                RegisterEventHandlers(true);
                done = AIOpponent.Instance.MakeMove();
                if (Game.Instance.IsGameOver()) {
                    break;
                }
                if (!done) {
                    dontUpdate = true;
                }
            }
        }

        PlayController.Instance.EndTurn(Game.Instance.OpposingPlayer.PlayerID);
    }

    /// <summary>
    /// An opponent's spell opens ZOOMED_CARD_VIEW from AbilityActivatedHandler, so AI play pauses
    /// until that view is left.
    /// </summary>
    private bool AllowAIMove() {
        return !isPauseMenuOpen && UIMode != MainGameUIController.UI_MODE.ZOOMED_CARD_VIEW;
    }

    /// <summary>
    /// The popup calls ForfeitConfirmation with the player's choice.
    /// </summary>
    public void Forfeit() {
        SimplePopup popup = SimplePopup._PopupSmall();
        popup.Initialize(ForfeitConfirmation, "*Forfeit*", "Forfeiting counts as a loss.", true, -49.0f, true, "Forfeit", true, "Cancel", false, true);

        FlurryCrossplatform.logEvent("Ingame Menu: Press Forfeit");
    }

    /// <summary>
    /// Cancelling leaves the pause menu open and the game running.
    /// </summary>
    private void ForfeitConfirmation(bool forfeit) {
        if (forfeit) {
            pauseMenu.Dismiss();
            PlayController.Instance.Forfeit(Game.Instance.LocalPlayerID);

            FlurryCrossplatform.logEvent("Ingame Menu: Forfeit Confirmed");
            isPauseMenuOpen = false;
        }
    }

    /// <summary>
    /// Ignored once the game is over. On the local turn, both clocks restart and the end-turn
    /// button is enabled. On the opponent's turn, the button is disabled and, against the AI, the
    /// AI's turn begins along with its polling coroutine. Hotseat games never change the button.
    /// </summary>
    public void TurnChangedHandler(GarbeRio.GameEngine.Player.PLAYER_ID playerID)
    {
        if (Game.Instance.IsGameOver()) {
            return;
        }
        if (playerID == Game.Instance.LocalPlayerID)
        {
            localTurnStartTime = DateTime.Now;
            previousActionTime = DateTime.Now;
            this.UIMode = UI_MODE.LOCAL_TURN;
            this.UIMode = UI_MODE.NORMAL;

            if (Game.Instance.Type != Game.GameType.LOCAL_HOTSEAT) {
                endturnButton.controlIsEnabled = true;
            }

            StartCoroutine(TurnStartAnimation());
        }
        else 
        {
            this.UIMode = UI_MODE.OPPONENTS_TURN;

            mainNotifier.DisplayMessage ("Opponent's turn.");
            if (Game.Instance.Type != Game.GameType.LOCAL_HOTSEAT) {
                endturnButton.controlIsEnabled = false;
            }


            if (Game.Instance.Type == Game.GameType.LOCAL_AI) {
                dontUpdate = true;
                AIOpponent.Instance.BeginTurn();   
                StartCoroutine(AImovePoller());
            }
        }
    }

    /// <summary>
    /// WaitForSeconds(0) still suspends the coroutine, so input stays locked while the turn message
    /// is first shown.
    /// </summary>
    IEnumerator TurnStartAnimation() {
        UIManager.instance.LockInput();
        try
        {
            mainNotifier.DisplayMessage ("Your turn.", true);
            yield return new WaitForSeconds(0);
        }
        finally
        {
            UIManager.instance.UnlockInput();
        }
    }

    /// <summary>
    /// A local AI match started through SinglePlayerGame reports its result there and then shows
    /// the game-over screen. Other local AI matches send a finished-match message and wait for its
    /// reply, with a 5-second fallback. The early return defers GAME_OVER until one of those reply
    /// paths runs.
    /// </summary>
    public void GameOver(Player.PLAYER_ID winner, Game.VictoryType vt)
    {
        FlurryCrossplatform.endTimedEvent("Time: Match length");

        if (Game.Instance.Type == Game.GameType.LOCAL_AI) {
            if (SinglePlayerGame.gameStarted) {

                SinglePlayerGame.Instance.SetResult(winner == Game.Instance.LocalPlayerID, vt == Game.VictoryType.FORFEIT);

            }
            else {
                WinnerInfo whoWon = WinnerInfo.Opponent;
                if (winner == Game.Instance.LocalPlayerID) {
                    whoWon = WinnerInfo.Self;
                }
                MessageCreator._FinishedAIMatchMessage(FinishedAIMatchReply, whoWon);
                Invoke("FinishedAIMatchReply", 5f);
                return;
            }
        }

        timeOutview.Hide();
        this.UIMode = UI_MODE.GAME_OVER;
    }

    /// <summary>
    /// The name-based Invoke needs a parameterless method, so the fallback path uses this overload
    /// with a rating change of 0.
    /// </summary>
    private void FinishedAIMatchReply() {
        FinishedAIMatchReply(0);
    }

    /// <summary>
    /// The reply cancels the pending 5-second fallback. The same rating change is written to both
    /// the victory and defeat fields before the game-over mode is set.
    /// </summary>
    private void FinishedAIMatchReply(int ratingsChange) {
        CancelInvoke("FinishedAIMatchReply");
        gameOverScreen.VictoryRatingChange = ratingsChange;
        gameOverScreen.DefeatRatingChange = ratingsChange;
        this.UIMode = UI_MODE.GAME_OVER;
    }

    /// <summary>
    /// Looks up the board card for a creature, and any lookup failure just leaves it null so no
    /// shake is played. The selection is cleared after the local player's own activations, or after
    /// any activation in hotseat games. The opponent's activations are announced instead, and the
    /// opponent's spells are shown zoomed.
    /// </summary>
    public void AbilityActivatedHandler(GarbeRio.GameEngine.Card card, Player.PLAYER_ID playerID)
    {
        GameObject theIfCard = null;

        if (card is Creature) {
            try {
                theIfCard = grid.GetMiniCardWithID(card.CardID).gameObject;
            }
            catch {

            }
        }

        if (Game.Instance.Type == Game.GameType.LOCAL_HOTSEAT || ((Game.Instance.Type == Game.GameType.LOCAL_AI || Game.Instance.Type == Game.GameType.REMOTE) && playerID == Game.Instance.LocalPlayerID)) {
            this.DeselectAll();
        }
        else if (playerID == Game.Instance.OpposingPlayer.PlayerID) {
            mainNotifier.DisplayMessage ("Opponent activates "+card.Name);
        }

        if (theIfCard != null) {
            iTween.ShakePosition(theIfCard, shakeAmount, 1f);
        }

        if (card is GarbeRio.GameEngine.Spell) {
            AudioManager.Instance.PlaySfx(SFX.PlayActionCard);
            if (playerID != Game.Instance.LocalPlayerID) {
                this.zoomedCard = card;
                this.UIMode = UI_MODE.ZOOMED_CARD_VIEW;
            }
        }
        else if (card is GarbeRio.GameEngine.Creature || card is GarbeRio.GameEngine.Hero) {
            AudioManager.Instance.PlaySfx(SFX.UseAbility);
        }
    }

    /// <summary>
    /// Only a creature entering a node that was not already its owner's plays a sound, and only if
    /// its stats say it can conquer. Ownership is compared as integers across the two enums.
    /// </summary>
    void HandleUnitMovedToNode(Creature critter, Node node, Node.NodeOwner prevOwner)
    {
        if ((int)critter.Owner == (int)prevOwner) {
            return;
        }

        // A null node type falls to the default case, so both it and STRONGHOLD play the
        // location-conquer sound.
        NodeStats.NODE_TYPE? type = ((NodeStats)node.GetActiveStats()).type;
        bool? mayConquer = ((CreatureStats)critter.GetActiveStats()).canConquer;
        if (mayConquer != true || mayConquer == null)
        {
            return;
        }
        switch (type)
        {
            case NodeStats.NODE_TYPE.STRONGHOLD :
                AudioManager.Instance.PlaySfx(SFX.ConquerLocation);
                break;
            case NodeStats.NODE_TYPE.NORMAL :
                AudioManager.Instance.PlaySfx(SFX.ConquerEmpty);
                break;
            default :
                AudioManager.Instance.PlaySfx(SFX.ConquerLocation);
                break;
        }

    }

    /// <summary>
    /// Hotseat games always use player one's hero. In HERO_SELECTION the selected spell is played
    /// with no node; otherwise the hero is shown in the inspector.
    /// </summary>
    public void LocalHeroClick()
    {
        GarbeRio.GameEngine.Card card = Game.Instance.LocalPlayer.HeroCard;
        if (Game.Instance.Type == Game.GameType.LOCAL_HOTSEAT) {
            card = Game.Instance.PlayerWithID(Player.PLAYER_ID.P1).HeroCard;
        }

        if (this.UIMode == UI_MODE.HERO_SELECTION)
        {
            PlayController.Instance.PlayCard(Game.Instance.LocalPlayerID, this.SelectedCard(), null);
            this.UIMode = UI_MODE.NORMAL;
        }
        else
        {
            this.UIMode = UI_MODE.CARD_INSPECT;
            this.creatureInspector.BringIn(card);
        }

        AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
    }

    /// <summary>
    /// Mirrors LocalHeroClick for the opposing hero, using player two's hero in hotseat games and
    /// ENEMY_HERO_SELECTION for targeting.
    /// </summary>
    public void OpponentHeroClick()
    {
        GarbeRio.GameEngine.Card card = Game.Instance.OpposingPlayer.HeroCard;
        if (Game.Instance.Type == Game.GameType.LOCAL_HOTSEAT) {
            card = Game.Instance.PlayerWithID(Player.PLAYER_ID.P2).HeroCard;
        }

        if (this.UIMode == UI_MODE.ENEMY_HERO_SELECTION)
        {
            PlayController.Instance.PlayCard(Game.Instance.LocalPlayerID, this.SelectedCard(), null);
            this.UIMode = UI_MODE.NORMAL;
        }
        else
        {
            this.UIMode = UI_MODE.CARD_INSPECT;
            this.creatureInspector.BringIn(card);
        }

        AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
    }

    /// <summary>
    /// Only shows a tip, at a fixed world position over the player's bar, when tips are enabled;
    /// the click sound plays only then too.
    /// </summary>
    public void BarResourceClick() {
        if (SaveManager.GetShowTips()) {
            Tip._CreateTip(Tip.TIP_ID.RESOURCES_PLAYER, new Vector3(-0.6530401f, -10.13728f, 0f));
            AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
        }
    }

    public void BarDominationClick() {
        if (SaveManager.GetShowTips()) {
            Tip._CreateTip(Tip.TIP_ID.DOMINATION_PLAYER, new Vector3(2.459634f, -10.13728f, 0f));
            AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
        }
    }

    public void BarDeckClick() {
        if (SaveManager.GetShowTips()) {
            Tip._CreateTip(Tip.TIP_ID.DECK_PLAYER, new Vector3(5.571247f, -10.13728f, 0f));
            AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
        }
    }

    //The data must be "player" for the player's grayeyard and "opponent" for the opponent's graveyard
    public void BarGraveyardInput(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
            graveyardPress = Time.time;
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF) {
            // Float.MaxValue makes every later difference negative, so neither the long press nor
            // the tap fires after the pointer leaves.
            graveyardPress = float.MaxValue;
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE
                 || ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG
                 || ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE) {
            if(Time.time - graveyardPress > 1f) {
                // Any Data other than "player" opens the opponent's graveyard.
                if (((string)ptr.targetObj.Data).Equals("player")) {
                    BarGraveyardClick();
                }
                else {
                    BarEnemyGraveyardClick();
                }
                // Reset so the long press fires only once and the following release shows no tip.
                graveyardPress = float.MaxValue;
            }
        }
        else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            float diff = Time.time - graveyardPress;
            if (diff <= 1f && diff >= 0f) {
                if (SaveManager.GetShowTips()) {
                    Tip.TIP_ID tipType = Tip.TIP_ID.DISCARD_PLAYER;
                    if (((string)ptr.targetObj.Data).Equals("opponent")) {
                        tipType = Tip.TIP_ID.DISCARD_OPPONENT;
                    }
                    Tip._CreateTip(tipType, ptr.targetObj.gameObject.transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Shows the first entry of the local graveyard list. An empty graveyard, or a first entry that
    /// is not a Card, shows nothing, but the click sound still plays.
    /// </summary>
    public void BarGraveyardClick()
    {
        GarbeRio.GameEngine.Player player = Game.Instance.LocalPlayer;
        int count = player.Graveyard.cards.Count;
        GarbeRio.GameEngine.Card card = null;
        if (count > 0)
        {
             card = player.Graveyard.cards[0] as GarbeRio.GameEngine.Card;
        }
        if (card != null)
        {
            ShowZoomedViewOf(card);
        }
        AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
    }

    /// <summary>
    /// Same as the player's bar tips, placed at fixed positions over the opponent's bar.
    /// </summary>
    public void OpponentBarResourceClick() {
        if (SaveManager.GetShowTips()) {
            Tip._CreateTip(Tip.TIP_ID.RESOURCES_OPPONENT, new Vector3(-0.5926027f, 17.95774f, 0f));
            AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
        }
    }

    public void OpponentBarDominationClick() {
        if (SaveManager.GetShowTips()) {
            Tip._CreateTip(Tip.TIP_ID.DOMINATION_OPPONENT, new Vector3(2.513075f, 17.95774f, 0f));
            AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
        }
    }

    public void OpponentBarDeckClick() {
        if (SaveManager.GetShowTips()) {
            Tip._CreateTip(Tip.TIP_ID.DECK_OPPONENT, new Vector3(5.557523f, 17.95774f, 0f));
            AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
        }
    }

    /// <summary>
    /// Mirrors BarGraveyardClick for the opposing player's graveyard.
    /// </summary>
    public void BarEnemyGraveyardClick()
    {
        GarbeRio.GameEngine.Player player = Game.Instance.OpposingPlayer;
        int count = player.Graveyard.cards.Count;
        GarbeRio.GameEngine.Card card = null;
        if (count > 0)
        {
             card = player.Graveyard.cards[0] as GarbeRio.GameEngine.Card;
        }
        if (card != null)
        {
            ShowZoomedViewOf(card);
        }
        AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
    }

    /// <summary>
    /// The flag is set before the menu appears, so AImovePoller stops making moves while it is
    /// open.
    /// </summary>
    public void MenuClick()
    {
        isPauseMenuOpen = true;
        pauseMenu.BringIn();
        
        AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
        UpdateMenuToggles();
    }

    public void ToggleMenu() {
        if (isPauseMenuOpen == false) {
            MenuClick();
        }
        else {
            DismissMenu();
        }
    }

    /// <summary>
    /// Labels follow the audio manager's state. In local AI games the music button is disabled,
    /// greyed and labelled off whatever the actual music setting is.
    /// </summary>
    private void UpdateMenuToggles() {
        if (AudioManager.Instance.IsSoundEnabled()) {
            soundToggleButton.Text = "SOUND ON";
        }
        else {
            soundToggleButton.Text = "SOUND OFF";
        }
        if (AudioManager.Instance.IsMusicEnabled()) {
            musicToggleButton.Text = "MUSIC ON";
        }
        else {
            musicToggleButton.Text = "MUSIC OFF";
        }
        if (Game.Instance != null && Game.Instance.Type == Game.GameType.LOCAL_AI) {
            musicToggleButton.controlIsEnabled = false;
            musicToggleButton.Text = "MUSIC OFF";
            musicToggleButton.spriteText.SetColor(Color.grey);
        }
        else {
            musicToggleButton.controlIsEnabled = true;
            musicToggleButton.spriteText.SetColor(Color.white);
        }
    }

    public void DismissMenu()
    {
        pauseMenu.Dismiss();
        
        AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
        
        isPauseMenuOpen = false;
    }

    /// <summary>
    /// The labels are refreshed after toggling, so the menu shows the new state.
    /// </summary>
    public void SoundToggleClick () {
        AudioManager.Instance.ToggleSfx();
        AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
        UpdateMenuToggles();
    }

    public void MusicToggleClick () {
        AudioManager.Instance.ToggleMusic();
        AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
        UpdateMenuToggles();
    }
}
