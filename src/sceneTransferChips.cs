/*
 * Lets the player send chips to another username over the shared Socket.IO connection, then
 * returns to the previous scene. Start binds the response handler and buttons, builds a request
 * envelope from stored PlayerPrefs values and applies localized text. SendChips fills the
 * envelope's data field and emits it. The reply shows a message and, after a short delay, loads
 * the scene named by "lastlevel". Both exits, cancel and reply, remove the response handler before
 * loading.
 */
using System.Collections;
using System;
using System.Net.NetworkInformation;
using UnityEngine;
using SocketIO;
using LitJson;

[System.Serializable]
public class sceneTransferChips : MonoBehaviour
{
    public Poker poker;
    public SocketIOComponent socket;
    /// <summary>
    /// Request envelope reused for every send; only its data field changes between emits.
    /// </summary>
    public JSONObject usr;

    public virtual IEnumerator Start()
    {
        // The socket lives on a shared "SocketIO" object, so the handler bound here is taken off
        // before this scene loads another level.
        socket = GameObject.Find("SocketIO").GetComponent("SocketIOComponent") as SocketIOComponent;
        socket.On("transferChipsRsp", transferChipsRsp);
        UIEventListener.Get(GameObject.Find("btnSend")).onClick = go => btnSend();
        UIEventListener.Get(GameObject.Find("btnCancel")).onClick = go => btnCancel();

        usr = new JSONObject(JSONObject.Type.OBJECT);
        usr.AddField("uid", PlayerPrefs.GetString("uid"));
        usr.AddField("key", PlayerPrefs.GetString("key"));
        usr.AddField("username", PlayerPrefs.GetString("playerName"));
        usr.AddField("playerMove", string.Empty);
        usr.AddField("joinGame", string.Empty);
        usr.AddField("msg", string.Empty);
        usr.AddField("data", string.Empty);
        usr.AddField("socketId", socket.sid);
        usr.AddField("language", PlayerPrefs.GetString("playerLanguage"));
        usr.AddField("gameID", string.Empty);

        poker = new Poker();
        poker.Init();
        StartCoroutine(poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
        // Waits for the ApplyLang coroutine to finish before the username box is prefilled below.
        yield return StartCoroutine(poker.ApplyLang());
        // Prefills the recipient only when the stored profile name differs from the player's own
        // name.
        if (PlayerPrefs.GetString("playerProfile") != PlayerPrefs.GetString("playerName"))
            GameObject.Find("txtUsername").GetComponent<UIInput>().value = PlayerPrefs.GetString("playerProfile");
        yield return null;
    }

    public virtual void Update()
    {
    }

    public virtual void btnSend()
    {
        SendChips();
    }

    public virtual void SendChips()
    {
        string username = GameObject.Find("txtUsername").GetComponent<UIInput>().value;
        string amount = GameObject.Find("txtAmount").GetComponent<UIInput>().value;
        // An empty amount box is sent as "0" rather than as an empty value.
        if (amount == string.Empty)
            amount = "0";
        // Both values are URL-escaped so characters such as & or = in a name cannot add extra
        // fields; with an empty amount the string ends in &amount=0.
        usr.SetField("data", "&transfer=" + WWW.EscapeURL(username) + "&amount=" + WWW.EscapeURL(amount));
        socket.Emit("playerTransferChips", usr);
    }

    public virtual void btnCancel()
    {
        socket.Off("transferChipsRsp", transferChipsRsp);
        Application.LoadLevel(PlayerPrefs.GetString("lastlevel"));
    }

    public virtual void transferChipsRsp(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] transferChipsRsp received: " + e.name + " " + e.data);
        JsonData model = JsonMapper.ToObject(e.data.ToString());
        // The server's transferMSG value goes to poker.GetLang with the lblNotify target, the same
        // way Start passes CANCEL for the cancel button label.
        StartCoroutine(poker.GetLang(model["response"]["transferMSG"].ToString(), "lblNotify"));
        // The scene changes 1.5 seconds later whatever the reply said, leaving the message on
        // screen until then.
        StartCoroutine(loadlastLevel());
    }

    public virtual IEnumerator loadlastLevel()
    {
        yield return new WaitForSeconds(1.5f);
        socket.Off("transferChipsRsp", transferChipsRsp);
        Application.LoadLevel(PlayerPrefs.GetString("lastlevel"));
    }

    public virtual void Main()
    {
    }
}
