/*
 * Computes Glicko-style rating updates for one game between a winner and a loser, where each
 * side's deviation is its player RD plus a deck RD. CalculateNewRatings does the work through the
 * G_, E_ and D2_ helpers. UpdateRatings writes its results back through ref parameters and logs
 * them, while GetPotentialRatings runs it once for each possible winner and changes nothing.
 * Deviations are clamped to fixed ranges, and each rating move is clamped to between 1 and 150
 * points with its sign kept.
 */
using UnityEngine;
using System;

namespace GarbeRio.Extraordinaries.Server
{
    public static class RatingCalculatorTest
    {
        private const double q = 0.0057565;
        private const double PLAYER_MAX_RATING_CHANGE = 150d;
        private const double PLAYER_MIN_RATING_CHANGE = 1d;
        private const double PLAYER_MIN_RD = 30d;
        private const double PLAYER_MAX_RD = 300d;
        private const double DECK_MAX_RD = 50d;
        private const double DECK_MIN_RD = 0d;

        private const double AI_RATING = 1300d;
        private const double AI_RD = 100d;

        /// <summary>
        /// Update both player's ratings from a single game.
        /// </summary>
        public static bool UpdateRatings(ref double winnerRating, ref double winnerRD, ref double winnerDeckRD, ref double loserRating, ref double loserRD, ref double loserDeckRD)
        {
            // New values go into locals first, so the logs can show old and new side by side
            // before the ref arguments are overwritten; the method always returns true.
            double newWinnerRating, newLoserRating, newWinnerRD, newLoserRD, newWinnerDeckRD, newLoserDeckRD;
            CalculateNewRatings(winnerRating, winnerRD, winnerDeckRD,
                                loserRating, loserRD, loserDeckRD,
                                out newWinnerRating, out newWinnerRD, out newWinnerDeckRD,
                                out newLoserRating, out newLoserRD, out newLoserDeckRD);

            Debug.Log("Winner rating was: " + winnerRating + " is now: " + newWinnerRating);
            Debug.Log("Loser rating was: " + loserRating + " is now: " + newLoserRating);
            Debug.Log("Winner RD was: " + winnerRD + " is now: " + newWinnerRD);
            Debug.Log("Loser RD was: " + loserRD + " is now: " + newLoserRD);
            Debug.Log("Winner deck RD was: " + winnerDeckRD + " is now: " + newWinnerDeckRD);
            Debug.Log("Loser deck RD was: " + loserDeckRD + " is now: " + newLoserDeckRD);
            winnerRating = newWinnerRating;
            winnerRD = newWinnerRD;
            winnerDeckRD = newWinnerDeckRD;
            loserRating = newLoserRating;
            loserRD = newLoserRD;
            loserDeckRD = newLoserDeckRD;
            return true;
        }

        public static int GetRealRating(double rawRating, double ratingsDeviation)
        {
            // Floors rating minus deviation, e.g. rating 1650 with RD 240.2 gives 1409.
            return (int) Math.Floor(rawRating - ratingsDeviation);
        }

        /// <summary>
        /// Get the new ratings for both players in two scenarios -
        /// p1 winning, p2 winning.
        /// </summary>
        public static void GetPotentialRatings(double p1Rating, double p1RD, double p1DeckRD, double p2Rating, double p2RD, double p2DeckRD, out RatingsResult p1Won, out RatingsResult p2Won)
        {
            p1Won = new RatingsResult();
            p2Won = new RatingsResult();
            double dummy1, dummy2;

            CalculateNewRatings(p1Rating, p1RD, p1DeckRD, p2Rating, p2RD, p2DeckRD,
                out p1Won.p1Rating, out p1Won.p1RD, out dummy1, out p1Won.p2Rating, out p1Won.p2RD, out dummy2);

            // This call swaps the roles, so its winner outputs are routed into the p2 fields; the
            // deck RD results of both calls go to dummy variables and are dropped.
            CalculateNewRatings(p2Rating, p2RD, p2DeckRD, p1Rating, p1RD, p1DeckRD,
                out p2Won.p2Rating, out p2Won.p2RD, out dummy1, out p2Won.p1Rating, out p2Won.p1RD, out dummy2);
        }

        /// <summary>
        /// If either of Ratings Deviations was 0, it'd sticky its rating there permanently.
        /// </summary>
        private static void CalculateNewRatings(
            double winnerRating, double winnerRD, double winnerDeckRD,
            double loserRating, double loserRD, double loserDeckRD,
            out double newWinnerRating, out double newWinnerRD, out double newWinnerDeckRD,
            out double newLoserRating, out double newLoserRD, out double newLoserDeckRD
            )
        {

            // Player and deck deviations are summed for the rating and RD updates, and the deck
            // part is subtracted again from each new player RD below.
            winnerRD += winnerDeckRD;
            loserRD += loserDeckRD;

            newWinnerRating = newRating(winnerRating, winnerRD, loserRating, loserRD, 1);
            newLoserRating = newRating(loserRating, loserRD, winnerRating, winnerRD, 0);
            newWinnerRD = newRD(winnerRating, winnerRD, loserRating, loserRD);
            newLoserRD = newRD(loserRating, loserRD, winnerRating, winnerRD);
            newWinnerRD -= winnerDeckRD;
            newLoserRD -= loserDeckRD;

            // Deck RDs are updated on their own, from the pre-game ratings and only the deck
            // deviations.
            newWinnerDeckRD = newRD(winnerRating, winnerDeckRD, loserRating, loserDeckRD);
            newLoserDeckRD = newRD(loserRating, loserDeckRD, winnerRating, winnerDeckRD);

            // Player RD is kept within 30 to 300 and deck RD within 0 to 50.
            Clamp(ref newWinnerRD, PLAYER_MAX_RD, PLAYER_MIN_RD);
            Clamp(ref newLoserRD, PLAYER_MAX_RD, PLAYER_MIN_RD);
            Clamp(ref newWinnerDeckRD, DECK_MAX_RD, DECK_MIN_RD);
            Clamp(ref newLoserDeckRD, DECK_MAX_RD, DECK_MIN_RD);
            
            // With both sides at 1500, RD 300 and deck RD 50, the combined RD is 350 and the raw
            // move is about 162. That is clamped to 150, so the winner ends at 1650 and the loser
            // at 1350. A raw move under 1 becomes 1, with its sign kept.
            double ratingDelta = newWinnerRating - winnerRating;
            double otherDelta = newLoserRating - loserRating;
            int winnerSign = ratingDelta < 0 ? -1 : 1;
            int loserSign = otherDelta < 0 ? -1 : 1;

            ratingDelta = Math.Abs(ratingDelta);
            otherDelta = Math.Abs(otherDelta);
            Clamp(ref ratingDelta, PLAYER_MAX_RATING_CHANGE, PLAYER_MIN_RATING_CHANGE);
            Clamp(ref otherDelta, PLAYER_MAX_RATING_CHANGE, PLAYER_MIN_RATING_CHANGE);
            ratingDelta *= winnerSign;
            otherDelta *= loserSign;
            newWinnerRating = winnerRating + ratingDelta;
            newLoserRating = loserRating + otherDelta;
        }
        #region public fields

        /// <summary>
        /// Fields are stored by player, not by winner; GetPotentialRatings fills one instance for
        /// each outcome.
        /// </summary>
        public struct RatingsResult
        {
            public double p1Rating;
            public double p2Rating;
            public double p1RD;
            public double p2RD;
        }
        #endregion

        #region Calculations
        private static double newRating(double r, double RD, double oR, double oRD, double result)
        {
            double D2 = D2_(r, RD, oR, oRD);
            double G = G_(oRD);
            double E = E_(r, oR, oRD);
            // result is 1 for a win and 0 for a loss, and the move is w times G times the actual
            // score minus the expected score.
            double w = q / (1d/(RD*RD) + 1d/D2);
            return r + w * G * (result - E);
        }

        private static double newRD(double r, double RD, double oR, double oRD)
        {
            double D2 = D2_(r, RD, oR, oRD);
            // Adds the game's information term to the inverse prior variance and takes the root,
            // so for any positive D2 the new RD is never larger than the RD passed in.
            double newRD = 1d / (RD*RD) + 1d / D2;
            newRD = 1d / newRD;
            newRD = Math.Sqrt(newRD);
            return newRD;
        }

        private static double G_(double RD)
        {
            double ghelper = 3 * q * q * RD * RD / (Math.PI * Math.PI);
            ghelper = Math.Sqrt(1 + ghelper);
            return 1d / ghelper;
        }

        private static double E_(double r, double oR, double oRD)
        {
            // Expected score of r against oR, damped by G of the opponent's deviation; equal
            // ratings give 0.5.
            double Ehelper = -(G_(oRD) * (r - oR)) / 400;
            Ehelper = 1 + Math.Pow(10, Ehelper);
            return 1d / Ehelper;
        }

        private static double D2_(double r, double RD, double oR, double oRD)
        {
            double G = G_(oRD);
            double E = E_(r, oR, oRD);
            double helper = q * q * G * G * E * (1 - E);
            return 1d / helper;
        }
        #endregion

        #region Helpers
        private static void Clamp(ref double clampee, double MAX, double MIN)
        {
            if (clampee > MAX)
            {
                clampee = MAX;
            }
            if (clampee < MIN)
            {
                clampee = MIN;
            }
        }
        #endregion
    }
}
