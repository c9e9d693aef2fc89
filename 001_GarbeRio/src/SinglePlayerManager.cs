/*
 * Drives the single-player menu scene. On start it shows XP and level, and replays the last match
 * result as an animated XP bar and a level-up popup. It then builds one enemy tab per selectable
 * slot and fills the tabs from the hero children and the stored scenarios. Picking a tab stores
 * its scenario as the chosen enemy and fires the state machine event for the match; in simulation
 * mode it rolls a result locally instead. While a server save is pending a loader is shown, and
 * SinglePlayerGame's reply removes it through the static Instance, which then shows any reward
 * cards one at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GarbeRio.GameEngine;

public class SinglePlayerManager : MonoBehaviour {

    public static SinglePlayerManager Instance = null;
    public Vector3 firstSlotPosition;
    private const float EnemyTabHeight = 4.4167f;
    private const float yOffset = 10.5f;
    public SpriteText XPBarXPCount;
    public SpriteText XPBarPlayerLevel;
    public UIProgressBar XPBar;
    public GameObject BottomLine;
    
    private GameObject[] heroGameObjects;
    private Hero[] heroes;
    private List<Hero> heroPool;
    private EnemyTab[] enemyTabs = new EnemyTab[SPConfig.SP_MAX_SELECTABLE_ENEMIES];
    
    public ZoomedCardView rewardCardViewer;
    /// <summary>
    /// Reward cards still waiting to be shown; while any remain, enemy selection is ignored.
    /// </summary>
    private List<Card> rewards;

    private LoaderIcon loader;
    public LoaderIcon Loader 
    {
        get {return loader;}   
    }
    
    private SinglePlayerGame spg;
   
    /// <summary>
    /// When true, picking an enemy rolls a random result locally instead of starting a match.
    /// </summary>
    private bool simulation = false;


    void Awake()
    {
    }

    void Start()
    {
        spg = SinglePlayerGame.Instance;
        // Back in the menu no match is running, so IsScenario and GetLayout return their defaults.
        SinglePlayerGame.gameStarted = false;

        GameObject loaderGameObject = null;
        // The server has not yet answered the XP save; the loader stays until RemoveLoader
        // destroys it.
        if (spg.waitingForRewardResults)
        {
            Debug.Log("Saving Progress...");
            loaderGameObject = (GameObject)Instantiate(Resources.Load("Support/Loader"));
            Resources.UnloadUnusedAssets();
            loaderGameObject.transform.position = Camera.mainCamera.transform.position + new Vector3(0, 0, 5);
            loader = loaderGameObject.GetComponent<LoaderIcon>();
            loader.SetFeedbackText("Saving Progress...");
        }

        // No result means no match has just finished, so the bar simply shows the stored XP.
        if (spg.gameWon == null)
        {
            UpdateXP(spg.Experience);
            SetXPBarLevelText(spg.currentLevel);
        }
        else
        {
            // Set only if the save reply has already arrived; otherwise the level-up is shown
            // later through RemoveLoader.
            if (spg.gainedLevel)
            {
                HandleLevelUp();
            }

            if (spg.XPGained != null && spg.XPGained.Value > 0)
            {
                // Animates up to the already updated Experience value.
                HandleXPGain(spg.XPGained.Value);
            }
            else
            {
                UpdateXP(spg.Experience);
            }

            SetXPBarLevelText(spg.currentLevel);

            if (spg.gameWon == true)
            {
                // After a win every scenario slot is emptied, so PopulateEnemyList rolls new
                // enemies. After a loss the same opponents are offered again.
                spg.ClearScenarios();
            }
            
        }
        // Clearing the result stops it from being replayed on the next visit to this scene.
        spg.ClearResults();

        
        GameObject heroesGameObject = transform.Find ("Heroes").gameObject;
        
        // Each child of Heroes is one hero, and the arrays are sized to match.
        int cardCount = heroesGameObject.transform.GetChildCount();
        
        heroGameObjects = new GameObject[cardCount];
        heroes = new Hero[cardCount];
        heroPool = new List<Hero>(cardCount);
        
        int i = 0;
        foreach (Transform tf in heroesGameObject.transform)
        {
            heroGameObjects[i] = tf.gameObject;

            // A child's name needs at least four '-'-separated parts, with the card id in the
            // fourth. A shorter name or a non-numeric part throws.
            string[] split = tf.gameObject.name.Split('-');
            int id = int.Parse(split[3]);
            heroes[i] = CardManager.GetCopyOfCard(id) as Hero;
            
            i++;
        }

        for (int tabIndex = 0; tabIndex < SPConfig.SP_MAX_SELECTABLE_ENEMIES; tabIndex++)
        {        
            GameObject enemyTabResource = Resources.Load ("SP/EnemyTab") as GameObject;        
            // Tab n sits at y = 10.5 - n * 4.4167, so tab 2 is at about 1.67.
            GameObject enemyTab = Instantiate (enemyTabResource, new Vector3 (0.0f, -tabIndex * SinglePlayerManager.EnemyTabHeight + SinglePlayerManager.yOffset, -0.1f), Quaternion.identity) as GameObject;
            enemyTab.SetActiveRecursively (false);
        
            UIButton enemyTabButton = enemyTab.GetComponent<UIButton> ();
            enemyTabButton.AddValueChangedDelegate(this.EnemySelected);
            // The slot index travels with the button so that EnemySelected can find its tab.
            enemyTabButton.Data = tabIndex;

            EnemyTab enemyTabScript = enemyTab.GetComponent<EnemyTab>();
            enemyTabs[tabIndex] = enemyTabScript;
        }
        
        InitScenarioTabs();
        // RemoveLoader reaches this scene's loader and rewards through this static reference.
        SinglePlayerManager.Instance = this;
        
        OpenOfflineTutorialPopup();
    }

    /// <summary>
    /// Order matters: hero objects are detached and the pool refilled before the tabs draw heroes
    /// from it.
    /// </summary>
    private void InitScenarioTabs()
    {
        ClearEnemyTabs();
        PopulateHeroPool();
        PopulateEnemyList();
    }

    private void PopulateHeroPool()
    {
        heroPool.Clear();
        
        for (int i = 0; i < heroes.Length; i++)
        {
            heroPool.Add(heroes[i]);
        }            
    }
    private void PopulateEnemyList()
    {
        int slot = 0;
        int level = spg.currentLevel;
        // Example: level 1 yields levels 1, 1 and then 2 or 3. Level 5 yields 4, 5, 5 and then 6
        // or 7, each with even odds.
        if (level >= 2)
            InitEnemyTab(ref slot, level - 1);
        InitEnemyTab(ref slot, level);
        InitEnemyTab(ref slot, level);
        
        float extraLevel = UnityEngine.Random.Range(0.0f, 1.0f);

        // Near the cap the extra tab shrinks: level 39 gets a level 40 tab or none, and level 40
        // gets none. No enemy goes past 40, the top of GetStarRatingForLevel's range.
        if (extraLevel < 0.5 && level <= 39)
            InitEnemyTab(ref slot, level + 1);
        else if (level <= 38)
            InitEnemyTab(ref slot, level + 2);

        // Puts the line under the last filled tab. With 4 slots it sits at 12.53555 - 17.6668,
        // about -5.13.
        BottomLine.transform.position = new Vector3(0, -slot * EnemyTabHeight + 12.53555f, -0.1f);
    }
    private void InitEnemyTab(ref int slot, int level)
    {
        // A stored scenario is reused with its own hero; only empty slots roll a new scenario and
        // hero.
        if (spg.currentScenarios[slot] == null)
        {
            EnemyScenario.ScenarioType scenarioType = EnemyScenario.GetRandomScenario(level);

            int heroPoolCount = heroPool.Count;
            int random = UnityEngine.Random.Range(0, heroPoolCount);
            Hero hero = heroPool[random];
            // Removing the drawn hero stops tabs rolled in this pass from sharing one.
            heroPool.RemoveAt(random);

            int cardIndex = -1;
            // The hero's position in heroes is found by reference and indexes its game object.
            // Stored scenarios later find their object through heroIndex.
            for(int i = 0; i < heroes.Length; i++)
            {
                if(heroes[i] == hero)
                {
                    cardIndex = i;
                    break;
                }
            }        
            // The slot is not advanced on this early return.
            if(cardIndex == -1) 
                return;
            
            this.enemyTabs[slot].Init(scenarioType, hero, level, cardIndex, heroGameObjects[cardIndex]);
            spg.currentScenarios[slot] = this.enemyTabs[slot].scenario;
        }
        else
        {
            EnemyScenario sc = spg.currentScenarios[slot];
            this.enemyTabs[slot].Init(sc, heroGameObjects[sc.heroIndex]);
        }

        slot++;
    }

    private void ClearEnemyTabs()
    {
        
        for (int i = 0; i < heroGameObjects.Length; i++)
        {
            // Every hero object is detached and hidden before the tabs are rebuilt.
            heroGameObjects[i].transform.parent = null;
            heroGameObjects[i].SetActiveRecursively(false);
        }
        spg.chosenEnemy = null;
    }

    private void EnemySelected(IUIObject obj)
    {
        if (rewards != null && rewards.Count > 0)
            return;

        // Data holds the slot index set when the tab was created.
        int tabIndex = (int)obj.Data;
        SinglePlayerGame.gameStarted = true;

        spg.chosenEnemy = this.enemyTabs[tabIndex].scenario;

        FlurryCrossplatform.logEvent("Single Player: Chose Opponent");
        if(!simulation)
            StateMachine.Trigger(SM_EVENTS.AIOpponentSelected);      
        else
        {
            // In simulation, values below 0.6 are a win and below 0.9 a loss. The remaining 10%
            // keeps the earlier value of gameWon.
            float rand = UnityEngine.Random.Range(0.0f, 1.0f);
            if(rand < 0.6)
                spg.gameWon = true;
            else if (rand < 0.9)
                spg.gameWon = false;
    
            // The fixed 600 XP is only animated; Experience is not changed here.
            HandleGameResult(spg.gameWon.Value, 600);
        }
    }

    public void HandleGameResult(bool victory, int XPGained)
    {
        if (XPGained > 0)
            HandleXPGain(XPGained);
        // The tabs are rebuilt before ClearScenarios runs, so they still show the stored
        // scenarios.
        if (victory && simulation)
            InitScenarioTabs();
        if (victory)
            spg.ClearScenarios();
    }

    private void HandleXPGain(int XPGained)
    {
        float time = 2;
        // Experience already includes the gain, so the bar counts from oldXP - XPGained up to
        // oldXP over two seconds. It calls UpdateXP by name on each step.
        int oldXP = spg.Experience;
        int currentLevel = spg.currentLevel;

		// At the top level there is no next requirement to fill toward, so the bar is emptied.
		if (currentLevel == SPConfig.SP_MAX_LEVEL)
		{
			XPBarXPCount.Text = string.Empty;
			XPBar.Value = 0.0f;
			return;
		}

		iTween.ValueTo(gameObject,
	                         iTween.Hash("time", time,
	                                     "from", oldXP - XPGained,
	                                     "to", oldXP,
	                                     "easetype", iTween.EaseType.easeOutQuad,
	                                     "onupdate", "UpdateXP"));
    }

    private float GetProgressPercentage(int current)
    {
        int level = spg.currentLevel;
        // Gives the fraction of the current level's XP span. With requirements of 100 and 250
        // around the level, 175 XP gives 0.5. currentLevel must be at least 1.
        return ((float)(current - SPConfig.XPRequirements[level - 1]) / (float)(SPConfig.XPRequirements[level] - SPConfig.XPRequirements[spg.currentLevel - 1]));
    }   
    
    private void UpdateXP(int newXPvalue)
    {
        SetXPBarText(newXPvalue);
        
        XPBar.Value = GetProgressPercentage(newXPvalue);
    }

    private void SetXPBarText(int newXPvalue)
    {
        // At the top level the bar is hidden. Otherwise the text shows XP over the next level's
        // requirement, such as "120 / 250 XP".
        if (spg.currentLevel == SPConfig.SP_MAX_LEVEL)
        {
            XPBarXPCount.Text = string.Empty;
            XPBar.Hide(true);
        }
        else
            XPBarXPCount.Text = newXPvalue.ToString() + " / " + SPConfig.XPRequirements[spg.currentLevel] + " XP"; 
    }

    private void SetXPBarLevelText(int level)
    {
        XPBarPlayerLevel.Text = "Level " + level;
    }

    /// <summary>
    /// Runs both when the scene starts and when the delayed save reply arrives. Pending rewards are
    /// cleared once taken, so a second call finds null and does nothing, leaving the cards of a
    /// popup still shown.
    /// </summary>
    private void HandleLevelUp()
    {
        List<Card> newRewards = SinglePlayerGame.GetRewardCardList();

        if (newRewards == null)
            return;

        rewards = newRewards;

        // The level was already raised in handleSaveExperience, so the labels are refreshed.
        SetXPBarLevelText(spg.currentLevel);
        SetXPBarText(spg.Experience);

        string title = "* Level up *";
        string description; 

        // The wording changes with the count, for example "your 2 reward cards" against "your
        // reward card".
        if (rewards.Count > 1)
            description = string.Format("You are now level {0}!\n Tap to see your {1} reward cards.", spg.currentLevel, rewards.Count);
        else
            description = string.Format("You are now level {0}!\n Tap to see your reward card.", spg.currentLevel);

        // Closing the popup calls LevelUpPopupPressed, which starts the card viewer.
        SimplePopup._PopupSmall().Initialize(new DelegatePopup(this.LevelUpPopupPressed), title, description, true, -5f, false, false, true, true);
        SinglePlayerGame.ClearRewardCards();
    }

    private void LevelUpPopupPressed(bool response)
    {
		// Passes itself as the viewer's callback, so each close shows the next card until the list
		// is empty.
		if (rewards.Count > 0)
        {
            rewardCardViewer.BringIn(rewards[0], new DelegatePopup(this.LevelUpPopupPressed));
            rewards.RemoveAt(0);
        }
    }

    public void OpenScenarioInfoPopup()
    {
        string title = "* Single Player *";
        string description = "Select an opponent to play against. Each of them are located on special battlegrounds that might not be to your advantage!" +
            "\n\nPlaying grants you experience and levels. You'll be given a common card at every level, an uncommon card at every fifth level and a rare card at every tenth level.";
        SimplePopup._PopupLarge().Initialize(null, title, description, true, -5f, false, false, true, true);        
    }

    /// <summary>
    /// Static, so the offline notice appears once per application run rather than on every visit.
    /// </summary>
    static bool offlineModePopupShow = false;
    private void OpenOfflineTutorialPopup()
    {
        if(SinglePlayerGame.offlineGame && !offlineModePopupShow)
        {
            string title = "* Offline Mode *";
            string description = "You are currently not logged in. Please note that you don't gain any experience points from offline play.";
            SimplePopup._PopupSmall().Initialize(null, title, description, true, -5f, false, false, true, true);
            offlineModePopupShow = true;
        }    
    }

    public static void RemoveLoader()
    {
        // Acts only when this scene is up and showing a loader. A reply that arrives earlier is
        // handled by Start through gainedLevel instead.
        if (Instance != null && Instance.loader != null)
        {
            GameObject.Destroy(Instance.loader.gameObject);
            Instance.loader = null;
            Instance.HandleLevelUp();
        }
    }
}
