/*
 * Builds fixed card lists for computer opponents in single-player play, chosen by a deck number
 * and a star rating. GetSingleplayerAIDeck maps each accepted deck number onto one of four deck
 * families and the rating onto one of three tiers. It then calls the matching private filler,
 * which appends CardInfo objects to a fresh ArrayList in a fixed order. The fillers share no state
 * and work only on the list they are handed, so every call yields a new, independent list, while
 * unrecognised deck/rating pairs raise NotImplementedException instead of returning an empty list.
 */
using System;
using System.Collections;

using static GarbeRio.GameEngine.Deck;

public static class SinglePlayerDecks
{
    /// <summary>
    /// Used only as the starting capacity of the ArrayList, so it sizes the buffer but caps
    /// nothing, because Add grows the list past it. The largest fillers here (SetDeck13Rating1 and
    /// SetDeck65Rating1) append exactly 34 cards, so none of them forces a resize; a filler that
    /// added more would still work, with one regrowth.
    /// </summary>
    private const int MAX_DECK_SIZE = 34;

    /// <summary>
    /// Deck numbers 13 and 2 share one card set, as do 47 and 50, and 65 and 79, while 62 stands
    /// alone. Any rating of 3 or more gets the tier-3 list, so a rating of 5 behaves like 3.
    /// Ratings of 0 or below, and any deck number outside those seven, reach the final else and
    /// throw.
    /// </summary>
    public static ArrayList GetSingleplayerAIDeck(int deckId, int starRating)
    {
        // Allocated before the branch tests, so on the throwing path it is simply dropped.
        ArrayList cards = new ArrayList(MAX_DECK_SIZE);

        // This tier-3 test must stay ahead of the tier-2 test below, because that one uses >= 2
        // rather than == 2. If the two were swapped, a rating of 3 for deck 2 or 13 would get the
        // tier-2 list.
        if ((deckId == 13 || deckId == 2) && starRating >= 3)
        {
            SetDeck13Rating3(cards);
        }
        else if ((deckId == 13 || deckId == 2) && starRating >= 2)
        {
            SetDeck13Rating2(cards);
        }
        else if ((deckId == 13 || deckId == 2) && starRating == 1)
        {
            SetDeck13Rating1(cards);
        }
        else if ((deckId == 47 || deckId == 50) && starRating >= 3)
        {
            SetDeck47Rating3(cards);
        }
        else if ((deckId == 47 || deckId == 50) && starRating == 2)
        {
            SetDeck47Rating2(cards);
        }
        else if ((deckId == 47 || deckId == 50) && starRating == 1)
        {
            SetDeck47Rating1(cards);
        }
        else if (deckId == 62 && starRating >= 3)
        {
            SetDeck62Rating3(cards);
        }
        else if (deckId == 62 && starRating == 2)
        {
            SetDeck62Rating2(cards);
        }
        else if (deckId == 62 && starRating == 1)
        {
            SetDeck62Rating1(cards);
        }
        else if ((deckId == 65 || deckId == 79) && starRating >= 3)
        {
            SetDeck65Rating3(cards);
        }
        else if ((deckId == 65 || deckId == 79) && starRating == 2)
        {
            SetDeck65Rating2(cards);
        }
        else if ((deckId == 65 || deckId == 79) && starRating == 1)
        {
            SetDeck65Rating1(cards);
        }
        else
        {
            throw new NotImplementedException("Deck " + deckId + " rating " + starRating + " isn't in use");
        }

        // The caller gets the only reference to this list, so changing it does not affect later
        // calls, which rebuild every card from scratch.
        return cards;
    }


    /// <summary>
    /// Tier-3 list for decks 13 and 2, with 30 cards in total and no value added more than three
    /// times. Like every filler in this class it only calls Add, so passing it a list that already
    /// holds cards would stack the new cards after the existing ones.
    /// </summary>
    private static void SetDeck13Rating3(ArrayList cards)
    {
        cards.Add(new CardInfo(4));
        cards.Add(new CardInfo(4));
        cards.Add(new CardInfo(4));

        cards.Add(new CardInfo(7));
        cards.Add(new CardInfo(7));

        cards.Add(new CardInfo(11));
        cards.Add(new CardInfo(11));
        cards.Add(new CardInfo(11));

        cards.Add(new CardInfo(12));
        cards.Add(new CardInfo(12));
        cards.Add(new CardInfo(12));

        cards.Add(new CardInfo(15));
        cards.Add(new CardInfo(15));

        cards.Add(new CardInfo(17));

        cards.Add(new CardInfo(31));
        cards.Add(new CardInfo(31));
        cards.Add(new CardInfo(31));

        cards.Add(new CardInfo(46));
        cards.Add(new CardInfo(46));
        cards.Add(new CardInfo(46));

        cards.Add(new CardInfo(72));
        cards.Add(new CardInfo(72));
        cards.Add(new CardInfo(72));

        cards.Add(new CardInfo(74));
        cards.Add(new CardInfo(74));
        cards.Add(new CardInfo(74));

        // Added after the block of 74s rather than in numeric order, so the list is not sorted by
        // value, and nothing in this class reorders or shuffles it.
        cards.Add(new CardInfo(32));

        cards.Add(new CardInfo(59));
        cards.Add(new CardInfo(59));
        cards.Add(new CardInfo(59));
    }


    /// <summary>
    /// Tier-2 list for decks 13 and 2, with 32 cards. It trades several of the tier-3 triples for
    /// single copies of values such as 33, 34, 37, 51, 58 and 63.
    /// </summary>
    private static void SetDeck13Rating2(ArrayList cards)
    {
        cards.Add(new CardInfo(4));
        cards.Add(new CardInfo(4));

        cards.Add(new CardInfo(7));
        cards.Add(new CardInfo(7));

        cards.Add(new CardInfo(11));
        cards.Add(new CardInfo(11));
        cards.Add(new CardInfo(11));

        cards.Add(new CardInfo(12));
        cards.Add(new CardInfo(12));

        cards.Add(new CardInfo(15));
        cards.Add(new CardInfo(15));

        cards.Add(new CardInfo(17));

        cards.Add(new CardInfo(31));
        cards.Add(new CardInfo(31));

        cards.Add(new CardInfo(46));
        cards.Add(new CardInfo(46));
        cards.Add(new CardInfo(46));

        cards.Add(new CardInfo(69));

        cards.Add(new CardInfo(72));
        cards.Add(new CardInfo(72));

        cards.Add(new CardInfo(74));
        cards.Add(new CardInfo(74));
        cards.Add(new CardInfo(74));

        cards.Add(new CardInfo(32));
        cards.Add(new CardInfo(33));
        cards.Add(new CardInfo(34));

        cards.Add(new CardInfo(37));

        cards.Add(new CardInfo(51));

        cards.Add(new CardInfo(58));
        cards.Add(new CardInfo(59));
        cards.Add(new CardInfo(59));

        cards.Add(new CardInfo(63));
    }


    /// <summary>
    /// Tier-1 list for decks 13 and 2, with 34 cards, matching MAX_DECK_SIZE exactly. It spreads
    /// those cards over 25 distinct values: 18 singles, five doubles (9, 15, 72, 32, 58) and two
    /// triples (17, 31), giving 18 + 10 + 6 = 34.
    /// </summary>
    private static void SetDeck13Rating1(ArrayList cards)
    {
        cards.Add(new CardInfo(4));

        cards.Add(new CardInfo(7));

        cards.Add(new CardInfo(9));
        cards.Add(new CardInfo(9));

        cards.Add(new CardInfo(11));

        cards.Add(new CardInfo(12));

        cards.Add(new CardInfo(15));
        cards.Add(new CardInfo(15));

        cards.Add(new CardInfo(16));

        cards.Add(new CardInfo(17));
        cards.Add(new CardInfo(17));
        cards.Add(new CardInfo(17));

        cards.Add(new CardInfo(31));
        cards.Add(new CardInfo(31));
        cards.Add(new CardInfo(31));

        cards.Add(new CardInfo(46));

        cards.Add(new CardInfo(67));

        cards.Add(new CardInfo(69));

        cards.Add(new CardInfo(72));
        cards.Add(new CardInfo(72));

        cards.Add(new CardInfo(74));

        cards.Add(new CardInfo(32));
        cards.Add(new CardInfo(32));
        cards.Add(new CardInfo(34));

        cards.Add(new CardInfo(35));

        cards.Add(new CardInfo(36));

        cards.Add(new CardInfo(48));

        cards.Add(new CardInfo(51));

        cards.Add(new CardInfo(55));

        cards.Add(new CardInfo(58));
        cards.Add(new CardInfo(58));

        cards.Add(new CardInfo(59));

        cards.Add(new CardInfo(63));

        cards.Add(new CardInfo(70));
    }


    /// <summary>
    /// Tier-3 list for decks 47 and 50, with 30 cards over twelve values. Seven of those values
    /// appear three times, four appear twice and 54 once, giving 21 + 8 + 1 = 30.
    /// </summary>
    private static void SetDeck47Rating3(ArrayList cards)
    {
        cards.Add(new CardInfo(19));
        cards.Add(new CardInfo(19));
        cards.Add(new CardInfo(19));

        cards.Add(new CardInfo(20));
        cards.Add(new CardInfo(20));

        cards.Add(new CardInfo(21));
        cards.Add(new CardInfo(21));
        cards.Add(new CardInfo(21));

        cards.Add(new CardInfo(27));
        cards.Add(new CardInfo(27));
        cards.Add(new CardInfo(27));

        cards.Add(new CardInfo(28));
        cards.Add(new CardInfo(28));
        cards.Add(new CardInfo(28));

        cards.Add(new CardInfo(49));
        cards.Add(new CardInfo(49));
        cards.Add(new CardInfo(49));

        cards.Add(new CardInfo(53));
        cards.Add(new CardInfo(53));

        cards.Add(new CardInfo(54));

        cards.Add(new CardInfo(57));
        cards.Add(new CardInfo(57));

        cards.Add(new CardInfo(71));
        cards.Add(new CardInfo(71));
        cards.Add(new CardInfo(71));

        cards.Add(new CardInfo(75));
        cards.Add(new CardInfo(75));
        cards.Add(new CardInfo(75));

        cards.Add(new CardInfo(66));
        cards.Add(new CardInfo(66));
    }


    /// <summary>
    /// Tier-2 list for decks 47 and 50, with 32 cards. It adds 39, 40, 42 and 73, which are values
    /// the 65/79 lists also use.
    /// </summary>
    private static void SetDeck47Rating2(ArrayList cards)
    {
        cards.Add(new CardInfo(19));
        cards.Add(new CardInfo(19));

        cards.Add(new CardInfo(20));
        cards.Add(new CardInfo(20));

        cards.Add(new CardInfo(21));
        cards.Add(new CardInfo(21));

        cards.Add(new CardInfo(25));

        cards.Add(new CardInfo(26));

        cards.Add(new CardInfo(27));
        cards.Add(new CardInfo(27));
        cards.Add(new CardInfo(27));

        cards.Add(new CardInfo(28));

        cards.Add(new CardInfo(49));
        cards.Add(new CardInfo(49));
        cards.Add(new CardInfo(49));

        cards.Add(new CardInfo(53));

        cards.Add(new CardInfo(54));

        cards.Add(new CardInfo(56));

        cards.Add(new CardInfo(57));

        cards.Add(new CardInfo(71));
        cards.Add(new CardInfo(71));
        cards.Add(new CardInfo(71));

        cards.Add(new CardInfo(75));
        cards.Add(new CardInfo(75));

        // The values from here to the end (39, 40, 42, 66, 73) come after the 75s rather than in
        // numeric order.
        cards.Add(new CardInfo(39));
        cards.Add(new CardInfo(39));

        cards.Add(new CardInfo(40));

        cards.Add(new CardInfo(42));

        cards.Add(new CardInfo(66));
        cards.Add(new CardInfo(66));

        cards.Add(new CardInfo(73));
        cards.Add(new CardInfo(73));
    }


    /// <summary>
    /// Tier-1 list for decks 47 and 50, with 33 cards, one under MAX_DECK_SIZE. It holds mostly
    /// single copies, and 27 is its only triple.
    /// </summary>
    private static void SetDeck47Rating1(ArrayList cards)
    {
        cards.Add(new CardInfo(19));

        cards.Add(new CardInfo(20));
        cards.Add(new CardInfo(20));

        cards.Add(new CardInfo(21));

        cards.Add(new CardInfo(22));

        cards.Add(new CardInfo(23));
        cards.Add(new CardInfo(23));

        cards.Add(new CardInfo(25));

        cards.Add(new CardInfo(26));

        cards.Add(new CardInfo(27));
        cards.Add(new CardInfo(27));
        cards.Add(new CardInfo(27));

        cards.Add(new CardInfo(28));

        cards.Add(new CardInfo(49));
        cards.Add(new CardInfo(49));

        cards.Add(new CardInfo(53));
        cards.Add(new CardInfo(53));

        cards.Add(new CardInfo(56));
        cards.Add(new CardInfo(56));

        cards.Add(new CardInfo(57));

        cards.Add(new CardInfo(71));
        cards.Add(new CardInfo(71));

        cards.Add(new CardInfo(75));

        cards.Add(new CardInfo(39));

        cards.Add(new CardInfo(41));

        cards.Add(new CardInfo(42));

        cards.Add(new CardInfo(43));

        cards.Add(new CardInfo(44));

        cards.Add(new CardInfo(45));

        cards.Add(new CardInfo(60));

        cards.Add(new CardInfo(66));
        cards.Add(new CardInfo(66));

        cards.Add(new CardInfo(73));
    }


    /// <summary>
    /// Tier-3 list for deck 62, with 30 cards made of eleven values. Each value has three copies
    /// except 11, 16 and 31, which have two, giving 8 × 3 + 3 × 2 = 30.
    /// </summary>
    private static void SetDeck62Rating3(ArrayList cards)
    {
        cards.Add(new CardInfo(33));
        cards.Add(new CardInfo(33));
        cards.Add(new CardInfo(33));

        cards.Add(new CardInfo(34));
        cards.Add(new CardInfo(34));
        cards.Add(new CardInfo(34));

        cards.Add(new CardInfo(37));
        cards.Add(new CardInfo(37));
        cards.Add(new CardInfo(37));

        cards.Add(new CardInfo(48));
        cards.Add(new CardInfo(48));
        cards.Add(new CardInfo(48));

        cards.Add(new CardInfo(51));
        cards.Add(new CardInfo(51));
        cards.Add(new CardInfo(51));

        cards.Add(new CardInfo(58));
        cards.Add(new CardInfo(58));
        cards.Add(new CardInfo(58));

        // From here on the values (7, 11, 16, 31, 67) are ones the deck 13 family also uses.
        cards.Add(new CardInfo(7));
        cards.Add(new CardInfo(7));
        cards.Add(new CardInfo(7));

        cards.Add(new CardInfo(11));
        cards.Add(new CardInfo(11));

        cards.Add(new CardInfo(16));
        cards.Add(new CardInfo(16));

        cards.Add(new CardInfo(31));
        cards.Add(new CardInfo(31));

        cards.Add(new CardInfo(67));
        cards.Add(new CardInfo(67));
        cards.Add(new CardInfo(67));
    }


    /// <summary>
    /// Tier-2 list for deck 62, with 32 cards. Its first eighteen cards repeat the opening values
    /// of the tier-3 list at lower counts, and the rest draw on values from the 13/2 lists.
    /// </summary>
    private static void SetDeck62Rating2(ArrayList cards)
    {
        cards.Add(new CardInfo(32));

        cards.Add(new CardInfo(33));
        cards.Add(new CardInfo(33));

        cards.Add(new CardInfo(34));
        cards.Add(new CardInfo(34));
        cards.Add(new CardInfo(34));

        cards.Add(new CardInfo(36));

        cards.Add(new CardInfo(37));
        cards.Add(new CardInfo(37));

        cards.Add(new CardInfo(48));
        cards.Add(new CardInfo(48));
        cards.Add(new CardInfo(48));

        cards.Add(new CardInfo(51));
        cards.Add(new CardInfo(51));

        cards.Add(new CardInfo(55));

        cards.Add(new CardInfo(58));
        cards.Add(new CardInfo(58));

        cards.Add(new CardInfo(59));

        cards.Add(new CardInfo(7));
        cards.Add(new CardInfo(7));

        cards.Add(new CardInfo(9));

        cards.Add(new CardInfo(11));
        cards.Add(new CardInfo(11));
        cards.Add(new CardInfo(11));

        cards.Add(new CardInfo(15));

        cards.Add(new CardInfo(16));
        cards.Add(new CardInfo(16));

        cards.Add(new CardInfo(31));
        cards.Add(new CardInfo(31));

        cards.Add(new CardInfo(67));
        cards.Add(new CardInfo(67));

        cards.Add(new CardInfo(69));
    }


    /// <summary>
    /// Tier-1 list for deck 62, with 33 cards, where 70 is the only value with three copies.
    /// </summary>
    private static void SetDeck62Rating1(ArrayList cards)
    {
        cards.Add(new CardInfo(33));
        cards.Add(new CardInfo(33));

        cards.Add(new CardInfo(34));
        cards.Add(new CardInfo(34));

        cards.Add(new CardInfo(35));

        cards.Add(new CardInfo(36));

        cards.Add(new CardInfo(37));
        cards.Add(new CardInfo(37));

        cards.Add(new CardInfo(48));

        cards.Add(new CardInfo(51));

        cards.Add(new CardInfo(55));

        cards.Add(new CardInfo(58));

        cards.Add(new CardInfo(59));

        cards.Add(new CardInfo(63));

        cards.Add(new CardInfo(70));
        cards.Add(new CardInfo(70));
        cards.Add(new CardInfo(70));

        // This tail draws, one or two copies each, on values also used by the 13/2 lists.
        cards.Add(new CardInfo(4));

        cards.Add(new CardInfo(7));
        cards.Add(new CardInfo(7));

        cards.Add(new CardInfo(11));
        cards.Add(new CardInfo(11));

        cards.Add(new CardInfo(12));

        cards.Add(new CardInfo(16));

        cards.Add(new CardInfo(17));

        cards.Add(new CardInfo(31));

        cards.Add(new CardInfo(46));

        cards.Add(new CardInfo(67));
        cards.Add(new CardInfo(67));

        cards.Add(new CardInfo(69));
        cards.Add(new CardInfo(69));

        cards.Add(new CardInfo(72));

        cards.Add(new CardInfo(74));
    }

    /// <summary>
    /// Tier-3 list for decks 65 and 79, with 30 cards. It ends with three copies of 57, a value the
    /// 47/50 lists also use.
    /// </summary>
    private static void SetDeck65Rating3(ArrayList cards)
    {
        cards.Add(new CardInfo(39));
        cards.Add(new CardInfo(39));

        cards.Add(new CardInfo(40));
        cards.Add(new CardInfo(40));
        cards.Add(new CardInfo(40));

        cards.Add(new CardInfo(41));
        cards.Add(new CardInfo(41));
        cards.Add(new CardInfo(41));

        cards.Add(new CardInfo(42));
        cards.Add(new CardInfo(42));
        cards.Add(new CardInfo(42));

        cards.Add(new CardInfo(44));

        cards.Add(new CardInfo(45));
        cards.Add(new CardInfo(45));
        cards.Add(new CardInfo(45));

        cards.Add(new CardInfo(52));
        cards.Add(new CardInfo(52));
        cards.Add(new CardInfo(52));

        cards.Add(new CardInfo(60));
        cards.Add(new CardInfo(60));

        cards.Add(new CardInfo(61));
        cards.Add(new CardInfo(61));
        cards.Add(new CardInfo(61));

        cards.Add(new CardInfo(64));
        cards.Add(new CardInfo(64));

        cards.Add(new CardInfo(66));

        cards.Add(new CardInfo(68));

        cards.Add(new CardInfo(57));
        cards.Add(new CardInfo(57));
        cards.Add(new CardInfo(57));
    }

    /// <summary>
    /// Tier-2 list for decks 65 and 79, with 32 cards. The last fourteen of them, from 20 onward,
    /// are values the 47/50 lists use.
    /// </summary>
    private static void SetDeck65Rating2(ArrayList cards)
    {
        cards.Add(new CardInfo(39));

        cards.Add(new CardInfo(40));
        cards.Add(new CardInfo(40));

        cards.Add(new CardInfo(41));
        cards.Add(new CardInfo(41));

        cards.Add(new CardInfo(42));
        cards.Add(new CardInfo(42));
        cards.Add(new CardInfo(42));

        cards.Add(new CardInfo(45));
        cards.Add(new CardInfo(45));

        cards.Add(new CardInfo(52));
        cards.Add(new CardInfo(52));
        cards.Add(new CardInfo(52));

        cards.Add(new CardInfo(60));

        cards.Add(new CardInfo(61));
        cards.Add(new CardInfo(61));
        cards.Add(new CardInfo(61));

        cards.Add(new CardInfo(64));

        cards.Add(new CardInfo(20));

        cards.Add(new CardInfo(22));
        cards.Add(new CardInfo(22));
        cards.Add(new CardInfo(22));

        cards.Add(new CardInfo(23));

        cards.Add(new CardInfo(25));

        cards.Add(new CardInfo(27));
        cards.Add(new CardInfo(27));

        cards.Add(new CardInfo(49));

        cards.Add(new CardInfo(53));

        cards.Add(new CardInfo(57));
        cards.Add(new CardInfo(57));

        cards.Add(new CardInfo(71));
        cards.Add(new CardInfo(71));
    }

    /// <summary>
    /// Tier-1 list for decks 65 and 79, with 34 cards, filling the initial capacity exactly.
    /// </summary>
    private static void SetDeck65Rating1(ArrayList cards)
    {
        cards.Add(new CardInfo(39));
        cards.Add(new CardInfo(39));

        cards.Add(new CardInfo(40));

        cards.Add(new CardInfo(41));
        cards.Add(new CardInfo(41));

        cards.Add(new CardInfo(42));

        cards.Add(new CardInfo(43));
        cards.Add(new CardInfo(43));

        cards.Add(new CardInfo(44));

        cards.Add(new CardInfo(45));

        cards.Add(new CardInfo(52));
        cards.Add(new CardInfo(52));

        cards.Add(new CardInfo(60));

        cards.Add(new CardInfo(61));
        cards.Add(new CardInfo(61));

        cards.Add(new CardInfo(66));
        cards.Add(new CardInfo(66));
        cards.Add(new CardInfo(66));

        cards.Add(new CardInfo(68));
        cards.Add(new CardInfo(68));

        cards.Add(new CardInfo(73));
        cards.Add(new CardInfo(73));
        cards.Add(new CardInfo(73));

        // The 47/50-family values begin here, adding eleven cards to the twenty-three before them.
        cards.Add(new CardInfo(20));

        cards.Add(new CardInfo(22));

        cards.Add(new CardInfo(23));

        cards.Add(new CardInfo(25));

        cards.Add(new CardInfo(28));
        cards.Add(new CardInfo(28));
        cards.Add(new CardInfo(28));

        cards.Add(new CardInfo(54));

        cards.Add(new CardInfo(57));

        cards.Add(new CardInfo(71));
        cards.Add(new CardInfo(71));
    }
}
