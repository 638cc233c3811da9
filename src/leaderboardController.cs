/*
 * Shows a per-level leaderboard in a fixed grid of rows, fetched through the shared FacebookScript
 * instance. Enabling resets the controller to ListType.None. Update then waits for levelName,
 * writes the title and starts a global request. The global tab, friends tab and retry paths each
 * blank the rows, lock the CanvasGroup behind a "LOADING..." panel, destroy old profile pictures
 * and ask FacebookScript for the level's list. generateLeaderboard fills the rows, unlocks the
 * group and hides the panel.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using Holoville;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins.Core;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class leaderboardController : MonoBehaviour {

    public enum ListType
    {
        None,
        Global,
        Friends
    }

    /// <summary>
    /// None means nothing has been requested since the last enable. Update relies on it to start
    /// the first load, and the tab methods compare against it to skip a repeat request.
    /// </summary>
    public ListType myListType;

    public CanvasGroup myGroup;
    public Text titleLabel;
    public Button globalBtn;
    public Button friendsBtn;
    public Transform gridTranform;
    public string levelName;
    public GameObject retryBtn;
    public GameObject warningPanel;
    public Text warningText;

    void OnEnable()
    {
        resetEverything();
    }

	void Update () {
        if (myListType == ListType.None)
        {
            // The title check makes this fire once per level name. getGlobalList then sets
            // myListType to Global, which also closes this branch on later frames.
            if (levelName != string.Empty && titleLabel.text != "LEVEL " + levelName)
            {
                titleLabel.text = "LEVEL " + levelName;
                getGlobalList();
            }
        }
	}

    void resetEverything()
    {
        myListType = ListType.None;
        titleLabel.text = string.Empty;
        cleanList();
        warningPanel.SetActive(false);
        retryBtn.SetActive(false);
    }

    void cleanList()
    {
        // Each row needs children "Rank" (whose first child holds a Text), "Star" and "Time".
        // These are the same three fields that generateLeaderboard later writes.
        for (int i = 0; i < gridTranform.childCount; i++)
        {
            if (gridTranform.GetChild(i) != null)
            {
                gridTranform.GetChild(i).Find("Rank").GetChild(0).GetComponentInChildren<Text>().text = string.Empty;
                gridTranform.GetChild(i).Find("Rank").GetComponentInChildren<RawImage>().texture = null;
                // Clearing the color hides the image, since a RawImage without a texture still
                // draws its color.
                gridTranform.GetChild(i).Find("Rank").GetComponentInChildren<RawImage>().color = Color.clear;
                gridTranform.GetChild(i).Find("Star").GetComponentInChildren<Text>().text = "-";
                gridTranform.GetChild(i).Find("Time").GetComponent<Text>().text = "00:00:00";
            }
        }
    }

    void cleanLeaderboard()
    {
        for (int i = 0; i < FacebookScript.instance.leaderboard.Count; i++)
        {
            if (FacebookScript.instance.leaderboard[i].profilePic != null)
            {
                // The true argument lets DestroyImmediate remove textures that are assets too. The
                // list is cleared only after every picture is destroyed.
                DestroyImmediate(FacebookScript.instance.leaderboard[i].profilePic, true);
            }
        }

        FacebookScript.instance.leaderboard.Clear();
    }

    public void getGlobalList()
    {
        if (myListType == ListType.Global)
        {
            return;
        }

        // This is set before the request, so a second press of the same tab, or Update on the next
        // frame, returns early.
        myListType = ListType.Global;

        cleanList();

        myGroup.interactable = false;
        warningText.text = "LOADING...";
        retryBtn.SetActive(false);
        warningPanel.SetActive(true);

        cleanLeaderboard();

        FacebookScript.instance.leaderBoardObj = this;
        FacebookScript.instance.getLeaderboard(levelName, myListType);

        EventSystem.current.SetSelectedGameObject(globalBtn.gameObject);
	}

    public void getFriendsList()
    {
        if (myListType == ListType.Friends)
        {
            return;
        }

        // Without a connection the warning stays up and no friends request is sent.
        if (KiiUser.CurrentUser == null && !FB.IsLoggedIn)
        {
            warningText.text = "PLEASE CONNECT TO FACEBOOK";
            retryBtn.SetActive(false);
            warningPanel.SetActive(true);
            return;
        }

        myListType = ListType.Friends;

        cleanList();

        myGroup.interactable = false;
        warningText.text = "LOADING...";
        retryBtn.SetActive(false);
        warningPanel.SetActive(true);

        cleanLeaderboard();

        FacebookScript.instance.leaderBoardObj = this;
        FacebookScript.instance.getLeaderboard(levelName, myListType);

        EventSystem.current.SetSelectedGameObject(friendsBtn.gameObject);
    }

    /// <summary>
    /// Repeats the last request with the same list type; like the tab buttons it destroys old
    /// profile pictures before clearing the list.
    /// </summary>
    public void retryBtnPress()
    {
        cleanList();

        myGroup.interactable = false;
        warningText.text = "LOADING...";
        retryBtn.SetActive(false);
        warningPanel.SetActive(true);

        cleanLeaderboard();
        FacebookScript.instance.leaderBoardObj = this;
        // Unlike the tab methods, this path has no early return for the current type and leaves
        // the selected button as it is.
        FacebookScript.instance.getLeaderboard(levelName, myListType);
    }

    public void generateLeaderboard(List<lvResult> result)
    {
        // Rows are found by name, so each index in result needs a grid child named with that
        // number ("0", "1", ...). Rows beyond result.Count keep the placeholders from cleanList.
        for (int i = 0; i < result.Count; i++)
        {
            gridTranform.Find(i.ToString()).Find("Rank").GetChild(0).GetComponentInChildren<Text>().text = result[i].name;
            if (result[i].profilePic == null)
            {
                gridTranform.Find(i.ToString()).Find("Rank").GetComponentInChildren<RawImage>().texture = Resources.Load("leaderboardIcon") as Texture;
            }
            else
            {
                gridTranform.Find(i.ToString()).Find("Rank").GetComponentInChildren<RawImage>().texture = result[i].profilePic;
            }

            gridTranform.Find(i.ToString()).Find("Rank").GetComponentInChildren<RawImage>().color = Color.white;
            gridTranform.Find(i.ToString()).Find("Star").GetComponentInChildren<Text>().text = result[i].stars.ToString();
            // levelRecord is shown as minutes:seconds:hundredths. For 75.5 the parts are
            // floor(75.5/60)=1, floor(75.5%60)=15 and floor(0.5*100)=50, giving "01:15:50".
            gridTranform.Find(i.ToString()).Find("Time").GetComponent<Text>().text = Mathf.Floor(result[i].levelRecord / 60f).ToString("00") + ":" + Mathf.Floor(result[i].levelRecord % 60f).ToString("00") + ":" + Mathf.Floor((result[i].levelRecord % 1f) * 100f).ToString("00");
        }

        myGroup.interactable = true;
        warningPanel.SetActive(false);
    }

    void OnDisable()
    {
    }
}
