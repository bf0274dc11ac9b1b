/*
 * Drives a season matchmaking panel: while shown, it asks the server for a match, fills a
 * 20-second progress bar and cancels the request when time runs out. It borrows the socket and the
 * request envelope from the sceneSeason component on UI Root, so the data field it writes is the
 * same object sceneSeason sends. Update sends a match request roughly every two seconds while none
 * is pending, and both reply handlers clear the pending flag. A successful match stores the game
 * id and opens the Poker scene; a refusal or a cancel reply hides the panel and shows a message
 * through sceneSeason.
 */
using System;
using UnityEngine;
using SocketIO;
using LitJson;

[System.Serializable]
public class seasonMatch : MonoBehaviour
{
    public JSONObject usr;
    public SocketIOComponent socket;
    public object csNGUITools;
    public GameObject closeBtn;
    public float timer;
    public int counter;
    public bool timeEnds;
    /// <summary>
    /// True while a match request is out and unanswered; it stops Update from sending another.
    /// </summary>
    public bool matching;

    public virtual void Start()
    {
        socket = GameObject.Find("UI Root").GetComponent<sceneSeason>().socket;
        usr = GameObject.Find("UI Root").GetComponent<sceneSeason>().usr;

        UIEventListener.Get(closeBtn).onClick = go => closeBtnClick();
        socket.On("gotSeasonMatch", gotSeasonMatch);
        socket.On("gotSeasonMatchCancel", gotSeasonMatchCancel);
    }

    public virtual void Update()
    {
        timer += Time.deltaTime;

        // Polling runs only until the slider is full; timer/20 reaches 1 at 20 seconds.
        if (!(gameObject.transform.Find("prgBar").GetComponent<UISlider>().value >= 1))
        {
            gameObject.transform.Find("prgBar").GetComponent<UISlider>().value = timer / 20;
            // With timer at 0.6, Round gives 1, above counter 0, so counter becomes 2 and a
            // request may go out; the next chance comes once timer rounds to 3.
            if (!(Mathf.Round(timer) <= counter))
            {
                counter += 2;
                if (!matching)
                {
                    usr.SetField("data", "&action=match&dealerId=" + PlayerPrefs.GetString("playerDealerId") + "&playerId=" + PlayerPrefs.GetString("playerId"));
                    socket.Emit("get_season", usr);
                    matching = true;
                }
            }
        }

        // timeEnds makes the timeout cancel fire only once, and gotSeasonMatchCancel reads it to
        // pick the failure message.
        if (!(timer <= 20) && !timeEnds)
        {
            timeEnds = true;
            closeBtnClick();
        }
    }

    /// <summary>
    /// Nothing else resets these fields, so without this a reopened panel would keep its old timer,
    /// counter and full bar.
    /// </summary>
    public virtual void showUp()
    {
        gameObject.transform.Find("prgBar").GetComponent<UISlider>().value = 0;
        timer = 0;
        counter = 0;
        timeEnds = false;
        matching = false;
    }

    public virtual void gotSeasonMatch(SocketIOEvent e)
    {
        matching = false;
        Debug.Log("[SocketIO] gotSeasonMatch received: " + e.name + " " + e.data);
        JsonData model = JsonMapper.ToObject(e.data.ToString());
        try
        {
            if (model["response"]["result"].ToString() == "1")
            {
                gameObject.transform.Find("prgBar").GetComponent<UISlider>().value = 1;
                PlayerPrefs.SetString("gameID", model["response"]["gameID"].ToString());
                PlayerPrefs.SetString("season", "1");
                Application.LoadLevel("Poker");
                // dispose
                TweenPosition.Begin(gameObject, 0f, new Vector3(-580, 1780, 0));
                NGUITools.SetActive(gameObject, false);
                unbindSocket();
                // Both this panel's and sceneSeason's handlers come off the shared socket because
                // the Poker scene is being loaded.
                GameObject.Find("UI Root").GetComponent<sceneSeason>().unbindSocket();
            }
            else
            {
                if (model["response"]["result"].ToString() == "0" && model["response"]["msg"].ToString() != "")
                {
                    // dispose
                    TweenPosition.Begin(gameObject, 0f, new Vector3(-580, 1780, 0));
                    NGUITools.SetActive(gameObject, false);
                    GameObject.Find("UI Root").GetComponent<sceneSeason>().showMSG(model["response"]["msg"].ToString());
                }
            }
        }
        catch (Exception)
        {
            Debug.Log("err in data received");
        }
    }

    /// <summary>
    /// Only asks the server to cancel; the panel hides when gotSeasonMatchCancel arrives.
    /// </summary>
    public virtual void closeBtnClick()
    {
        usr.SetField("data", "&action=cancel&dealerId=" + PlayerPrefs.GetString("playerDealerId") + "&playerId=" + PlayerPrefs.GetString("playerId"));
        socket.Emit("get_season", usr);
    }

    public virtual void gotSeasonMatchCancel(SocketIOEvent e)
    {
        matching = false;
        Debug.Log("[SocketIO] gotSeasonMatchCancel received: " + e.name + " " + e.data);
        // dispose
        TweenPosition.Begin(gameObject, 0f, new Vector3(-580, 1780, 0));
        NGUITools.SetActive(gameObject, false);
        if (timeEnds)
        {
            GameObject.Find("UI Root").GetComponent<sceneSeason>().showMSG("Sorry, match failure");
        }
        else
        {
            GameObject.Find("UI Root").GetComponent<sceneSeason>().showMSG("Cancel matching");
        }
    }

    public virtual void unbindSocket()
    {
        socket.Off("gotSeasonMatch", gotSeasonMatch);
        socket.Off("gotSeasonMatchCancel", gotSeasonMatchCancel);
    }

    public virtual void Main()
    {
    }
}
