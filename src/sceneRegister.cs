/*
 * Runs an account-registration screen over a Socket.IO connection. Start wires the socket handlers
 * and buttons, builds one shared JSON request object from saved preferences, then loads localized
 * text. The register button shows a notice and emits guest_register with the form values
 * URL-escaped into the data field. The guest_registered reply either shows the server's error and
 * fades the notice later, or clears the guest flag and loads Welcome.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SocketIO;

using LitJson;


public class sceneRegister : MonoBehaviour
{


	public Poker poker;

	public JSONObject usr;
	public	SocketIO.SocketIOComponent socket;





	
	// Use this for initialization
	public virtual IEnumerator Start () {

		socket = GameObject.Find("SocketIO").GetComponent("SocketIOComponent") as SocketIO.SocketIOComponent;
		
		socket.On("open", TestOpen);
		socket.On("error", TestError);
		socket.On("close", TestClose);

		socket.On("guest_registered", guest_registered); 


		// This one object is sent with every emit; later code changes only data and socketId, so
		// the other fields keep the values read here.
		usr = new JSONObject(JSONObject.Type.OBJECT);
		usr.AddField("uid", PlayerPrefs.GetString("uid"));
		usr.AddField("key", PlayerPrefs.GetString("key"));
		usr.AddField("username", string.Empty);		
		usr.AddField("playerMove", string.Empty);
		usr.AddField("joinGame", string.Empty);
		usr.AddField("msg", string.Empty);
		usr.AddField("data", string.Empty);			
		// TestOpen overwrites this with the id that is current once the connection opens.
		usr.AddField("socketId", socket.sid);	
		usr.AddField("language", PlayerPrefs.GetString("playerLanguage") );
		usr.AddField("gameID", string.Empty);		
		
		
		UIEventListener.Get(GameObject.Find("btnRegister")).onClick = delegate(GameObject go) {
			btnRegister();
		};
		UIEventListener.Get(GameObject.Find("btnCancel")).onClick = delegate(GameObject go) {
			btnCancel();
		};




		poker = new Poker();
		poker.Init();
		yield return StartCoroutine(poker.ApplyLang());


	}
	
	// Update is called once per frame
	public virtual void Update () {
	
	}

	public virtual void btnRegister() {

		StartCoroutine(poker.GetLang("Registering account...","pnlNotify/StaticText"));
		// Fades pnlNotify to full opacity over 0.3 seconds so the registering message shows while
		// the request is pending.
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1 , 0);
		RegisterAccount();

	}

	public virtual void RegisterAccount() {

		var username = (GameObject.Find("txtCreateUsername").GetComponent(typeof(UIInput)) as UIInput).value;
		var password = (GameObject.Find("txtCreatePassword").GetComponent(typeof(UIInput)) as UIInput).value;
		var email = (GameObject.Find("txtCreateEmail").GetComponent(typeof(UIInput)) as UIInput).value;

		// Escaping keeps separators typed by the user from adding fields, so a username "a b&c" is
		// sent as "a%20b%26c"; a null input is sent as empty.
		usr.SetField("data", "&action=register&user=" + System.Uri.EscapeDataString(username ?? string.Empty) + "&password=" + System.Uri.EscapeDataString(password ?? string.Empty) + "&email=" + System.Uri.EscapeDataString(email ?? string.Empty) );
		socket.Emit("guest_register", usr);

	}


	
	public virtual void btnCancel() {
		Application.LoadLevel("Home");
	}



	public virtual void guest_registered(SocketIO.SocketIOEvent e)
	{
		Debug.Log("[SocketIO] guest_registered received: " + e.name + " " + e.data);
		
		// A reply that lacks a response field is logged, and the progress notice fades out.
		if (e != null) {
	
			JsonData results = LitJson.JsonMapper.ToObject(e.data.ToString());
			
			try {
				Debug.Log("Login Response Try");   
				// A playerName of "NA" means the registration failed, and the server's error text
				// replaces the notice; if a key is missing, LitJson throws and the catch below
				// handles it.
				if (results["response"]["playerName"].ToString() == "NA") {
					Debug.Log("playerName NA");
					(GameObject.Find("pnlNotify/StaticText").GetComponent(typeof(UILabel)) as UILabel).text = results["response"]["error"].ToString();
					StartCoroutine(dismissNotification());

				} else {

					// The guest flag is set to 0 before the scene changes.
					PlayerPrefs.SetInt("guest", 0 );
					Application.LoadLevel("Welcome");
				}
			} catch (System.Exception ex) {							
				Debug.Log("Err " + ex.Message);
				StartCoroutine(dismissNotification());
			}
		}



	}

	
	public virtual void TestOpen(SocketIO.SocketIOEvent e)
	{
		// Re-reads the socket id, which may have been unset when Start built the request.
		usr.SetField("socketId", socket.sid);
		socket.Emit("get_sync", usr);		
		Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
	}


	public virtual void TestError(SocketIO.SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
		Debug.Log(e);
	}
	
	public virtual void TestClose(SocketIO.SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
	}

	
	public virtual IEnumerator dismissNotification() {
		// The message stays visible for five seconds before it fades to zero opacity.
		yield return new WaitForSeconds(5);
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 0 , 0);
	}

	
}
