/*
 * Fills a UI tab that shows one enemy encounter. Awake finds the child labels and the face anchor
 * by name. Either Init overload then stores the EnemyScenario, writes the hero name, scenario name
 * and level text, moves the hero image onto the anchor and activates the tab. Init writes to
 * labels that Awake looks up, so Awake must run first.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class EnemyTab : MonoBehaviour 
{
	private SpriteText scenarioLabel;
	private SpriteText heroLevelLabel;
	private SpriteText heroNameLabel;
	private Transform heroImagePosition;
	
	[HideInInspector]
	public EnemyScenario scenario;
	
	void Awake()
	{
		scenarioLabel = transform.FindChild("ScenarioLabel").gameObject.GetComponent<SpriteText>();
		heroNameLabel = transform.FindChild("HeroNameLabel").gameObject.GetComponent<SpriteText>();
		heroLevelLabel = transform.FindChild("HeroLevelLabel").gameObject.GetComponent<SpriteText>();
		heroImagePosition = transform.FindChild("EnemyFace").gameObject.transform;
		
		if(scenarioLabel == null || heroNameLabel == null || heroLevelLabel == null)
			throw new System.Exception("Enemy tab Label(s) were missing!");
	}
	
	public void Init(EnemyScenario.ScenarioType scenarioType, Hero hero, int level, int heroIndex, GameObject heroImage)
	{
		// This overload builds the scenario itself and takes the star rating from the level, while
		// the other overload uses an existing scenario unchanged.
		int starRating = SinglePlayerGame.GetStarRatingForLevel(level);
		scenario = new EnemyScenario(scenarioType, hero, level, starRating, heroIndex);
		
		heroNameLabel.Text = hero.Name;
		// Replacing underscores gives readable names, so Two_Paths shows as "Two Paths".
		scenarioLabel.Text = scenarioType.ToString().Replace('_', ' ');
		heroLevelLabel.Text = "Level " + level;
		SetHeroImage(heroImage);
		
		gameObject.SetActiveRecursively(true);
	}
	
	public void Init(EnemyScenario scenario, GameObject heroImage)
	{
		this.scenario = scenario;
		
		heroNameLabel.Text = scenario.hero.Name;
		scenarioLabel.Text = scenario.scenarioType.ToString().Replace('_', ' ');
		heroLevelLabel.Text = "Level " + scenario.level;
		SetHeroImage(heroImage);
		
		gameObject.SetActiveRecursively(true);
	}
	
	private void SetHeroImage(GameObject heroImage)
	{
		// Parenting the image under the anchor makes it follow the tab, and copying the world
		// position snaps it onto the anchor.
		heroImage.transform.parent = heroImagePosition;
		heroImage.transform.position = heroImagePosition.position;
	}
}
