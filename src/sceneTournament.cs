/*
 * Runs a tournament detail view with three tabs (details, entries, blind structure) and one action
 * button that registers, unregisters, rebuys or joins a game. Start wires the buttons once. showUp
 * must run on each opening: it takes the lobby's user object and socket, rebinds the response
 * handlers and renders fields that were filled in beforehand. Tab clicks and the action button
 * write a query string into the shared usr object's "data" field and emit "get_tournament". The
 * reply comes back through a got* handler, which rebuilds grid rows or relabels the action button
 * and shows a message. The action button's label text is the state that updateInfo, btnActionClick
 * and those handlers share.
 */
using System;
using System.Collections;
using UnityEngine;
using static UnityScript.Lang.UnityBuiltins;

[System.Serializable]
public class sceneTournament : MonoBehaviour
{
    public Poker poker;
    /// <summary>
    /// Which tab is showing: 0 is details, 1 entries, 2 blinds. showUp sets -1 so that no tab
    /// counts as open.
    /// </summary>
    public int sceneFlag;
    public GameObject btnReturn;
    public GameObject btnDetail;
    public GameObject btnEntries;
    public GameObject btnBlinds;
    public GameObject btnActions;
    public GameObject detailPnl;
    public GameObject entriesPnl;
    public GameObject blindsPnl;
    public GameObject entriesGrid;
    public GameObject blindsGrid;
    public int tournamentId;
    public string tournamentName;
    public int maxPlayers;
    public int registeredPlayers;
    public int prizePool;
    public int buyIn;
    public int entryFee;
    public int startingChips;
    /// <summary>
    /// updateInfo reads this as an integer. Empty means no seat, a positive value is a game that
    /// "Play" loads, and a negative value shows "Waiting".
    /// </summary>
    public string myGameId;
    public string myStatus;
    public string status;
    public string stakes;
    public int structureId;
    public int blindLevel;
    public int lateEntry;
    public int lateEntryStatus;
    public int lateEntryExpireMins;
    public int rebuys;
    public int rebuysStatus;
    public int rebuyPrice;
    public int rebuyChips;
    public int addOn;
    public int addOnChips;
    public int addOnPrice;
    public int registrationOpens;
    /// <summary>
    /// This and entryRow are row templates that NGUITools.AddChild clones into blindsGrid and
    /// entriesGrid.
    /// </summary>
    public GameObject blindRow;
    public GameObject entryRow;
    public string startDate;
    public string startsIn;
    public int startsInMinutes;
    public int playMoney;
    /// <summary>
    /// True while a register, unregister or rebuy request is waiting for its reply.
    /// </summary>
    public bool processFlag = false;
    /// <summary>
    /// Taken from the lobby in showUp. Each request overwrites its "data" field before emitting it,
    /// so requests share one object.
    /// </summary>
    public JSONObject usr;
    public SocketIO.SocketIOComponent socket;
    public GameObject vMSG;
    public UTNotifications.Notifications notifications;
    /// <summary>
    /// Payload attached to the scheduled start notification. It is rebuilt on each successful
    /// registration.
    /// </summary>
    public JSONObject notificationData;

    public virtual void Start()
    {
        // Runs once. The button wiring here doesn't depend on usr or socket, which showUp supplies
        // later.
        poker = new Poker();
        notifications = new UTNotifications.Notifications();
        // Initialize runs here so that gotTnmRegister can schedule notifications later.
        notifications.Initialize();
        UIEventListener.Get(btnReturn).onClick = go => btnReturnClick();
        UIEventListener.Get(btnDetail).onClick = go => btnDetailClick();
        UIEventListener.Get(btnEntries).onClick = go => btnEntriesClick();
        UIEventListener.Get(btnBlinds).onClick = go => btnBlindsClick();
        UIEventListener.Get(btnActions).onClick = go => btnActionClick();
        // GameObject.Find only finds active objects, so viewMSG's buttons must be active when
        // Start runs.
        UIEventListener.Get(GameObject.Find("viewMSG/btnCloseMSG")).onClick = go => btnCloseMSG();
        UIEventListener.Get(GameObject.Find("viewMSG/btnMSGOK")).onClick = go => btnCloseMSG();
    }

    /// <summary>
    /// Renders the detail labels and picks the action button's label from the current fields.
    /// showUp calls it, so the fields must be set before the view is shown.
    /// </summary>
    public virtual void updateInfo()
    {
        Debug.Log("UPDATE TOURNAMENT => startsInMinute " + startsInMinutes);
        ((UILabel)gameObject.transform.Find("gameDetail/name").GetComponent(typeof(UILabel))).text = tournamentName;
        ((UILabel)gameObject.transform.Find("gameDetail/prizePool").GetComponent(typeof(UILabel))).text = CurrencyFormat(parseFloat(prizePool.ToString()));

        // A maxPlayers of 0 is shown as unlimited: 12 registered reads "12 of Unlimited",
        // otherwise something like "12 of 50".
        if (maxPlayers == 0)
            ((UILabel)gameObject.transform.Find("gameDetail/entries").GetComponent(typeof(UILabel))).text = registeredPlayers + " of Unlimited";
        else
            ((UILabel)gameObject.transform.Find("gameDetail/entries").GetComponent(typeof(UILabel))).text = registeredPlayers + " of " + maxPlayers;

        ((UILabel)gameObject.transform.Find("gameDetail/buyin").GetComponent(typeof(UILabel))).text = "(" + CurrencyFormat(buyIn) + " + " + CurrencyFormat(entryFee) + ")";
        ((UILabel)gameObject.transform.Find("gameDetail/startChips").GetComponent(typeof(UILabel))).text = CurrencyFormat(parseFloat(startingChips.ToString()));
        ((UILabel)gameObject.transform.Find("gameDetail/blindLevel").GetComponent(typeof(UILabel))).text = blindLevel.ToString();
        ((UILabel)gameObject.transform.Find("gameDetail/blindStakes").GetComponent(typeof(UILabel))).text = stakes;
        ((UILabel)gameObject.transform.Find("gameDetail/startDate").GetComponent(typeof(UILabel))).text = startDate;
        ((UILabel)gameObject.transform.Find("gameDetail/startsIn").GetComponent(typeof(UILabel))).text = startsIn;
        ((UILabel)gameObject.transform.Find("gameDetail/lateRegister").GetComponent(typeof(UILabel))).text = lateEntry == 0 ? "Unavailable" : "In " + lateEntryExpireMins + " mins";
        ((UILabel)gameObject.transform.Find("gameDetail/rebuy").GetComponent(typeof(UILabel))).text = rebuys == 0 ? "Unavailable" : "$" + rebuyPrice + " = $" + rebuyChips;
        ((UILabel)gameObject.transform.Find("gameDetail/addon").GetComponent(typeof(UILabel))).text = addOn == 0 ? "Unavailable" : "$" + addOnPrice + " = $" + addOnChips;

        // A playMoney of 1 ticks the box; any other value clears it.
        if (playMoney == 1)
            ((UIToggle)gameObject.transform.Find("gameDetail/chkPlayMoney").GetComponent(typeof(UIToggle))).value = true;
        else
            ((UIToggle)gameObject.transform.Find("gameDetail/chkPlayMoney").GetComponent(typeof(UIToggle))).value = false;

        // Status "R" always shows the button, labelled by whether a game id is held.
        if (status == "R")
        {
            ((UISprite)gameObject.transform.Find("btnActions").GetComponent(typeof(UISprite))).alpha = 1;
            ((UILabel)gameObject.transform.Find("btnActions/Label").GetComponent(typeof(UILabel))).text = string.IsNullOrEmpty(myGameId) ? "Register" : "Unregister";
        }
        else if (status == "P")
        {
            // In status "P" the branches are tried in order, so a positive id whose player status
            // isn't "F" gets "Play" before the rebuy test is reached. An id of "0" matches none of
            // the id tests and falls through to the hidden case. A null id does too, because the
            // register test compares with string.Empty.
            if (!string.IsNullOrEmpty(myGameId) && parseInt(myGameId) > 0 && myStatus != "F")
            {
                ((UISprite)gameObject.transform.Find("btnActions").GetComponent(typeof(UISprite))).alpha = 1;
                ((UILabel)gameObject.transform.Find("btnActions/Label").GetComponent(typeof(UILabel))).text = "Play";
            }
            else if (!string.IsNullOrEmpty(myGameId) && parseInt(myGameId) < 0)
            {
                ((UISprite)gameObject.transform.Find("btnActions").GetComponent(typeof(UISprite))).alpha = 1;
                ((UILabel)gameObject.transform.Find("btnActions/Label").GetComponent(typeof(UILabel))).text = "Waiting";
            }
            else if (myGameId == string.Empty && lateEntry != 0 && lateEntryStatus != 0)
            {
                ((UISprite)gameObject.transform.Find("btnActions").GetComponent(typeof(UISprite))).alpha = 1;
                ((UILabel)gameObject.transform.Find("btnActions/Label").GetComponent(typeof(UILabel))).text = "Register";
            }
            else if (!string.IsNullOrEmpty(myGameId) && parseInt(myGameId) > 0 && myStatus == "F" && rebuys != 0 && rebuysStatus != 0)
            {
                ((UISprite)gameObject.transform.Find("btnActions").GetComponent(typeof(UISprite))).alpha = 1;
                ((UILabel)gameObject.transform.Find("btnActions/Label").GetComponent(typeof(UILabel))).text = "Rebuy";
            }
            else
            {
                ((UISprite)gameObject.transform.Find("btnActions").GetComponent(typeof(UISprite))).alpha = 0;
                ((UILabel)gameObject.transform.Find("btnActions/Label").GetComponent(typeof(UILabel))).text = string.Empty;
            }
        }
        else
        {
            ((UISprite)gameObject.transform.Find("btnActions").GetComponent(typeof(UISprite))).alpha = 0;
            ((UILabel)gameObject.transform.Find("btnActions/Label").GetComponent(typeof(UILabel))).text = string.Empty;
        }

        // The entries tab is relabelled "Results" for status "P" or "F"; btnEntriesClick sends the
        // same request either way.
        if (status == "P" || status == "F")
            ((UILabel)gameObject.transform.Find("btnEntries/Label").GetComponent(typeof(UILabel))).text = "Results";
        else
            ((UILabel)gameObject.transform.Find("btnEntries/Label").GetComponent(typeof(UILabel))).text = "Entries";
    }

    /// <summary>
    /// Must run each time the view opens, before any tab or action click, because those use usr and
    /// socket.
    /// </summary>
    public virtual void showUp()
    {
        Debug.Log("SHOW UP TOURNAMENT");
        usr = ((sceneLobby)GameObject.Find("UI Root").GetComponent(typeof(sceneLobby))).usr;
        socket = ((sceneLobby)GameObject.Find("UI Root").GetComponent(typeof(sceneLobby))).socket;
        // Handlers are added on each showUp, so those of an earlier opening are taken off first.
        unbindSocket();
        socket.On("gotTnmEntries", gotTnmEntries);
        socket.On("gotTnmBlinds", gotTnmBlinds);
        socket.On("gotTnmRegister", gotTnmRegister);
        socket.On("gotTnmUnRegister", gotTnmUnRegister);
        socket.On("gotTnmRebuy", gotTnmRebuy);
        // updateInfo sets the action label before the tab reset below.
        updateInfo();
        // Setting -1 gets past btnDetailClick's early return, so the details tab reopens even if
        // it was the last tab shown.
        sceneFlag = -1;
        btnDetailClick();
    }

    public virtual string CurrencyFormat(float number)
    {
        // "n0" groups thousands by the current culture and drops the decimals by rounding. Under a
        // comma-grouping culture, 12500.6 shows as "$12,501".
        return "$" + number.ToString("n0");
    }

    public virtual void btnReturnClick()
    {
        ((sceneLobby)GameObject.Find("UI Root").GetComponent(typeof(sceneLobby))).activeItem = null;
        // Only hides the view. The socket handlers stay bound until the next showUp or a "Play"
        // unbinds them.
        NGUITools.SetActive(gameObject, false);
    }

    public virtual void btnDetailClick()
    {
        // Clicking the tab that is already open does nothing. The details tab sends no request and
        // shows only what updateInfo rendered.
        if (sceneFlag == 0) return;
        NGUITools.SetActive(detailPnl, true);
        NGUITools.SetActive(entriesPnl, false);
        NGUITools.SetActive(blindsPnl, false);
        ((UIPanel)detailPnl.GetComponent(typeof(UIPanel))).alpha = 1;
        sceneFlag = 0;
        ((UISprite)btnDetail.GetComponent(typeof(UISprite))).spriteName = "btnTabOn";
        ((UISprite)btnEntries.GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
        ((UISprite)btnBlinds.GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
    }

    public virtual void btnEntriesClick()
    {
        // Clicking the open tab again doesn't resend the entries request.
        if (sceneFlag == 1) return;
        NGUITools.SetActive(detailPnl, false);
        NGUITools.SetActive(entriesPnl, true);
        NGUITools.SetActive(blindsPnl, false);
        ((UIPanel)entriesPnl.GetComponent(typeof(UIPanel))).alpha = 1;
        sceneFlag = 1;
        ((UISprite)btnDetail.GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
        ((UISprite)btnEntries.GetComponent(typeof(UISprite))).spriteName = "btnTabOn";
        ((UISprite)btnBlinds.GetComponent(typeof(UISprite))).spriteName = "btnTabOff";

        // Needs showUp to have set usr and socket. The reply arrives in gotTnmEntries.
        usr.SetField("data", "&action=entries&tnmId=" + tournamentId);
        socket.Emit("get_tournament", usr);
    }

    public virtual void gotTnmEntries(SocketIO.SocketIOEvent e)
    {
        Debug.Log("[SocketIO] gotTnmEntries received: " + e.name + " " + e.data);

        // Old rows are removed before new ones are built, so repeated replies replace rows rather
        // than adding to them.
        foreach (Transform child in ((UIGrid)entriesGrid.GetComponent(typeof(UIGrid))).GetChildList())
        {
            // The avatar's material and downloaded texture go with their row.
            UITexture avatar = (UITexture)child.Find("playerProfile/imgPlayerAvatar").GetComponent(typeof(UITexture));
            // Destroying the row doesn't free the runtime material and texture that loadAvatar put
            // on it, so they are destroyed explicitly.
            Destroy(avatar.material);
            Destroy(avatar.mainTexture);
            NGUITools.Destroy(child.gameObject);
        }

        // The payload is expected to hold a "response" array with one object per player.
        LitJson.JsonData data = LitJson.JsonMapper.ToObject(e.data.ToString());

        try
        {
            foreach (LitJson.JsonData item in data["response"])
            {
                GameObject entry = NGUITools.AddChild(entriesGrid, entryRow);
                // Each row starts its own avatar download on this component. Deactivating the view
                // stops any that are still running.
                StartCoroutine(loadAvatar(entry.transform.Find("playerProfile/imgPlayerAvatar").gameObject, item["tnmplayerAvatar"].ToString()));
                ((UILabel)entry.transform.Find("playerName").GetComponent(typeof(UILabel))).text = item["tnmPlayerName"].ToString();
                ((UILabel)entry.transform.Find("playerPosition").GetComponent(typeof(UILabel))).text = string.Empty;

                // Only "R" and "P" are mapped here. Any other value leaves the status label as the
                // template had it, unless the "F" case below sets it.
                if (item["tnmStatus"].ToString() == "R")
                    ((UILabel)entry.transform.Find("playerStatus").GetComponent(typeof(UILabel))).text = "Registered";

                if (item["tnmStatus"].ToString() == "P")
                    ((UILabel)entry.transform.Find("playerStatus").GetComponent(typeof(UILabel))).text = "Playing";

                // For player status "F", the tournament status decides: while it is "P" the row
                // reads "Out"; otherwise it shows tnmWinPot as currency and sets the position to
                // what poker.ranking returns for tnmPosition.
                if (item["tnmStatus"].ToString() == "F")
                {
                    Debug.Log("status => " + status);
                    if (status == "P")
                    {
                        ((UILabel)entry.transform.Find("playerStatus").GetComponent(typeof(UILabel))).text = "Out";
                    }
                    else
                    {
                        ((UILabel)entry.transform.Find("playerStatus").GetComponent(typeof(UILabel))).text = CurrencyFormat(parseFloat(item["tnmWinPot"].ToString()));
                        ((UILabel)entry.transform.Find("playerPosition").GetComponent(typeof(UILabel))).text = poker.ranking(parseInt(item["tnmPosition"].ToString()));
                    }
                }
            }

            ((UIGrid)entriesGrid.GetComponent(typeof(UIGrid))).Reposition();
        }
        catch (Exception)
        {
            // A missing key ends the loop. Rows built so far stay, and Reposition is skipped.
            Debug.Log("err in data received");
        }
    }

    public virtual void btnBlindsClick()
    {
        if (sceneFlag == 2) return;
        NGUITools.SetActive(detailPnl, false);
        NGUITools.SetActive(entriesPnl, false);
        NGUITools.SetActive(blindsPnl, true);
        ((UIPanel)blindsPnl.GetComponent(typeof(UIPanel))).alpha = 1;
        sceneFlag = 2;
        ((UISprite)btnDetail.GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
        ((UISprite)btnEntries.GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
        ((UISprite)btnBlinds.GetComponent(typeof(UISprite))).spriteName = "btnTabOn";

        // Rows are cleared before sending, so the tab stays empty until gotTnmBlinds fills it.
        foreach (Transform child in ((UIGrid)blindsGrid.GetComponent(typeof(UIGrid))).GetChildList())
        {
            NGUITools.Destroy(child.gameObject);
        }

        usr.SetField("data", "&action=blindsInfo&structureId=" + structureId);
        socket.Emit("get_tournament", usr);
    }

    public virtual void gotTnmBlinds(SocketIO.SocketIOEvent e)
    {
        Debug.Log("[SocketIO] gotTnmBlinds received: " + e.name + " " + e.data);
        // Cleared again here, so a reply that arrives more than once replaces the rows rather than
        // adding to them.
        foreach (Transform child in ((UIGrid)blindsGrid.GetComponent(typeof(UIGrid))).GetChildList())
        {
            NGUITools.Destroy(child.gameObject);
        }

        // runTime of 0 marks that no row has been handled yet.
        int runTime = 0;
        int levelTime = 0;
        LitJson.JsonData data = LitJson.JsonMapper.ToObject(e.data.ToString());

        try
        {
            foreach (LitJson.JsonData item in data["response"])
            {
                GameObject entry = NGUITools.AddChild(blindsGrid, blindRow);
                ((UILabel)entry.transform.Find("level").GetComponent(typeof(UILabel))).text = item["blindLvl"].ToString();

                // blindmins is read as a running minute mark, and each row shows the gap from the
                // previous mark: 15, 30, 50 display as 15, 15 and 20 mins. If the first value is
                // 0, runTime stays 0 and the next row also takes this branch.
                if (runTime == 0)
                {
                    runTime = parseInt(item["blindmins"].ToString());
                    levelTime = runTime;
                    ((UILabel)entry.transform.Find("mins").GetComponent(typeof(UILabel))).text = item["blindmins"].ToString() + " mins";
                }
                else
                {
                    runTime += parseInt(item["blindmins"].ToString());
                    ((UILabel)entry.transform.Find("mins").GetComponent(typeof(UILabel))).text = (parseInt(item["blindmins"].ToString()) - levelTime) + " mins";
                    levelTime = parseInt(item["blindmins"].ToString());
                }

                ((UILabel)entry.transform.Find("sb").GetComponent(typeof(UILabel))).text = item["blindsb"].ToString();
                ((UILabel)entry.transform.Find("bb").GetComponent(typeof(UILabel))).text = item["blindbb"].ToString();
            }

            ((UIGrid)blindsGrid.GetComponent(typeof(UIGrid))).Reposition();
        }
        catch (Exception)
        {
            Debug.Log("err in data received");
        }
    }

    public virtual void btnActionClick()
    {
        // processFlag blocks repeat taps until gotTnmRegister, gotTnmUnRegister or gotTnmRebuy
        // clears it. "Play" sets it and leaves the scene; any other label clears it again at once.
        if (processFlag) return;
        processFlag = true;
        // The button's label text decides the request, so it must match the strings set by
        // updateInfo and the got* handlers. "Waiting" and an empty label, the hidden state, send
        // nothing.
        string action = ((UILabel)gameObject.transform.Find("btnActions/Label").GetComponent(typeof(UILabel))).text;

        if (action == "Register")
        {
            Debug.Log(tournamentId);
            // The player id comes from PlayerPrefs and the club id is fixed at 0. Unregister and
            // rebuy send the same shape.
            usr.SetField("data", "&action=register&tnmId=" + tournamentId + "&playerId=" + PlayerPrefs.GetString("playerId") + "&clubId=0");
        }
        else if (action == "Unregister")
            usr.SetField("data", "&action=unregister&tnmId=" + tournamentId + "&playerId=" + PlayerPrefs.GetString("playerId") + "&clubId=0");
        else if (action == "Play")
        {
            // Before the Poker scene loads, the game id and a seat count of 9 are saved in
            // PlayerPrefs. The add-on chips and price are saved too when an add-on is offered;
            // otherwise those two keys keep whatever they held before.
            PlayerPrefs.SetString("gameID", myGameId);
            PlayerPrefs.SetString("seats", "9");

            if (addOn != 0)
            {
                PlayerPrefs.SetInt("addOnChips", addOnChips);
                PlayerPrefs.SetInt("addOnPrice", addOnPrice);
            }

            // Both this view's handlers and the lobby's handlers are dropped before the level
            // loads.
            unbindSocket();
            ((sceneLobby)GameObject.Find("UI Root").GetComponent(typeof(sceneLobby))).unbindSocket();
            // "Play" sends no request: usr still holds the data of an earlier one.
            Application.LoadLevel("Poker");
            return;
        }
        else if (action == "Rebuy")
            usr.SetField("data", "&action=rebuy&tnmId=" + tournamentId + "&playerId=" + PlayerPrefs.GetString("playerId") + "&clubId=0");
        else
        {
            processFlag = false;
            return;
        }

        // The reply arrives as gotTnmRegister, gotTnmUnRegister or gotTnmRebuy, each of which
        // clears processFlag.
        socket.Emit("get_tournament", usr);
    }

    public virtual void gotTnmRegister(SocketIO.SocketIOEvent e)
    {
        Debug.Log("[SocketIO] gotTnmRegister received: " + e.name + " " + e.data);
        // Cleared before parsing, so a reply that fails inside the try still frees the action
        // button.
        processFlag = false;
        LitJson.JsonData data = LitJson.JsonMapper.ToObject(e.data.ToString());

        try
        {
            // Success depends on an exact title string. Any other title skips the relabel and the
            // notification, but the message is still shown.
            if (data["response"]["title"].ToString() == "Registration Successful")
            {
                Debug.Log("Local notification for => " + (startsInMinutes * 60) + " seconds");

                // In status "P" a new registration shows "Waiting" rather than "Play".
                if (status == "R")
                {
                    ((UISprite)gameObject.transform.Find("btnActions").GetComponent(typeof(UISprite))).alpha = 1;
                    ((UILabel)gameObject.transform.Find("btnActions/Label").GetComponent(typeof(UILabel))).text = "Unregister";
                }
                else if (status == "P")
                {
                    ((UISprite)gameObject.transform.Find("btnActions").GetComponent(typeof(UISprite))).alpha = 1;
                    ((UILabel)gameObject.transform.Find("btnActions/Label").GetComponent(typeof(UILabel))).text = "Waiting";
                }

                notificationData = new JSONObject(JSONObject.Type.OBJECT);
                notificationData.AddField("tournamentId", tournamentId);
                Debug.Log("startsInMinutes => " + startsInMinutes);
                Debug.Log("startsInSeconds => " + (startsInMinutes * 60));
                // The delay is in seconds, so a startsInMinutes of 15 schedules the notification
                // 900 seconds out, with the tournament id attached.
                notifications.CreateScheduledNotifications(startsInMinutes * 60,
                    tournamentName + " is starting now!",
                    "You're registered to play in " + tournamentName + " tournament and it is starting now. Press the Lobby button to go to lobby and take your seat.",
                    "tournamentStarting",
                    notificationData);
            }

            // Shown for success and failure alike.
            showMSG(data["response"]["msg"].ToString());
        }
        catch (Exception)
        {
            Debug.Log("Error in TRY");
        }
    }

    public virtual void gotTnmUnRegister(SocketIO.SocketIOEvent e)
    {
        Debug.Log("[SocketIO] gotTnmUnRegister received: " + e.name + " " + e.data);
        processFlag = false;
        LitJson.JsonData data = LitJson.JsonMapper.ToObject(e.data.ToString());

        try
        {
            // On success, status "R" offers "Register" again; any other status hides the button.
            if (data["response"]["title"].ToString() == "Unregister Successful")
            {
                if (status == "R")
                {
                    ((UISprite)gameObject.transform.Find("btnActions").GetComponent(typeof(UISprite))).alpha = 1;
                    ((UILabel)gameObject.transform.Find("btnActions/Label").GetComponent(typeof(UILabel))).text = "Register";
                }
                else
                {
                    ((UISprite)gameObject.transform.Find("btnActions").GetComponent(typeof(UISprite))).alpha = 0;
                    ((UILabel)gameObject.transform.Find("btnActions/Label").GetComponent(typeof(UILabel))).text = string.Empty;
                }
            }

            // Shown whether or not the unregister succeeded.
            showMSG(data["response"]["msg"].ToString());
        }
        catch (Exception)
        {
            Debug.Log("Error in TRY");
        }
    }

    public virtual void gotTnmRebuy(SocketIO.SocketIOEvent e)
    {
        Debug.Log("[SocketIO] gotTnmRebuy received: " + e.name + " " + e.data);
        processFlag = false;
        LitJson.JsonData data = LitJson.JsonMapper.ToObject(e.data.ToString());

        try
        {
            // The rebuy reply carries title and msg at the top level, not under "response" as the
            // other replies do.
            if (data["title"].ToString() == "Rebuy Successful")
            {
                ((UISprite)gameObject.transform.Find("btnActions").GetComponent(typeof(UISprite))).alpha = 1;
                ((UILabel)gameObject.transform.Find("btnActions/Label").GetComponent(typeof(UILabel))).text = "Waiting";
            }

            showMSG(data["msg"].ToString());
        }
        catch (Exception)
        {
            Debug.Log("Error in TRY");
        }
    }

    /// <summary>
    /// Downloads one avatar into frame's UITexture. When the texture has a shader, it wraps the
    /// image in a new masked material, which gotTnmEntries destroys along with the row.
    /// </summary>
    public virtual IEnumerator loadAvatar(GameObject frame, string avatar)
    {
        Texture2D tex = null;
        string url = string.Empty;

        if (avatar.IndexOf("https://") == 0)
            url = avatar;
        else if (avatar.IndexOf(".jpg") > 0)
            url = PlayerPrefs.GetString("server") + "avatars/" + avatar;
        else
            url = "https://graph.facebook.com/" + avatar + "/picture?type=large";

        WWW www = new WWW(url);
        // Suspends the coroutine until the download finishes or fails.
        yield return www;

        try
        {
            // On an error tex stays null, and mainTexture is set to null.
            if (string.IsNullOrEmpty(www.error))
                tex = www.texture;
            ((UITexture)frame.GetComponent(typeof(UITexture))).mainTexture = tex;
        }
        catch (Exception)
        {
            Debug.Log("Failed to load image");
        }
        www.Dispose();

        // The mask comes from Resources. A null result is only logged and is still assigned to
        // _Mask below.
        Texture2D mask = Resources.Load<Texture2D>("avatar_mask");
        Shader shader = ((UITexture)frame.GetComponent(typeof(UITexture))).shader;

        if (shader != null)
        {
            Debug.Log("Shader exist");
            Material material = new Material(shader);
            if (mask != null)
                Debug.Log("mask exist");
            else
                Debug.Log("mask not exist");

            // "fail_pic" is used when the download gave no texture. An empty avatar value forces
            // "fail_pic" even when a texture was returned.
            if (tex != null)
                material.SetTexture("_MainTex", tex);
            else
                material.SetTexture("_MainTex", Resources.Load<Texture2D>("fail_pic"));

            if (avatar == string.Empty)
                material.SetTexture("_MainTex", Resources.Load<Texture2D>("fail_pic"));

            material.SetTexture("_Mask", mask);
            ((UITexture)frame.GetComponent(typeof(UITexture))).material = material;
        }
        else
        {
            ((UITexture)frame.GetComponent(typeof(UITexture))).mainTexture = tex;
        }
    }

    /// <summary>
    /// Snaps the message panel into view with a zero-length tween, then hands msg and the label
    /// path to the lobby's poker.GetLang, run as a coroutine on this component.
    /// </summary>
    public virtual void showMSG(string msg)
    {
        TweenPosition.Begin(vMSG, 0, new Vector3(460, -550, 0));
        NGUITools.SetActive(vMSG, true);
        StartCoroutine(((sceneLobby)GameObject.Find("UI Root").GetComponent(typeof(sceneLobby))).poker.GetLang(msg, "viewMSG/lblInfo"));
    }

    /// <summary>
    /// Off takes the same method groups that showUp passes to On. It needs socket, so it can only
    /// run after showUp has set it.
    /// </summary>
    public virtual void unbindSocket()
    {
        socket.Off("gotTnmEntries", gotTnmEntries);
        socket.Off("gotTnmBlinds", gotTnmBlinds);
        socket.Off("gotTnmRegister", gotTnmRegister);
        socket.Off("gotTnmUnRegister", gotTnmUnRegister);
        socket.Off("gotTnmRebuy", gotTnmRebuy);
    }

    public virtual void btnCloseMSG()
    {
        // Moves the panel off-screen at once, empties its label and hides it.
        TweenPosition.Begin(vMSG, 0, new Vector3(2300, 1000, 0));
        ((UILabel)GameObject.Find("viewMSG/lblInfo").GetComponent(typeof(UILabel))).text = string.Empty;
        NGUITools.SetActive(vMSG, false);
    }
}
