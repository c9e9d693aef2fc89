/*
 * Keeps a shop's influence counter in step with the server. A coroutine started in Start requests
 * the value every pollWaitTime seconds, and each reply goes through ReceivedInfluence. The first
 * reply is shown directly. A later rise raises a popup and the counter only animates once the
 * popup is dismissed, while other values update at once. Every reply also reprices each
 * ShopListItem under scrollList's first child, then stores the value for the next comparison.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class ShopInfluenceCounter : MonoBehaviour {
    public float pollWaitTime;
    public GameObject scrollList;

    private NumberDisplay numberInfluence;
    private int influence;

    /// <summary>
    /// Refresh calls leave this true, so only a server reply ends the first-fetch phase.
    /// </summary>
    private bool firstFetch = true;

    void Awake() {
        numberInfluence = GetComponentInChildren<NumberDisplay>();
        numberInfluence.SetNumber(0);
        numberInfluence.SetAppendedText(" ~");

        numberInfluence.SetChangeNotifyDelegate(x => {
            if (x > 0) {
                AudioManager._PlaySfx(SFX.GainResources);
            }
        });

        // Overwrites any inspector value; ReceivedInfluence needs this object to exist and have a
        // first child.
        scrollList = GameObject.Find("ScrollList");
    }

    void Start() {
        StartCoroutine(PollServerForInfluence());
    }

    public void Show() {
        numberInfluence.gameObject.SetActiveRecursively(true);
    }

    public void Hide() {
        numberInfluence.gameObject.SetActiveRecursively(false);
    }

    System.Collections.IEnumerator PollServerForInfluence() {
        while (true) {
            MessageCreator._GetInfluence(new DelegateGetInfluence(ReceivedInfluence));
            yield return new WaitForSeconds(pollWaitTime);
        }
    }

    public void PollServerForInfluenceOnce() {
        MessageCreator._GetInfluence(new DelegateGetInfluence(ReceivedInfluence));
    }

    public void SetInitialInfluence(int influence) {
        numberInfluence.SetNumber(influence);
    }

    public void ReceivedInfluence(int influence) {
        ReceivedInfluence(influence, false);
    }

    /// <summary>
    /// Example: stored 10 and a reply of 15 pops up "You gained 5 influence." and the counter moves
    /// to 15 only after dismissal.
    /// </summary>
    void ReceivedInfluence(int influence, bool refresh) {
        if (firstFetch) {
            numberInfluence.SetNumber(influence);
            if (!refresh) {
                firstFetch = false;
            }
        } else {
            if (influence > this.influence) {
                SimplePopup popup = SimplePopup._PopupSmall();
                popup.Initialize(new DelegatePopup(PopupDismissed), "*Influence gained*", "\nYou gained " + (influence - this.influence) + " influence.", true, -49f, false, false, true, true);
            } else {
                numberInfluence.ChangeTo(influence);
            }
        }

        foreach (Transform child in scrollList.transform.GetChild(0)) {
            ShopListItem shopItem = child.GetComponent<ShopListItem>();
            if (shopItem != null) {
                shopItem.UpdatePrices(influence);
            }
        }

        // Stored last so the difference above uses the previous value.
        this.influence = influence;
    }

    /// <summary>
    /// Reads the field, so the counter shows the most recent stored value at dismissal time.
    /// </summary>
    private void PopupDismissed(bool unused) {
        numberInfluence.ChangeTo(influence);
    }

    /// <summary>
    /// Resends the stored value; after the first fetch it is not greater, so the counter and prices
    /// just update to it.
    /// </summary>
    public void RefreshInfluence() {
        ReceivedInfluence(influence, true);
    }

    public int GetInfluence() {
        return influence;
    }
}
