/*
 * Shows this transform's children one after another as splash screens. Each is held for its own
 * entry in splashHoldTimes and cross-faded over transitionTime. Start checks the counts, turns
 * every child but the first black and schedules NextSplash, which fades out the current child,
 * fades in the next and reschedules itself. After the last one, SplashesDone builds and destroys a
 * zoomed card twice and fires the default state machine event.
 */
using UnityEngine;
using System;
using GarbeRio.GameEngine;

public class ScriptSplash: MonoBehaviour {
    public float[] splashHoldTimes;
	private int splashCount;
	private GameObject[] splashes;
    private int currentSplash;
    public float transitionTime = 3;

    void Start () {
        splashCount = transform.GetChildCount();

        // Each child needs exactly one hold time; any mismatch stops the sequence before it
        // starts.
        if (splashCount != splashHoldTimes.Length)
            throw new Exception("check splash counts");
        
        splashes = new GameObject[splashCount];

        for (int i = 0; i < splashCount; i++)
        {
            splashes[i] = transform.GetChild(i).gameObject;
            
            if(i > 0)
                splashes[i].GetComponent<SimpleSprite>().SetColor(Color.black);
        }

        Invoke("NextSplash", splashHoldTimes[currentSplash]);
	}

    private void NextSplash()
    {
        iTweenHelper.FadeOutGameObject(splashes[currentSplash], transitionTime, 0, 0, true, false);
        currentSplash++;
        
        if (isSplashesLeftToShow())
        {
            iTweenHelper.FadeInGameObject(splashes[currentSplash], transitionTime, 0, 1, true, false);
            // Example: with holds 2 and 3 and a 3 s transition, the first fade starts at 2 s, the
            // next call comes at 2 + 3 + 3 = 8 s and SplashesDone at 11 s.
            Invoke("NextSplash", transitionTime + splashHoldTimes[currentSplash]);
        }
        else
            Invoke("SplashesDone", transitionTime);
    }

    private bool isSplashesLeftToShow()
    {
        return currentSplash < splashes.Length;
    }

    private void SplashesDone()
    {
        Card dummyCard = CardManager.GetCopyOfCard(2);
        GameObject dummy = CardToPrefab.GetZoomedCard(dummyCard);
        GameObject.Destroy(dummy);

        dummy = CardToPrefab.GetZoomedCard(dummyCard);
        GameObject.Destroy(dummy);

        dummy = null;

        StateMachine.Trigger(SM_EVENTS.Default);
    }
}
