/*
 * A Unity component that draws one board node and handles input on it. SetNode finds the child
 * sprites and targeting markers. Start then subscribes to UI mode changes and plays an entrance
 * animation that is delayed by the node's distance to the nearer stronghold. Each fixed-update
 * step picks the base-image and resource-number frames from the node's active stats. Mode changes
 * switch the highlight markers, and card drops and clicks go to the main UI controller. SetNode
 * must run before Start, because every later handler uses the child references it fills.
 */
using System;
using UnityEngine;
using GarbeRio.GameEngine;

public class IfNode : MonoBehaviour
{
	public Node node;
	public GameObject testEffect;

	// Exposed stuff
	public Vector3 startMotionDistance;
	public float startMotionTime;
	public float startFadeInTime;

	/// <summary>
	/// These child references stay null until SetNode runs.
	/// </summary>
	private PackedSprite baseImage;
	private IfTargeting movementTargeting;
	private PackedSprite resourceNumber;
	private PackedSprite shadow;
	private IfTargeting spellTargeting;
	private IfUnitChosen unitChosen;

	void Start()
	{
		MainGameUIController.UIModeChanged += new MainGameUIController.UIModeChangedHandler(HandleUIModeChanged);
		// Clearing the colour hides the base image until the delayed fade-in starts.
		baseImage.SetColor(Color.clear);
		GameStartAnimation();
	}

	void OnDisable()
	{
		// Removing a fresh delegate instance works because delegate equality compares the target
		// object and the method.
		MainGameUIController.UIModeChanged -= new MainGameUIController.UIModeChangedHandler(HandleUIModeChanged);
	}

	public void OnEZDragDrop(EZDragDropParams parms)
	{
		if (parms.evt == EZDragDropEvent.Dropped)
		{
			IfCard card = parms.dragObj.gameObject.GetComponent<IfCard>();

			if (card != null)
			{
				bool playingHandled = false;
				// The UI controller decides whether the drop plays a creature here; only a handled
				// drop is flagged and clears the selection.
				playingHandled = MainGameUIController.Instance.PlayCreatureTo(node);

                if (playingHandled)
                {
                    parms.dragObj.DropHandled = true;
                    MainGameUIController.Instance.DeselectAll();
                }
			}
		}
	}

	void GameStartAnimation()
	{
		//Add offset
		Vector3 dif = startMotionDistance;
		// The node is first pushed back by the negated offset, so the MoveBy below brings it back
		// to where it was placed.
		dif.Scale(new Vector3(-1, -1, -1));
		gameObject.transform.Translate(dif);

		int distanceP1 = node.Grid.GetDistanceBetweenNodes(node, Game.Instance.Players[0].Stronghold);
		int distanceP2 = node.Grid.GetDistanceBetweenNodes(node, Game.Instance.Players[1].Stronghold);

		int distance = distanceP1;
		// For example, distances 3 and 5 give 3, so fading and motion start after 0.6 seconds;
		// nodes near either stronghold appear first.
		if (distanceP2 < distanceP1) distance = distanceP2;
		iTweenHelper.FadeInGameObject(baseImage.gameObject, startFadeInTime, distance*0.2f, 1, true, false);
		iTweenHelper.FadeInGameObject(shadow.gameObject, startFadeInTime, distance*0.2f, 1, true, false);
		iTweenHelper.FadeInGameObject(resourceNumber.gameObject, startFadeInTime, distance*0.2f, 1, true, false);

		iTween.MoveBy(gameObject, iTween.Hash("amount", startMotionDistance, "time",  startMotionTime, "delay", (0.2f*distance), "easetype", iTween.EaseType.linear));
	}

	public void SetNode(Node n)
	{
		//Child objects
		baseImage = gameObject.transform.FindChild("Base image").gameObject.GetComponent<PackedSprite>();
		movementTargeting = gameObject.transform.FindChild("Movement targeting").gameObject.GetComponent<IfTargeting>();
		spellTargeting = gameObject.transform.FindChild("Spell targeting").gameObject.GetComponent<IfTargeting>();
		resourceNumber = gameObject.transform.FindChild("Resource number").gameObject.GetComponent<PackedSprite>();
		shadow = gameObject.transform.FindChild("Shadow").gameObject.GetComponent<PackedSprite>();
		unitChosen = gameObject.transform.FindChild("Unit chosen").gameObject.GetComponent<IfUnitChosen>();

		node = n;

		if (CHEATS.DisableNodeGridShadows) 
		{
			Destroy(shadow);
		}
	}

	//Modifications to the UI when a state changes
	void HandleUIModeChanged(MainGameUIController.UI_MODE newMode, MainGameUIController.UI_MODE oldMode)
	{
		//Target
		Node target = node;

		//Remove all old effects
		turnOffEffects();

		// Effects were cleared above, so only the new mode's marker shows, and modes not listed
		// leave every marker off.
		switch (newMode)
		{
		case MainGameUIController.UI_MODE.NEUTRAL_NODE_SELECTION: case MainGameUIController.UI_MODE.ANY_NODE_SELECTION:
			Card abilityCard = MainGameUIController.Instance.AbilityCard;
			// An invalid ability target returns early and leaves this node without a highlight.
			if (!Customization.ValidateAbilityTarget(Game.Instance, abilityCard.Owner, abilityCard, target)) return;
			movementTargeting.StartAnimation();
			break;
		case MainGameUIController.UI_MODE.CARD_INSPECT:
			Creature creatureSelected = MainGameUIController.Instance.SelectedCard() as Creature;
			if (creatureSelected == null) break;
			// Entering takes priority. Otherwise, if the selected creature is the card on this
			// node, the chosen marker shows.
			if (Customization.CanEnterNode(creatureSelected, this.node))
				movementTargeting.StartAnimation();
			else if (creatureSelected == this.node.Card)
				unitChosen.StartAnimation();
			break;
		case MainGameUIController.UI_MODE.UNIT_DEPLOY:
			Creature handSelected = MainGameUIController.Instance.SelectedCard() as Creature;
			// Only an empty node is highlighted, and only when the turn player can play the
			// selected card and deploy it here.
			if (node.Card == null && Customization.CanHandCardBePlayed(Game.Instance, handSelected, Game.Instance.PlayerIDWithTurn) 
				&& Customization.CanDeployToNode(Game.Instance.PlayerIDWithTurn, handSelected, node))
				movementTargeting.StartAnimation();
			break;
		}
	}

	void FixedUpdate()
	{
		// During a fight, or while events are disallowed, the node keeps the last frames it drew.
		if (MainGameUIController.Instance.OngoingFight) return;
		if (!MainSupport.AllowEvents()) return;

		//See which color the node is to be drawn, depending on neutrality
		Player.PLAYER_ID localPlayerID = Game.Instance.LocalPlayerID;
		// In local AI games P1 is always treated as the local player, so P1-controlled nodes use
		// the conquered index 0.
		if (Game.Instance.Type == Game.GameType.LOCAL_AI) localPlayerID = Player.PLAYER_ID.P1;
		NodeStats nodeStats = node.GetActiveStats() as NodeStats;

		string resAnimPrefix = string.Empty;
		string nameOfBaseAnim = "Normal";
		// This stays null when the type is null or unmatched, and then the resource number sprite
		// is left untouched.
		int? resAnimOrderNumber = null;
		if (nodeStats.type != null)
		{
			switch ((NodeStats.NODE_TYPE) nodeStats.type)
			{
			case NodeStats.NODE_TYPE.CARDS_1:
				nameOfBaseAnim = "Card";
				resAnimPrefix = "Card";
				resAnimOrderNumber = 0;
				break;
			case NodeStats.NODE_TYPE.CARDS_2:
				nameOfBaseAnim = "Card";
				resAnimPrefix = "Card";
				resAnimOrderNumber =  1;
				break;
			case NodeStats.NODE_TYPE.DEPLOY:
				nameOfBaseAnim = "Deployment";
				resAnimPrefix = "Deployment";
				resAnimOrderNumber = 0;
				break;
			case NodeStats.NODE_TYPE.RESOURCE_1:
				nameOfBaseAnim = "Resource";
				resAnimPrefix = "Resource";
				resAnimOrderNumber = 0;
				break;
			case NodeStats.NODE_TYPE.RESOURCE_2:
				nameOfBaseAnim = "Resource";
				resAnimPrefix = "Resource";
				resAnimOrderNumber = 1;
				break;
			case NodeStats.NODE_TYPE.STRONGHOLD:
				nameOfBaseAnim = "Stronghold";
				resAnimPrefix = "Resource";
				resAnimOrderNumber = 1;
				break;
			}
		}
		// The base index is 2 for neutral, 0 for the local player and 1 for anything else,
		// including a null controller. For example, an opponent's stronghold plays "Stronghold"
		// index 1 and "Resource_conquered" index 1. The owner check casts PLAYER_ID to NodeOwner,
		// so the two enums' values must line up.
		if (nodeStats.controlledBy != null && nodeStats.controlledBy == Node.NodeOwner.NEUTRAL)
		{
			resAnimPrefix += "_neutral";
			baseImage.PlayAnim(nameOfBaseAnim, 2);
		}
		else if (nodeStats.controlledBy != null && nodeStats.controlledBy == (Node.NodeOwner) localPlayerID)
		{
			resAnimPrefix += "_conquered";
			baseImage.PlayAnim(nameOfBaseAnim, 0);
		}
		else
		{
			resAnimPrefix += "_conquered";
			baseImage.PlayAnim(nameOfBaseAnim, 1);
		}
		// Pausing holds the chosen frame, so the sprite acts as a still image.
		baseImage.PauseAnim();
		if (resAnimOrderNumber != null) 
		{
			resourceNumber.PlayAnim(resAnimPrefix, (int)resAnimOrderNumber);
			resourceNumber.PauseAnim();
			resourceNumber.Hide(false);
		}
	}

	void turnOffEffects()
	{
		spellTargeting.StopAnimation();
		movementTargeting.StopAnimation();
		unitChosen.StopAnimation();
	}

	public void Click()
	{
		// Selection gets the first chance; tips appear only when SelectNode did not take the
		// click.
		bool eventHandled = MainGameUIController.Instance.SelectNode(node);
		if (!eventHandled)
		{
			NodeStats nodeStats = node.GetActiveStats() as NodeStats;
			if (nodeStats.type != null)
			{
				switch ((NodeStats.NODE_TYPE) nodeStats.type)
				{
				case NodeStats.NODE_TYPE.CARDS_1:
					break;
				case NodeStats.NODE_TYPE.CARDS_2: 
					break;
				case NodeStats.NODE_TYPE.DEPLOY: 
					if (SaveManager.GetShowTips()) Tip._CreateTip(Tip.TIP_ID.DEPLOYMENT_LOCATION, this.transform.position);
					break;
				case NodeStats.NODE_TYPE.RESOURCE_1: 
					if (SaveManager.GetShowTips()) Tip._CreateTip(Tip.TIP_ID.RESOURCE_LOCATION, this.transform.position);
					break;
				case NodeStats.NODE_TYPE.RESOURCE_2: 
					if (SaveManager.GetShowTips()) Tip._CreateTip(Tip.TIP_ID.RESOURCE_LOCATION, this.transform.position);
					break;
				case NodeStats.NODE_TYPE.STRONGHOLD: 
					//Is own stronghold
					if (SaveManager.GetShowTips()) 
					{
						// Both enums are compared as ints. Unlike FixedUpdate, this uses
						// LocalPlayerID unchanged, even in local AI games.
						if ((int)Customization.NodeOwner(node) == (int)Game.Instance.LocalPlayerID) Tip._CreateTip(Tip.TIP_ID.STRONGHOLD_PLAYER, this.transform.position);
						else Tip._CreateTip(Tip.TIP_ID.STRONGHOLD_OPPONENT, this.transform.position);
					}
					break;
				}
			}
		}
	}
}
