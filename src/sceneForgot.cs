/*
 * Runs the account-recovery screen: it sends the entered email to the server as a forgot request
 * and puts the localized reply into lblForgot. Start must run first. It builds usr, the request
 * template reused by every emit, and creates the Poker helper that the reply handler needs.
 */
using UnityEngine;
using System.Collections;
[System.Serializable]
public class sceneForgot : MonoBehaviour
{
	public Poker poker;
	public SocketIO.SocketIOComponent socket;
	public JSONObject usr;
	public IEnumerator Start()
	{
		socket = GameObject.Find("SocketIO").GetComponent("SocketIOComponent") as SocketIO.SocketIOComponent;
		socket.On("open", TestOpen);
		socket.On("error", TestError);
		socket.On("close", TestClose);
		socket.On("forgoten", forgoten);
		usr=new JSONObject(JSONObject.Type.OBJECT);
		usr.AddField("uid",PlayerPrefs.GetString("uid"));
		usr.AddField("key",PlayerPrefs.GetString("key"));
		usr.AddField("username",string.Empty);
		usr.AddField("playerMove",string.Empty);
		usr.AddField("joinGame",string.Empty);
		usr.AddField("msg",string.Empty);
		usr.AddField("data",string.Empty);
		usr.AddField("socketId", socket.sid);
		usr.AddField("language",PlayerPrefs.GetString("playerLanguage"));
		usr.AddField("gameID",string.Empty);
		UIEventListener.Get(GameObject.Find("btnRecover")).onClick = delegate { btnRecover(); };
		UIEventListener.Get(GameObject.Find("btnCancel")).onClick = delegate { btnCancel(); };
		poker=new Poker();
		poker.Init();
		StartCoroutine(poker.GetLang("CANCEL","btnNotifyBack/StaticText"));
		yield return StartCoroutine(poker.ApplyLang());
	}
	
	public void Update() { }
	public void btnRecover()//User wants to recover there account
	{
		GetAccount();
	}
	public void GetAccount()
	{
		string email = (GameObject.Find("txtCreateEmail").GetComponent(typeof(UIInput))as UIInput).value;
		Debug.Log(email);
		// The email is URL-escaped and packed into data as a query fragment; every other field of
		// usr keeps the value Start gave it.
		usr.SetField("data","&email="+WWW.EscapeURL(email));
		socket.Emit("forgot",usr);
	}
	public void btnCancel()
	{
		Application.LoadLevel("Login");
	}
	public void forgoten(SocketIO.SocketIOEvent e)
	{
		Debug.Log("[SocketIO] forgoten received: " + e.name + " " + e.data);
		if (e!=null)
		{
			LitJson.JsonData results =LitJson.JsonMapper.ToObject(e.data.ToString());
			// Any exception here, such as a reply that has no response.error, is swallowed, so
			// lblForgot keeps its previous text.
			try
			{
				Debug.Log("Login Response Try");
				StartCoroutine(poker.GetLang(results["response"]["error"].ToString(),"lblForgot"));
			}
			catch (System.Exception)
			{
			}
		}
	}
	public void TestOpen(SocketIO.SocketIOEvent e)
	{
		// socketId is copied from the socket again on every open, so get_sync carries the sid
		// current at that moment rather than the one captured in Start.
		usr.SetField("socketId", socket.sid);
		socket.Emit("get_sync",usr);
		Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
	}
	public void TestError(SocketIO.SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
		Debug.Log(e);
	}
	public void TestClose(SocketIO.SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
	}
}
