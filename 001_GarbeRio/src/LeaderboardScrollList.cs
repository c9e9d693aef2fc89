/*
 * Requests the leaderboard on Awake, shows a cancelable loader while waiting, and fills the scroll
 * list from the reply. Every entry except the last becomes a row, with its rating floored to whole
 * points. The last entry's rating is added to the subtitle instead, and a hidden end line closes
 * the list. Cancelling sets a flag and goes back, so any reply that arrives later is ignored.
 */
using UnityEngine;
using System.Collections.Generic;

using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;

public class LeaderboardScrollList : MonoBehaviour
{
    public GameObject listItemPrefab;
    public GameObject ListEndLinePrefab;
    private GameObject listEndLine;
    public UIScrollList scrollList;
    private DelegateSelectDeck delSelectDeck;
    private LoaderIcon loader;

    private bool cancelled = false;

    void Awake()
    {
        listEndLine = (GameObject)Instantiate(ListEndLinePrefab);
        // The end line stays hidden until it is added after the last row.
        listEndLine.SetActiveRecursively(false);

        GetLeaderboardItems();

        GameObject loaderGO = (GameObject)Instantiate(Resources.Load("Support/Loader"));
        loaderGO.transform.position = Camera.mainCamera.transform.position + new Vector3(0, 0, 5);

        loader = loaderGO.GetComponent<LoaderIcon>();
        loader.SetFeedbackText("Retrieving leaderboards...");
        loader.EnableCancelButton(CancelDownloadingLeaderboard);
    }

    public void GetLeaderboardItems()
    {
        MessageCreator._GetLeaderboards(ReceiveLeaderboard, false, 0);
    }

    void CancelDownloadingLeaderboard()
    {
        // This flag is set before going back, so that ReceiveLeaderboard returns early if the
        // reply arrives afterwards.
        cancelled = true;
        StateMachine.Trigger(SM_EVENTS.Back);
    }

    void ReceiveLeaderboard(string error, List<LeaderboardPlayerData> leaderboards)
    {
        if (cancelled)
            return;

        SpriteText subTitle = GameObject.Find("LabelSubTitle").GetComponent<SpriteText>();

        if (error == null) {
            if (scrollList == null)
                Debug.Log("ScrollList null");

            scrollList.ClearList(true);


            // A reply without rows fails as an error does.
            if(leaderboards == null || leaderboards.Count == 0)
            {
                Debug.Log("leaderboards null");
                loader.SetFeedbackText("Failed");
                // The loader is left up for three seconds so the failure text can be read.
                Destroy(loader.gameObject, 3.0f);
                return;
            }
            
              // For example, ratings 1800.9, 1650.2 and 1210.5 give rows showing 1800 and 1650,
              // and add 1210 to the subtitle. A reply with only one entry adds no rows.
              LeaderboardPlayerData lastEntry = leaderboards[leaderboards.Count-1];
            subTitle.Text += " " + Mathf.FloorToInt((float)lastEntry.rating).ToString();
            
            for (int i = 0; i < leaderboards.Count - 1; i++) {
                 LeaderboardPlayerData entry = leaderboards[i];
                
                AddPlayerToList(entry.rank, entry.name, Mathf.FloorToInt((float)entry.rating));
            }

            scrollList.AddItem(listEndLine);

            Destroy(loader.gameObject);

        } else {
            loader.SetFeedbackText("Failed");
            Destroy(loader.gameObject, 3.0f);
            Debug.LogError(error);
        }
    }

    public void AddPlayerToList(int playerRank, string playerName, int playerPoints)
    {
        // Each row is created at a small negative z before the scroll list takes it.
        GameObject item = (GameObject)Instantiate(listItemPrefab, new Vector3(0, 0, -0.1f), Quaternion.identity);
        LeaderboardListItem listItem = item.GetComponent<LeaderboardListItem>();
        listItem.Initialize(playerRank, playerName, playerPoints);

        scrollList.AddItem(item);
    }

}
