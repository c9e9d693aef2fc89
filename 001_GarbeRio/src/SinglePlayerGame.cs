/*
 * Keeps single-player progress in a lazily created singleton: experience, level, rolled enemy
 * scenarios, the chosen enemy and the last match result. Creating the instance restores XP from
 * the local save when there is no session, and otherwise asks the server for it. SetResult adds XP
 * through the Experience setter, which saves locally and, with a session, sends the old and new XP
 * to the server. The reply in handleSaveExperience adds reward cards, raises the level and has the
 * manager drop its loader. Static helpers read the chosen scenario only while a game is started.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GarbeRio.GameEngine;

public class SinglePlayerGame
{
    private static SinglePlayerGame instance;

    public int currentLevel = 1;

    private int currentXP;
    public int Experience
    {
        get { return currentXP; }
        // Order matters here: SaveState and GotLevelUp read the old value from currentXP before it
        // is overwritten, so the server receives both the old and the new XP.
        set {
            SaveState(currentXP, value);
            SinglePlayerGame.GotLevelUp(currentXP, value, currentLevel);
            currentXP = value;
        }
    }

    /// <summary>
    /// One entry per selectable enemy tab. A null entry is rolled afresh by the manager, and a
    /// filled one is shown again.
    /// </summary>
    public EnemyScenario[] currentScenarios = new EnemyScenario[SPConfig.SP_MAX_SELECTABLE_ENEMIES];

    public static bool gameStarted = false;
    public bool? gameWon = null;
    public int? XPGained = null;
    public bool gainedLevel = false;
    /// <summary>
    /// Static, so ResetState leaves it alone; RestoreState recomputes it from the session id.
    /// </summary>
    public static bool offlineGame = false;
    public EnemyScenario chosenEnemy = null;
    public string[] rewards = null;
    public bool waitingForRewardResults = false;

    public static void Init()
    {
        instance = SinglePlayerGame.Instance;
    }
    public static SinglePlayerGame Instance
    {
        get
        {
            if (SinglePlayerGame.instance == null)
            {
                SinglePlayerGame.instance = new SinglePlayerGame();
                // The static field is assigned before RestoreState runs, because RestoreState
                // writes through it.
                SinglePlayerGame.instance.RestoreState();
            }
            return SinglePlayerGame.instance;
        }
    }
    /// <summary>
    /// The next Instance access builds a fresh object and restores its state again.
    /// </summary>
    public static void ResetState() {
        SinglePlayerGame.instance = null;
        SinglePlayerGame.gameStarted = false;
    }
    private SinglePlayerGame()
    {
    }

    public void SetResult(bool won, bool forfeit)
    {
        this.gameWon = won;
        
       
        // Offline play records only the outcome; XPGained stays null, so no XP is added or saved.
        if (offlineGame)
            return;

        if (won)
        {
            XPGained = GetXPGainFromScenario();
        }
        else
        {
            if (!forfeit)
                XPGained = SPConfig.SP_XP_POINTS_FOR_DEFEAT;
            else
                XPGained = SPConfig.SP_XP_POINTS_FOR_FORFEIT;
        }
        
        // Goes through the setter, which saves the new total and may start the level-up reply.
        Experience = currentXP + XPGained.Value;
    }
    public void ClearResults()
    {
        gameWon = null;
        XPGained = null;
        gainedLevel = false;
    }
    public int GetXPGainFromScenario()
    {
        // Example: a level 10 enemy with 2 stars gives 4 * 109 = 436 base XP and 25 * (2 - 3) =
        // -25 star XP. The scenario bonus is added and the total multiplier applied after that.
        // Ratings below 3 lower the gain.
        int pureWinXP = 4 * (99 + this.chosenEnemy.level);
        int starBonusXP = 25 * (this.chosenEnemy.starRating - 3);

        int scenarioBonusXP = EnemyScenario.GetScenarioBonus((int)chosenEnemy.scenarioType) * SPConfig.SP_SCENARIO_BONUS_EXPERIENCE_GAIN_MULTIPLIER;

        int totalXPGain = (pureWinXP + starBonusXP + scenarioBonusXP) * SPConfig.SP_TOTAL_EXPERIENCE_GAIN_MULTIPLIER;

        return totalXPGain;
    }
    public void ClearScenarios()
    {
        for (int i = 0; i < currentScenarios.Length; i++)
        {
            currentScenarios[i] = null;
        }
    }

    public static void PlayDeckSelected(int saveSlot)
    {
        FlurryCrossplatform.logEvent("Single Player: Deck Selection: Chose Deck");
        GridTest.StartOfflineGame(false, saveSlot);
    }

    public static bool IsScenario(EnemyScenario.ScenarioType scenarioType)
    {
        // Returns false when there is no instance or no enemy has been picked yet; EnemySelected
        // sets gameStarted and chosenEnemy together.
        if (instance == null || !SinglePlayerGame.gameStarted)
            return false;

        if (instance.chosenEnemy.scenarioType == scenarioType)
            return true;

        return false;
    }

	public static string GetLayout() {
        if (SinglePlayerGame.instance != null && SinglePlayerGame.gameStarted)
        {
            EnemyScenario.ScenarioType type = instance.chosenEnemy.scenarioType;
            return EnemyScenario.GetLayout(type);
        }
        else
            return null;
	}

    public static int GetStarRatingForLevel(int enemyLevel)
    {
        // The bands are 1-4, 5-10, 11-18, 19-28 and 29-40; for example, level 12 gives 3 stars.
        // Any level outside 1 to 40 throws.
        if(enemyLevel >=1 && enemyLevel <= 4)
            return 1; 
        if(enemyLevel >=5 && enemyLevel <= 10)
            return 2;
        if(enemyLevel >= 11 && enemyLevel <= 18)
            return 3;
        if (enemyLevel >= 19 && enemyLevel <= 28)
            return 4;
        if (enemyLevel >= 29 && enemyLevel <= 40)
            return 5;

        throw new Exception("Invalid enemy level " + enemyLevel);
    }

    private void SaveState(int oldXP, int newXP)
    {
        // A session id of -1 means offline. Then only the local save is written, and no reply will
        // arrive.
        if (ConnectionManager._SessionId != -1)
        {
            // Cleared again in handleSaveExperience; while it is set, the manager shows a loader.
            waitingForRewardResults = true;
            MessageCreator._SetSinglePlayerExperience(new DelegateSetExperienceResult(handleSaveExperience), oldXP, newXP);
        }

        SaveManager.SetSPexperience(newXP);
    }
    private void RestoreState()
    {
        offlineGame = ConnectionManager._SessionId == -1;

        if (offlineGame)
        {
            // Offline, the level is derived from the saved XP.
            instance.SetExperienceFromSave(SaveManager.GetSPexperience());
        }
        else
            MessageCreator._GetUserInformation(new DelegateGetUserInformation(MainSupport.UserInformationReceiver));
    }
    
    /// <summary>
    /// A non-empty reply means a level-up: each non-empty id between ';' separators is a reward
    /// card, and the level goes up by exactly one whatever the number of cards. A failed save
    /// counts as no level-up.
    /// </summary>
    private void handleSaveExperience(string error, string rewardCards)
    {
        if (error != null || rewardCards.Length == 0)
        {        
            DebugSupport.Print("No level up");
            rewards = null;
        }
        else 
        {
            // A trailing or doubled ';' produces empty entries, which both users of the array
            // skip.
            rewards = rewardCards.Split(new char[]{';'});
            AddRewardCardstoCardpool(rewards);
            
            ++currentLevel;
            gainedLevel = true;

            DebugSupport.Print("Level up! new level " + currentLevel + " rewards " + rewardCards);
        }

        // RemoveLoader also shows the level-up popup when the manager scene is already up with a
        // loader.
        waitingForRewardResults = false;
        SinglePlayerManager.RemoveLoader();
        DebugSupport.Print(error == null ? "experience saved" : "experience not saved: " + error);
    }
    private void AddRewardCardstoCardpool(string[] cards) 
    {
        for (int i = 0; i < cards.Length; i++) 
            if (cards[i].Length != 0) 
            {
                int cardId = int.Parse(cards[i]);
                CardStorage.Instance.AddCardToPool(cardId);
            }
    }

    public static List<Card> GetRewardCardList()
    {
        if (instance.rewards == null)
            return null;

        // Three is only the starting capacity; every non-empty id is returned.
        List<Card> cards = new List<Card>(3);
        
        foreach (string id in instance.rewards)
            if (id.Length != 0)
            {
                int intID = int.Parse(id);
                cards.Add(CardManager.GetCopyOfCard(intID));
            }

        return cards;
    }
    public static void ClearRewardCards()
    {
        instance.rewards = null;
    }

    public void SetExperienceFromSave(int experience)
    {
        currentXP = experience;

        // The level is the first index whose requirement exceeds the XP. For instance, with
        // requirements 0, 100 and 250, 120 XP gives level 2. XP at or above the last requirement
        // leaves currentLevel unchanged.
        for (int i = 0; i < SPConfig.XPRequirements.Length; i++)
        {
            if (currentXP < SPConfig.XPRequirements[i]) 
            {
                currentLevel = i;
                break;
            }
        }
    }
    public static bool GotLevelUp(int oldXP, int newXP, int level)
    {
        int gainedXP = newXP - oldXP;

        // Equivalent to newXP >= XPRequirements[level]. The level is used as an index, so it must
        // be below the array length.
        if (oldXP + gainedXP >= SPConfig.XPRequirements[level])
        {
            return true;
        }

        return false;
        
    }
    public static bool GotLevelUp(int oldXP, int newXP, ref int level)
    {
        // Uses the same search as SetExperienceFromSave but on oldXP, writing the result back
        // through ref. If no requirement exceeds oldXP, the caller's level is kept.
        for (int i = 0; i < SPConfig.XPRequirements.Length; i++)
        {
            if (oldXP < SPConfig.XPRequirements[i]) 
            {
                level = i;
                break;
            }
        }

        return GotLevelUp(oldXP, newXP, level);
    }

}
