public static class AIExtensions
{
    public static int GetPriorityForCardDrawing(int amountToDraw, int cardsInHand, int cardsInDrawDeck)
    {
        // Draw 2 with 3 in hand: 3 <= 4, so priority is 90*5/8 = 56.
        int priority = (cardsInHand <= (8 - amountToDraw - 2) && cardsInDrawDeck > (amountToDraw - 2)) ? (90 * (8 - cardsInHand) / 8) : 0;
        return priority;
    }
}
