/*
 * Attaches a Card to a game object for components that look it up.
 */
using GarbeRio.GameEngine;
using UnityEngine;

public class IfCard : MonoBehaviour
{
	private Card card;

	public float fadeTime = 0.2f;

	public float transparencyLevel = 0.3f;

	public Card Card
	{
		get
		{
			return this.card;
		}
		set
		{
			this.card = value;
		}
	}
}
