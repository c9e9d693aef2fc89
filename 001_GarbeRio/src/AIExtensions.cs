/*
 * Scores how worthwhile a card draw is for the AI, returning zero unless hand and deck both have
 * room.
 */
using GarbeRio.GameEngine;

public static class AIExtensions
{
    public static int GetPriorityForCardDrawing(int amountToDraw, int cardsInHand, int cardsInDrawDeck)
    {
        // Needs two spare hand slots after drawing; the score then scales from 90 down as the hand
        // fills, truncated by integer division.
        int priority = (cardsInHand <= (GameConstants.MAX_HAND_SIZE - amountToDraw - 2) && cardsInDrawDeck > (amountToDraw - 2)) ? (90 * (GameConstants.MAX_HAND_SIZE - cardsInHand) / GameConstants.MAX_HAND_SIZE) : 0;
        return priority;
    }
}
