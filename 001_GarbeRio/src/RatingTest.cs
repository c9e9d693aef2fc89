/*
 * Draws an IMGUI panel that edits two players' rating, RD and deck RD as text fields and passes
 * them to RatingCalculatorTest. Calculate applies one game with the chosen winner and updates the
 * fields in place, 10X applies ten games in a row, and the last button logs how P1's floored
 * rating minus RD would move on a win and on a loss.
 */
using GarbeRio.Extraordinaries.Server;
using System;
using UnityEngine;

public class RatingTest : MonoBehaviour
{
    double p1Rating;
    double p1RD;
    double p1DeckRD;

    double p2Rating;
    double p2RD;
    double p2DeckRD;

    /// <summary>
    /// 0 means P1 (Left) wins the next game, 1 means P2 (Right).
    /// </summary>
    int selectedWinner;

    void Start()
    {
        Reset();
    }

    void OnGUI()
    {
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        GUILayout.Label("P1 Rating");
        // Text that is not a number, such as an emptied field or a lone minus sign, reads as 0.
        double.TryParse(GUILayout.TextField(p1Rating.ToString()), out p1Rating);
        GUILayout.Label("P1 RD"); 
        double.TryParse(GUILayout.TextField(p1RD.ToString()), out p1RD);
        GUILayout.Label("P1 Deck RD");
        double.TryParse(GUILayout.TextField(p1DeckRD.ToString()), out p1DeckRD);
        GUILayout.EndVertical();
        GUILayout.BeginVertical();
        GUILayout.Label("P2 Rating");
        double.TryParse(GUILayout.TextField(p2Rating.ToString()), out p2Rating);
        GUILayout.Label("P2 RD");
        double.TryParse(GUILayout.TextField(p2RD.ToString()), out p2RD);
        GUILayout.Label("P2 Deck RD");
        double.TryParse(GUILayout.TextField(p2DeckRD.ToString()), out p2DeckRD);
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        GUILayout.BeginVertical();
        GUILayout.Label("Winner in next match");
        selectedWinner = GUILayout.SelectionGrid(selectedWinner, new string[] { "Left", "Right"}, 2);
        GUILayout.EndVertical();
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Calculate"))
        {
            CalculateRatings();
        }
        if (GUILayout.Button("10X"))
        {
            RepeatCalculation(10);
        }
        GUILayout.EndHorizontal();
        if (GUILayout.Button("Reset"))
        {
            Reset();
        }
        if (GUILayout.Button("How much will p1 rating change?"))
        {
            RatingCalculatorTest.RatingsResult p1Won, p2Won;
            RatingCalculatorTest.GetPotentialRatings(p1Rating, p1RD, p1DeckRD, p2Rating, p2RD, p2DeckRD,
                out p1Won, out p2Won);
            // A cast truncates toward zero, unlike GetRealRating's floor, so the two differ for
            // negative values.
            int realRating = (int)(p1Won.p1Rating - p1Won.p1RD);
            p1Won.p1Rating = RatingCalculatorTest.GetRealRating(p1Won.p1Rating, p1Won.p1RD);
            p2Won.p1Rating = RatingCalculatorTest.GetRealRating(p2Won.p1Rating, p2Won.p1RD);


            // The fields now hold floored real ratings, and subtracting P1's current rating minus
            // RD turns them into changes; from the Reset values, a win gives 1409 - 1200 = 209 and
            // a loss gives 1109 - 1200 = -91.
            p1Won.p1Rating = p1Won.p1Rating - (p1Rating - p1RD);
            p2Won.p1Rating = p2Won.p1Rating - (p1Rating - p1RD);
            // The first log is the change if P1 wins, the second if P1 loses.
            Debug.Log("P1 Rank will change by: " + (int) Math.Floor(p1Won.p1Rating));
            Debug.Log("P1 Rank will change by: " + (int) Math.Floor(p2Won.p1Rating));
            Debug.Log("Real rating is: " + realRating);
        }

    }

    void RepeatCalculation(int times)
    {
        // Each pass starts from the previous pass's results, with the same winner.
        for (int i = 0; i < times; ++i)
            CalculateRatings();
    }

    void CalculateRatings()
    {
        if (selectedWinner == 0)
        {
            RatingCalculatorTest.UpdateRatings(
                ref p1Rating, ref p1RD, ref p1DeckRD,
                ref p2Rating, ref p2RD, ref p2DeckRD);
        }
        else
        {
            RatingCalculatorTest.UpdateRatings(
                ref p2Rating, ref p2RD, ref p2DeckRD,
                ref p1Rating, ref p1RD, ref p1DeckRD);
        }
    }

    void Reset()
    {
        // These starting values sit at the top of RatingCalculatorTest's clamp ranges for RD and
        // deck RD.
        p1Rating = 1500d;
        p1RD = 300d;
        p1DeckRD = 50d;
        p2Rating = 1500d;
        p2RD = 300d;
        p2DeckRD = 50d;
    }
}
