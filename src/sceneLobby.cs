/*
 * Runs the poker lobby screen: it registers socket event handlers, builds one reusable JSON
 * request object from the stored player identity, and opens the Hold'em tab. The three tab buttons
 * clear the other grids, set sceneFlag and the header labels, and call loadLobby. For table tabs
 * loadLobby emits get_lobby, and for the tournament tab it starts a ten-second polling loop.
 * Replies come back through gotLobby and gotAllTnmInfo, which rebuild the row grids and attach
 * click handlers. A table click sends get_play, and gotPlay stores the table settings and loads
 * the Poker scene. Each scene change here calls unbindSocket first.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;
using static UnityScript.Lang.UnityBuiltins;

using SocketIO;

/// <summary>
/// Controls the lobby screen. The public GameObject fields are panels, grids and row templates
/// wired in the scene, and sceneFlag records which tab is showing.
/// </summary>
[Serializable]
public class sceneLobby : MonoBehaviour
{
	private object csNGUITools;
	/// <summary>
	/// Created in Start. Its GetLang coroutine fills a label, given by path, with localized text,
	/// and every notice shown in this class goes through it.
	/// </summary>
	public Poker poker;
	/// <summary>
	/// Template cloned into tnmGrid for each tournament row built by gotAllTnmInfo.
	/// </summary>
	public GameObject uiTnmRow;

	public GameObject vBuyChips;
	public GameObject vTournament;
	/// <summary>
	/// Start overwrites this with the object named viewMSG, so any inspector value is replaced.
	/// </summary>
	public GameObject vMSG;

	public GameObject holdemPnl;
	public GameObject sitNGoPnl;
	public GameObject tnmPnl;
	public GameObject holdemGrid;
	public GameObject sitNGoGrid;
	public GameObject tnmGrid;

	/// <summary>
	/// The single payload sent with every emit in this class. After Start only its data and
	/// socketId fields change, so the identity fields set in Start go out with every request.
	/// </summary>
	public JSONObject usr;
	public SocketIOComponent socket;
	public GameObject[] tableRows;
	/// <summary>
	/// Set false by loadLobby and true again once a reply handler has rebuilt the rows. While it is
	/// false, a click on the tab that is already selected is ignored, but switching to another tab
	/// still goes through.
	/// </summary>
	public bool isReady = true;
	/// <summary>
	/// -1 before any tab is chosen, 0 for Hold'em, 1 for Sit &amp; Go, 2 for tournaments. gotLobby
	/// picks its grid and row template by testing only for 0.
	/// </summary>
	public int sceneFlag;
	/// <summary>
	/// The tournament row whose details are open. gotAllTnmInfo compares new rows against its
	/// tournamentId, and updateTournamentInfo moves it onto the rebuilt row, so the reference
	/// follows each refresh.
	/// </summary>
	public GameObject activeItem;

	/// <summary>
	/// Loaded from PlayerPrefs in Start. When a positive value matches a received tournament row,
	/// that tournament's details open automatically and the value is reset to 0, so this happens
	/// once.
	/// </summary>
	public int tournamentId;
	/// <summary>
	/// When true, the Hold'em and Sit &amp; Go tabs first request a list of categories instead of
	/// tables.
	/// </summary>
	public bool groupResults;
	/// <summary>
	/// Mode of the listing currently requested. loadLobby sets it from its grouped argument and
	/// btnOpenGroup clears it, and gotLobby reads it to choose between group rows and table rows.
	/// </summary>
	public bool groups;
	/// <summary>
	/// Table code of the last lobby request ("s", "t" or "m"); btnOpenGroup sends it again together
	/// with the chosen group's range.
	/// </summary>
	public string tabletype = string.Empty;
	/// <summary>
	/// Name of the opened category. A grouped load clears it, and gotLobby writes it into the title
	/// bar whenever it is not empty.
	/// </summary>
	public string selectedGroupName = string.Empty;

	/// <summary>
	/// The handlers are registered and usr is built before the final btnHoldem call, because that
	/// call emits get_lobby through both of them.
	/// </summary>
	public virtual void  Start ()
	{
		// Looks the socket up by object name, so a scene without an object called SocketIO throws
		// here.
		socket = GameObject.Find("SocketIO").GetComponent("SocketIOComponent") as SocketIOComponent;
		socket.On("open", TestOpen);
		socket.On("error", TestError);
		socket.On("close", TestClose);
		socket.On("gotLobby", gotLobby);
		socket.On("gotPlay", gotPlay);
		socket.On("gotAllTnmInfo", gotAllTnmInfo);
		tableRows = new GameObject[100];
		// A positive id makes gotAllTnmInfo open that tournament's details as soon as its row
		// arrives.
		tournamentId = parseInt(PlayerPrefs.GetString("tournamentId"));
		PlayerPrefs.SetString("season", "0");
		vMSG = GameObject.Find("viewMSG");
		PlayerPrefs.SetString("lastlevel", "Lobby");
		usr = new JSONObject(JSONObject.Type.OBJECT);
		usr.AddField("uid", PlayerPrefs.GetString("uid"));
		usr.AddField("key", PlayerPrefs.GetString("key"));
		usr.AddField("username", PlayerPrefs.GetString("playerName"));
		usr.AddField("playerMove", string.Empty);
		usr.AddField("joinGame", string.Empty);
		usr.AddField("msg", string.Empty);
		usr.AddField("data", string.Empty);
		// The sid captured here may be replaced later; TestOpen writes the current sid when the
		// connection opens.
		usr.AddField("socketId", socket.sid);
		usr.AddField("language", PlayerPrefs.GetString("playerLanguage"));
		usr.AddField("gameID", string.Empty);

		// Assigning onClick replaces any earlier handler. The lambdas discard the clicked object
		// because these handlers take no arguments.
		UIEventListener.Get(GameObject.Find("btnBack")).onClick = go => btnBack();
		UIEventListener.Get(GameObject.Find("btnHoldem")).onClick = go => btnHoldem();
		UIEventListener.Get(GameObject.Find("btnSitNGo")).onClick = go => btnSitNGo();
		UIEventListener.Get(GameObject.Find("btnTournament")).onClick = go => btnTournament();
		UIEventListener.Get(GameObject.Find("btnCloseBuyChips")).onClick = go => btnCloseBuyChips();
		UIEventListener.Get(GameObject.Find("btnProfile")).onClick = go => btnProfile();
		((UILabel)GameObject.Find("StaticPlayerName").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerName");
		((UILabel)GameObject.Find("lblPlayerRank").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerRank");
		Debug.Log("Player Avatar => " + PlayerPrefs.GetString("playerAvatar"));

		// A zero duration places the buy panel at this position at once, before it is hidden.
		TweenPosition.Begin(vBuyChips, 0f, new  Vector3(446f, -517f, 0f));
		NGUITools.SetActive(vBuyChips, false);
		NGUITools.SetActive(vTournament, false);
		poker = new Poker();
		poker.Init();
		StartCoroutine(poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
		StartCoroutine(poker.GetLang("Please wait...", "pnlNotify/StaticText"));
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 1f;

		// No tab has the value -1, so the ready guard in btnHoldem cannot block this first load.
		sceneFlag = -1;
		btnHoldem();
	}

	/// <summary>
	/// Coroutine that downloads the avatar from the server's avatars folder and shows it through a
	/// material built on the MaskedTexture shader, with avatar_mask bound to _Mask. A null texture
	/// or an empty avatar name falls back to the fail_pic resource. Without the shader, only the
	/// plain texture assignment is made.
	/// </summary>
	public virtual IEnumerator loadAvatar (string avatar)
	{
		Texture2D tex = null;
		string url = string.Empty;
		// IndexOf must be above 0, so "me.jpg" (index 2) builds a URL, while a name starting with
		// ".jpg" or lacking it leaves url empty.
		if (avatar.IndexOf(".jpg") > 0)
		url = PlayerPrefs.GetString("server") + "avatars/" + avatar;
		Debug.Log("Loading => " + url);
		WWW www = new  WWW(url);
		yield return www;
		// After a failed download tex stays null, and the fallback picture is used below.
		try {
			if (string.IsNullOrEmpty(www.error))
				tex = www.texture;
		}
		catch (Exception) {
			Debug.Log("Failed to load image");
		}
		// Disposed only after the texture has been read out of the request.
		www.Dispose();
		((UITexture)GameObject.Find("UI Root/pnlControls/imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = tex;
		Debug.Log("Setting Texture");
		Texture2D mask = Resources.Load<Texture2D>("avatar_mask");
		Shader shader = Shader.Find("MaskedTexture");
		if (shader != null)
		{
			Material material = new  Material(shader);
			if (tex != null)
			material.mainTexture = tex; else {
				Debug.Log("Texture is null");
				((UITexture)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = Resources.Load<Texture2D>("fail_pic");
			}
			// An empty avatar name replaces whatever texture was set above with fail_pic.
			if (avatar == string.Empty)
			((UITexture)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = Resources.Load<Texture2D>("fail_pic");
			material.SetTexture("_Mask", mask);
			((UITexture)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).material = material;
		} else {
			Debug.Log("Shader is null");
		}
	}

	public virtual void  Update (){}

	/// <summary>
	/// Each buy button passes its own product key to buyChips.
	/// </summary>
	public virtual void  btnBuyENG1 (){ buyChips("eng1");}
	public virtual void  btnBuyENG2 (){ buyChips("eng2");}
	public virtual void  btnBuyENG3 (){ buyChips("eng3");}
	public virtual void  btnBuyENG4 (){ buyChips("eng4");}
	public virtual void  btnBuyENG5 (){ buyChips("eng5");}
	public virtual void  btnBuyENG6 (){ buyChips("eng6");}

	/// <summary>
	/// Shows "Contacting store.." and fades the notify panel up to full alpha over 0.3 seconds; the
	/// item key is not read in this body.
	/// </summary>
	public virtual void buyChips (string item)
	{
		StartCoroutine(poker.GetLang("Contacting store..", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1f, 0f);
	}

	public virtual void  btnCloseBuyChips (){NGUITools.SetActive(vBuyChips, false);}
	public virtual void  btnBuyChips (){NGUITools.SetActive(vBuyChips, true);}

	/// <summary>
	/// CancelInvoke stops any tournamentTimer repeats before the handlers are removed and the Home
	/// scene loads.
	/// </summary>
	public virtual void  btnBack ()
	{
		CancelInvoke();
		unbindSocket();
		Application.LoadLevel("Home");
	}

	/// <summary>
	/// Shows the Sit &amp; Go panel and requests its listing with table code "t". Only the other
	/// two grids are cleared here; gotLobby clears this tab's grid when the reply arrives.
	/// </summary>
	public virtual void  btnSitNGo ()
	{
		// sceneFlag is 1 only while this tab is active, so this blocks a repeat click during its
		// own load and nothing else.
		if ((sceneFlag == 1) && !isReady) return;
		foreach (Transform go in ((UITable)holdemGrid.GetComponent(typeof(UITable))).GetChildList())
		{
			NGUITools.Destroy(go.gameObject);
		}
		foreach (Transform go in ((UITable)tnmGrid.GetComponent(typeof(UITable))).GetChildList())
		{
			NGUITools.Destroy(go.gameObject);
		}
		NGUITools.SetActive(holdemPnl, false);
		NGUITools.SetActive(sitNGoPnl, true);
		NGUITools.SetActive(tnmPnl, false);
		((UIPanel)sitNGoPnl.GetComponent(typeof(UIPanel))).alpha = 1f;
		sceneFlag = 1;
		// Stops tournament polling that the tournament tab may have started.
		CancelInvoke();
		((UISprite)GameObject.Find("btnHoldem").GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
		((UISprite)GameObject.Find("btnSitNGo").GetComponent(typeof(UISprite))).spriteName = "btnTabOn";
		((UISprite)GameObject.Find("btnTournament").GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
		// A category listing fills only the name and stakes columns, so the other headers are
		// blanked.
		if (groupResults) {
			((UILabel)GameObject.Find("pnlLobby/BarTitile/Title").GetComponent(typeof(UILabel))).text = "SELECT CATEGORY";
			((UILabel)GameObject.Find("pnlLobby/BarTitile/Stake").GetComponent(typeof(UILabel))).text = string.Empty;
			((UILabel)GameObject.Find("pnlLobby/BarTitile/PlayMoney").GetComponent(typeof(UILabel))).text = string.Empty;
			((UILabel)GameObject.Find("pnlLobby/BarTitile/SB").GetComponent(typeof(UILabel))).text = string.Empty;
			((UILabel)GameObject.Find("pnlLobby/BarTitile/BB").GetComponent(typeof(UILabel))).text = string.Empty;
			((UILabel)GameObject.Find("pnlLobby/BarTitile/Seats").GetComponent(typeof(UILabel))).text = string.Empty;
		} else {
			((UILabel)GameObject.Find("pnlLobby/BarTitile/Title").GetComponent(typeof(UILabel))).text = "ROOM";
			((UILabel)GameObject.Find("pnlLobby/BarTitile/Stake").GetComponent(typeof(UILabel))).text = "Stake";
			((UILabel)GameObject.Find("pnlLobby/BarTitile/PlayMoney").GetComponent(typeof(UILabel))).text = "Play Money";
			((UILabel)GameObject.Find("pnlLobby/BarTitile/SB").GetComponent(typeof(UILabel))).text = "SB";
			((UILabel)GameObject.Find("pnlLobby/BarTitile/BB").GetComponent(typeof(UILabel))).text = "BB";
			((UILabel)GameObject.Find("pnlLobby/BarTitile/Seats").GetComponent(typeof(UILabel))).text = "Seats";
		}
		loadLobby("t", groupResults);
	}

	/// <summary>
	/// Mirrors btnSitNGo for Hold'em, with sceneFlag 0 and table code "s". Start calls it to show
	/// the first listing.
	/// </summary>
	public virtual void  btnHoldem ()
	{
		if ((sceneFlag == 0) && !isReady) return;
		foreach (Transform go in ((UITable)sitNGoGrid.GetComponent(typeof(UITable))).GetChildList())
		{
			NGUITools.Destroy(go.gameObject);
		}
		foreach (Transform go in ((UITable)tnmGrid.GetComponent(typeof(UITable))).GetChildList())
		{
			NGUITools.Destroy(go.gameObject);
		}
		NGUITools.SetActive(holdemPnl, true);
		NGUITools.SetActive(sitNGoPnl, false);
		NGUITools.SetActive(tnmPnl, false);
		((UIPanel)holdemPnl.GetComponent(typeof(UIPanel))).alpha = 1f;
		sceneFlag = 0;
		CancelInvoke();
		((UISprite)GameObject.Find("btnHoldem").GetComponent(typeof(UISprite))).spriteName = "btnTabOn";
		((UISprite)GameObject.Find("btnSitNGo").GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
		((UISprite)GameObject.Find("btnTournament").GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
		if (groupResults) {
			((UILabel)GameObject.Find("pnlLobby/BarTitile/Title").GetComponent(typeof(UILabel))).text = "SELECT CATEGORY";
			((UILabel)GameObject.Find("pnlLobby/BarTitile/Stake").GetComponent(typeof(UILabel))).text = string.Empty;
			((UILabel)GameObject.Find("pnlLobby/BarTitile/PlayMoney").GetComponent(typeof(UILabel))).text = string.Empty;
			((UILabel)GameObject.Find("pnlLobby/BarTitile/SB").GetComponent(typeof(UILabel))).text = string.Empty;
			((UILabel)GameObject.Find("pnlLobby/BarTitile/BB").GetComponent(typeof(UILabel))).text = string.Empty;
			((UILabel)GameObject.Find("pnlLobby/BarTitile/Seats").GetComponent(typeof(UILabel))).text = string.Empty;
		} else {
			((UILabel)GameObject.Find("pnlLobby/BarTitile/Title").GetComponent(typeof(UILabel))).text = "ROOM";
			((UILabel)GameObject.Find("pnlLobby/BarTitile/Stake").GetComponent(typeof(UILabel))).text = "Stake";
			((UILabel)GameObject.Find("pnlLobby/BarTitile/PlayMoney").GetComponent(typeof(UILabel))).text = "Play Money";
			((UILabel)GameObject.Find("pnlLobby/BarTitile/SB").GetComponent(typeof(UILabel))).text = "SB";
			((UILabel)GameObject.Find("pnlLobby/BarTitile/BB").GetComponent(typeof(UILabel))).text = "BB";
			((UILabel)GameObject.Find("pnlLobby/BarTitile/Seats").GetComponent(typeof(UILabel))).text = "Seats";
		}
		// Hold'em requests use table code "s".
		loadLobby("s", groupResults);
	}

	/// <summary>
	/// Shows the tournament panel with fixed headers, never in grouped mode. It has no CancelInvoke
	/// of its own because loadLobby cancels and restarts polling for code "m".
	/// </summary>
	public virtual void  btnTournament ()
	{
		if ((sceneFlag == 2) && !isReady) return;
		foreach (Transform go in ((UITable)holdemGrid.GetComponent(typeof(UITable))).GetChildList())
		{
			NGUITools.Destroy(go.gameObject);
		}
		foreach (Transform go in ((UITable)sitNGoGrid.GetComponent(typeof(UITable))).GetChildList())
		{
			NGUITools.Destroy(go.gameObject);
		}
		NGUITools.SetActive(holdemPnl, false);
		NGUITools.SetActive(sitNGoPnl, false);
		NGUITools.SetActive(tnmPnl, true);
		((UIPanel)tnmPnl.GetComponent(typeof(UIPanel))).alpha = 1f;
		sceneFlag = 2;
		((UISprite)GameObject.Find("btnHoldem").GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
		((UISprite)GameObject.Find("btnSitNGo").GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
		((UISprite)GameObject.Find("btnTournament").GetComponent(typeof(UISprite))).spriteName = "btnTabOn";
		((UILabel)GameObject.Find("pnlLobby/BarTitile/Title").GetComponent(typeof(UILabel))).text = "TOURNAMENT";
		((UILabel)GameObject.Find("pnlLobby/BarTitile/Stake").GetComponent(typeof(UILabel))).text = "BUYIN";
		((UILabel)GameObject.Find("pnlLobby/BarTitile/PlayMoney").GetComponent(typeof(UILabel))).text = string.Empty;
		((UILabel)GameObject.Find("pnlLobby/BarTitile/SB").GetComponent(typeof(UILabel))).text = "SB";
		((UILabel)GameObject.Find("pnlLobby/BarTitile/BB").GetComponent(typeof(UILabel))).text = "BB";
		((UILabel)GameObject.Find("pnlLobby/BarTitile/Seats").GetComponent(typeof(UILabel))).text = "Seats";
		loadLobby("m", false);
	}

	/// <summary>
	/// Marks the lobby as loading and records the table code. For "s" or "t" it sends one get_lobby
	/// request. For tournaments it starts repeated polling instead. Example: table "s", grouped
	/// false sends data "&amp;table=s&amp;groups=False", since C# writes a bool as True or False.
	/// </summary>
	public virtual void  loadLobby (string table, bool grouped)
	{
		isReady = false;
		if (grouped)
		{
			// A grouped load starts at the category list, so any previously opened group name is
			// dropped.
			selectedGroupName = string.Empty;
			groups = true;
		} else {
			groups = false;
		}
		tabletype = table;
		if (table != "m")
		{
			usr.SetField("data", "&table=" + table + "&groups=" + groups);
			socket.Emit("get_lobby", usr);
		} else {
			CancelInvoke();
			// Delay 0 sends the first request immediately, then again every 10 seconds until a tab
			// switch or btnBack cancels it.
			InvokeRepeating("tournamentTimer", 0f, 10f);
		}
	}

	/// <summary>
	/// Called by name through InvokeRepeating, so renaming it breaks the string in loadLobby. Each
	/// call sends the stored dealer id.
	/// </summary>
	public virtual void  tournamentTimer ()
	{
		usr.SetField("data", "&action=Info&dealerId=" + PlayerPrefs.GetString("playerDealerId"));
		socket.Emit("get_tournament", usr);
	}

	/// <summary>
	/// Clears the stored playerProfile value, removes the socket handlers and loads the Profile
	/// scene.
	/// </summary>
	public virtual void  btnProfile ()
	{
		PlayerPrefs.SetString("playerProfile", string.Empty);
		unbindSocket();
		Application.LoadLevel("Profile");
	}

	/// <summary>
	/// Rebuilds the Hold'em grid when sceneFlag is 0 and the Sit &amp; Go grid otherwise. Each item
	/// in the reply's "response" array becomes a group row or a table row, depending on groups. An
	/// exception on any item stops the loop silently, keeping rows already added. Repositioning,
	/// isReady and hiding the notify panel still run after the catch.
	/// </summary>
	public virtual void  gotLobby (SocketIOEvent e)
	{
		Debug.Log("[SocketIO] gotLobby received: " + e.name + " " + e.data);
		GameObject grid = sceneFlag != 0 ? sitNGoGrid : holdemGrid;
		foreach (Transform go in ((UITable)grid.GetComponent(typeof(UITable))).GetChildList())
		{
			// Destroy is deferred to the end of the frame, so the old rows leave the grid first;
			// Reposition below then sets out only the new rows.
			go.parent = null;
			UnityEngine.Object.Destroy(go.gameObject);
		}
		if (selectedGroupName != string.Empty) ((UILabel)GameObject.Find("pnlLobby/BarTitile/Title").GetComponent(typeof(UILabel))).text = selectedGroupName;
		// The whole event payload is parsed again with LitJson so fields can be read by key.
		LitJson.JsonData response = LitJson.JsonMapper.ToObject(e.data.ToString());
		try {
			foreach (LitJson.JsonData gameItem in response["response"])
			{
				GameObject rowTemplate = null;
				GameObject go = null;
				if (groups)
				{
					// Templates are found by path under pnlLobby and cloned under the grid by
					// AddChild.
					rowTemplate = GameObject.Find("pnlLobby/btnGroupRow");
					go = NGUITools.AddChild(grid, rowTemplate);
					((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).title = gameItem["name"].ToString();
					((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).tablelow = parseInt(gameItem["tablelow"].ToString());
					((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).tablelimit = parseInt(gameItem["tablelimit"].ToString());
					((UILabel)go.transform.Find("Table").GetComponent(typeof(UILabel))).text = gameItem["name"].ToString();
					((UILabel)go.transform.Find("Stakes").GetComponent(typeof(UILabel))).text = gameItem["stakes"].ToString();
					UIEventListener.Get(go).onClick = btnOpenGroup;
				} else {
					rowTemplate = sceneFlag != 0 ? GameObject.Find("pnlLobby/btnSitNGoRow") : GameObject.Find("pnlLobby/btnHoldemRow");
					go = NGUITools.AddChild(grid, rowTemplate);
					((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).gameId = parseInt(gameItem["gameID"].ToString());
					((UILabel)go.transform.Find("Table").GetComponent(typeof(UILabel))).text = gameItem["tablename"].ToString();
					((UILabel)go.transform.Find("Seats").GetComponent(typeof(UILabel))).text = gameItem["seatsTaken"].ToString() + "/" + gameItem["seats"].ToString();
					((UILabel)go.transform.Find("SB").GetComponent(typeof(UILabel))).text = gameItem["sb"].ToString();
					((UILabel)go.transform.Find("BB").GetComponent(typeof(UILabel))).text = gameItem["bb"].ToString();
					((UILabel)go.transform.Find("Stakes").GetComponent(typeof(UILabel))).text = gameItem["stakes"].ToString();
					// Any positive playMoney shows a checkmark; zero or less shows an X.
					if (parseInt(gameItem["playMoney"].ToString()) > 0) ((UISprite)go.transform.Find("PlayMoney").GetComponent(typeof(UISprite))).spriteName = "Checkmark"; else ((UISprite)go.transform.Find("PlayMoney").GetComponent(typeof(UISprite))).spriteName = "X Mark";
					UIEventListener.Get(go).onClick = btnPlay;
				}
			}
		}
		catch (Exception) {
		}
		((UITable)grid.GetComponent(typeof(UITable))).Reposition();
		// Clears the loading state so the current tab can be clicked again.
		isReady = true;
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 0f;
	}

	/// <summary>
	/// Coroutine that repositions the grid, then waits half a second before setting isReady.
	/// </summary>
	public virtual IEnumerator WaitForEnable (GameObject grid)
	{
		((UITable)grid.GetComponent(typeof(UITable))).Reposition();
		yield return new  WaitForSeconds(0.5f);
		isReady = true;
	}

	/// <summary>
	/// Opens one category. groups is cleared first so the reply builds table rows. Example:
	/// tabletype "s" with range 10 to 100 sends
	/// "&amp;table=s&amp;groups=False&amp;tablelow=10&amp;tablelimit=100".
	/// </summary>
	public virtual void  btnOpenGroup (GameObject go)
	{
		groups = false;
		selectedGroupName = ((lobbyRow)(go.GetComponent(typeof(lobbyRow)))).title;
		((UILabel)GameObject.Find("pnlLobby/BarTitile/Title").GetComponent(typeof(UILabel))).text = selectedGroupName;
		((UILabel)GameObject.Find("pnlLobby/BarTitile/Stake").GetComponent(typeof(UILabel))).text = "Stake";
		((UILabel)GameObject.Find("pnlLobby/BarTitile/PlayMoney").GetComponent(typeof(UILabel))).text = "Play Money";
		((UILabel)GameObject.Find("pnlLobby/BarTitile/SB").GetComponent(typeof(UILabel))).text = "SB";
		((UILabel)GameObject.Find("pnlLobby/BarTitile/BB").GetComponent(typeof(UILabel))).text = "BB";
		((UILabel)GameObject.Find("pnlLobby/BarTitile/Seats").GetComponent(typeof(UILabel))).text = "Seats";
		StartCoroutine(poker.GetLang("Please wait...", "pnlNotify/StaticText"));
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 1f;
		usr.SetField("data", "&table=" + tabletype + "&groups=" + groups + "&tablelow=" + ((lobbyRow)(go.GetComponent(typeof(lobbyRow)))).tablelow + "&tablelimit=" + ((lobbyRow)(go.GetComponent(typeof(lobbyRow)))).tablelimit);
		socket.Emit("get_lobby", usr);
	}

	/// <summary>
	/// Shows the wait notice and asks to join the game stored on the clicked row.
	/// </summary>
	public virtual void  btnPlay (GameObject go)
	{
		StartCoroutine(poker.GetLang("Please wait...", "pnlNotify/StaticText"));
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 1f;
		btnPlayNow(((lobbyRow)(go.GetComponent(typeof(lobbyRow)))).gameId);
	}

	/// <summary>
	/// gameId is an object and is concatenated through ToString, so 42 becomes
	/// "&amp;action=process&amp;gameId=42".
	/// </summary>
	public virtual void btnPlayNow (object gameId)
	{
		usr.SetField("data", "&action=process&gameId=" + gameId);
		socket.Emit("get_play", usr);
	}

	/// <summary>
	/// A non-empty gameID in the reply means the join went through: the table settings are saved to
	/// PlayerPrefs for the Poker scene, the handlers are removed and that scene loads. Otherwise
	/// the server's message is shown through Alert. A missing key throws, and only the logs record
	/// it.
	/// </summary>
	public virtual void gotPlay (SocketIOEvent e)
	{
		Debug.Log("[SocketIO] gotPlay received: " + e.name + " " + e.data);
		if (e != null)
		{
			LitJson.JsonData response = LitJson.JsonMapper.ToObject(e.data.ToString());
			try {
				if (response["response"]["gameID"].ToString() != string.Empty)
				{
					PlayerPrefs.SetString("gameID", response["response"]["gameID"].ToString());
					PlayerPrefs.SetString("tabletype", response["response"]["tabletype"].ToString());
					PlayerPrefs.SetString("seats", response["response"]["seats"].ToString());
					PlayerPrefs.SetString("storeId", response["response"]["storeId"].ToString());
					// An empty socketSpeed is stored as 0 by strToFloat instead of being parsed.
					PlayerPrefs.SetFloat("socketSpeed", strToFloat(response["response"]["socketSpeed"].ToString()));
					PlayerPrefs.SetInt("playMoney", parseInt(response["response"]["playMoney"].ToString()));
					unbindSocket();
					Application.LoadLevel("Poker");
				} else StartCoroutine(Alert(response["response"]["message"].ToString()));
			}
			catch (Exception err) {
				Debug.Log("Err " + err.Message);
				Debug.Log(response["response"].ToString());
			}
		} else {
			((UILabel)GameObject.Find("pnlNotify/StaticText").GetComponent(typeof(UILabel))).text = "hmm...";
			// Fades the notify panel out over 0.5 seconds.
			TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.5f, 0f, 0f);
			Debug.Log("No data");
		}
	}

	/// <summary>
	/// Returns 0 for an empty string and parses anything else, so "1.5" gives 1.5.
	/// </summary>
	public virtual float strToFloat (string val)
	{
		if (val != string.Empty) return parseFloat(val);
		return 0;
	}

	/// <summary>
	/// Shows the message, localized, for 3 seconds and then fades the notify panel out over 0.3
	/// seconds. It does not raise the panel itself; btnPlay has already done that.
	/// </summary>
	public virtual IEnumerator Alert (string msg)
	{
		StartCoroutine(poker.GetLang(msg, "pnlNotify/StaticText"));
		yield return new  WaitForSeconds(3f);
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 0f, 0f);
	}

	public virtual void TestOpen (SocketIOEvent e)
	{
		// Start copied sid before this event, so the current value is written into usr before
		// get_sync is sent.
		usr.SetField("socketId", socket.sid);
		socket.Emit("get_sync", usr);
		Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
	}

	public virtual void TestError (SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
		Debug.Log(e);
	}

	public virtual void TestClose (SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
	}

	/// <summary>
	/// Removes each handler Start registered, so none of them fire into this object after the level
	/// changes.
	/// </summary>
	public virtual void unbindSocket ()
	{
		socket.Off("open", TestOpen);
		socket.Off("gotLobby", gotLobby);
		socket.Off("gotPlay", gotPlay);
		socket.Off("error", TestError);
		socket.Off("close", TestClose);
		socket.Off("gotAllTnmInfo", gotAllTnmInfo);
		// The tournament view binds its own handlers in showUp; they go too, once it has been opened.
		sceneTournament tournament = (sceneTournament)vTournament.GetComponent(typeof(sceneTournament));
		if (tournament.socket != null) tournament.unbindSocket();
	}

	/// <summary>
	/// Rebuilds the tournament grid from the reply, skipping items whose status is "C". Every field
	/// is copied onto the row's lobbyRow for the detail view. The same pass opens a pending
	/// tournament from Start or refreshes the open one. Repositioning, hiding the notify panel and
	/// setting isReady happen only when the whole loop succeeds.
	/// </summary>
	public virtual void gotAllTnmInfo (SocketIOEvent e)
	{
		Debug.Log("[SocketIO] gotAllTnmInfo received: " + e.name + " " + e.data);
		foreach (Transform go in ((UITable)tnmGrid.GetComponent(typeof(UITable))).GetChildList())
		{
			NGUITools.Destroy(go.gameObject);
		}
		LitJson.JsonData response = LitJson.JsonMapper.ToObject(e.data.ToString());
		try {
			foreach (LitJson.JsonData gameItem in response["response"])
			{
				if (gameItem["status"].ToString() == "C")
				continue;
				GameObject go = NGUITools.AddChild(tnmGrid, uiTnmRow);
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).tournamentId = parseInt(gameItem["tnmId"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).tournamentName = gameItem["tnmName"].ToString();
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).maxPlayers = parseInt(gameItem["maxPlayers"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).registeredPlayers = parseInt(gameItem["registeredPlayers"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).prizePool = parseInt(gameItem["prizePool"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).buyIn = parseInt(gameItem["buyIn"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).entryFee = parseInt(gameItem["entryFee"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).startingChips = parseInt(gameItem["startingChips"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).myGameId = gameItem["myGameId"].ToString();
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).myStatus = gameItem["myStatus"].ToString();
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).status = gameItem["status"].ToString();
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).stakes = gameItem["stakes"].ToString();
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).structureId = parseInt(gameItem["structureId"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).blindLevel = parseInt(gameItem["currentLevel"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).lateEntry = parseInt(gameItem["lateEntry"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).lateEntryStatus = parseInt(gameItem["lateEntryStatus"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).lateEntryExpireMins = parseInt(gameItem["lateEntryExpireMins"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).rebuys = parseInt(gameItem["rebuys"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).rebuysStatus = parseInt(gameItem["rebuysStatus"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).rebuyPrice = parseInt(gameItem["rebuyPrice"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).rebuyChips = parseInt(gameItem["rebuyChips"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).addOn = parseInt(gameItem["addOn"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).addOnChips = parseInt(gameItem["addOnChips"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).addOnPrice = parseInt(gameItem["addOnPrice"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).registrationOpens = parseInt(gameItem["registrationOpens"].ToString());
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).startDate = gameItem["timeLabel"].ToString();
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).startsIn = gameItem["strStartsIn"].ToString();
				((lobbyRow)(go.transform.GetComponent(typeof(lobbyRow)))).playMoney = parseInt(gameItem["playMoney"].ToString());
				((UILabel)go.transform.Find("Table").GetComponent(typeof(UILabel))).text = gameItem["tnmName"].ToString();
				((UILabel)go.transform.Find("Seats").GetComponent(typeof(UILabel))).text = gameItem["registeredPlayers"].ToString() + "/" + gameItem["maxPlayers"].ToString();
				((UILabel)go.transform.Find("SB").GetComponent(typeof(UILabel))).text = gameItem["stakes"].ToString().Split('/')[0];
				((UILabel)go.transform.Find("BB").GetComponent(typeof(UILabel))).text = gameItem["stakes"].ToString().Split('/')[1];
				((UILabel)go.transform.Find("Buyin").GetComponent(typeof(UILabel))).text = gameItem["buyIn"].ToString();
				((UILabel)go.transform.Find("startsDate").GetComponent(typeof(UILabel))).text = gameItem["timeLabel"].ToString();
				((UILabel)go.transform.Find("startsIn").GetComponent(typeof(UILabel))).text = gameItem["strStartsIn"].ToString();
				// Any non-empty myGameId marks the row as Registered.
				if (gameItem["myGameId"].ToString() == string.Empty) ((UILabel)go.transform.Find("registered").GetComponent(typeof(UILabel))).text = string.Empty; else ((UILabel)go.transform.Find("registered").GetComponent(typeof(UILabel))).text = "Registered";
				string status = gameItem["status"].ToString();
				// Only A, F, R and P are mapped; other status letters leave the template's label
				// text.
				if (status == "A") ((UILabel)go.transform.Find("Status").GetComponent(typeof(UILabel))).text = "ANNOUNCED"; else if (status == "F") ((UILabel)go.transform.Find("Status").GetComponent(typeof(UILabel))).text = "FINISHED"; else if (status == "R") ((UILabel)go.transform.Find("Status").GetComponent(typeof(UILabel))).text = "OPEN"; else if (status == "P") ((UILabel)go.transform.Find("Status").GetComponent(typeof(UILabel))).text = "RUNNING";
				UIEventListener.Get(go).onClick = tournamentInfo;
				Debug.Log("tournamentId => " + tournamentId + " => " + gameItem["tnmId"].ToString());
				// The pending id is cleared both here and in PlayerPrefs before opening, so later
				// polls do not reopen it.
				if ((tournamentId == parseInt(gameItem["tnmId"].ToString())) && (tournamentId > 0))
				{
					Debug.Log("FOUND");
					tournamentId = 0;
					PlayerPrefs.SetString("tournamentId", "0");
					tournamentInfo(go);
				} else if (activeItem && (((lobbyRow)(activeItem.GetComponent(typeof(lobbyRow)))).tournamentId == parseInt(gameItem["tnmId"].ToString())))
				{
					Debug.Log("updateTournamentInfo => " + gameItem["tnmId"].ToString());
					updateTournamentInfo(go);
				}
			}
			((UITable)tnmGrid.GetComponent(typeof(UITable))).Reposition();
			((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 0f;
			isReady = true;
		}
		catch (Exception) {
			Debug.Log("err in data received");
		}
	}

	/// <summary>
	/// Copies every lobbyRow field into the tournament view, points activeItem at the new row and
	/// calls updateInfo. It does not activate the view. Its field list matches tournamentInfo, so a
	/// new field must be added to both.
	/// </summary>
	public virtual void updateTournamentInfo (GameObject item)
	{
		activeItem = item;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).tournamentId = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).tournamentId;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).tournamentName = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).tournamentName;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).maxPlayers = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).maxPlayers;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).registeredPlayers = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).registeredPlayers;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).prizePool = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).prizePool;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).buyIn = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).buyIn;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).entryFee = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).entryFee;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).startingChips = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).startingChips;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).stakes = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).stakes;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).status = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).status;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).myGameId = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).myGameId;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).myStatus = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).myStatus;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).structureId = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).structureId;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).blindLevel = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).blindLevel;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).lateEntry = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).lateEntry;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).lateEntryStatus = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).lateEntryStatus;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).lateEntryExpireMins = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).lateEntryExpireMins;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).rebuys = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).rebuys;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).rebuysStatus = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).rebuysStatus;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).rebuyChips = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).rebuyChips;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).rebuyPrice = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).rebuyPrice;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).addOn = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).addOn;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).addOnChips = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).addOnChips;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).addOnPrice = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).addOnPrice;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).registrationOpens = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).registrationOpens;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).startDate = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).startDate;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).startsIn = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).startsIn;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).startsInMinutes = removeLetters(((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).startsIn);
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).playMoney = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).playMoney;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).updateInfo();
	}

	/// <summary>
	/// Activates the tournament view first, then copies the row's fields into it and calls showUp.
	/// This is the entry point for row clicks and for the pending tournament from Start.
	/// </summary>
	public virtual void tournamentInfo (GameObject item)
	{
		NGUITools.SetActive(vTournament, true);
		activeItem = item;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).tournamentId = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).tournamentId;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).tournamentName = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).tournamentName;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).maxPlayers = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).maxPlayers;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).registeredPlayers = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).registeredPlayers;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).prizePool = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).prizePool;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).buyIn = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).buyIn;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).entryFee = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).entryFee;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).startingChips = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).startingChips;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).stakes = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).stakes;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).status = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).status;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).myGameId = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).myGameId;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).myStatus = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).myStatus;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).structureId = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).structureId;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).blindLevel = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).blindLevel;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).lateEntry = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).lateEntry;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).lateEntryStatus = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).lateEntryStatus;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).lateEntryExpireMins = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).lateEntryExpireMins;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).rebuys = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).rebuys;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).rebuysStatus = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).rebuysStatus;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).rebuyChips = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).rebuyChips;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).rebuyPrice = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).rebuyPrice;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).addOn = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).addOn;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).addOnChips = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).addOnChips;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).addOnPrice = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).addOnPrice;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).registrationOpens = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).registrationOpens;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).startDate = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).startDate;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).startsIn = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).startsIn;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).startsInMinutes = removeLetters(((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).startsIn);
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).playMoney = ((lobbyRow)(item.GetComponent(typeof(lobbyRow)))).playMoney;
		((sceneTournament)vTournament.GetComponent(typeof(sceneTournament))).showUp();
	}

	/// <summary>
	/// Joins every digit in the text and parses the result, so "1h 30m" becomes "130", which gives
	/// 130. Text with no digits returns 0.
	/// </summary>
	public virtual int removeLetters (string text)
	{
		string digits = string.Empty;
		for (int i = 0; i < text.Length; i++) {
			if ((text[i] < '0') || (text[i] > '9'))
			{
				continue;
			}
			digits = digits + text[i];
		}
		if (digits != string.Empty) return parseInt(digits);
		return 0;
	}

	/// <summary>
	/// Activates the message view, then fills lblInfo with localized text through a coroutine.
	/// </summary>
	public virtual void showMSG (string msg)
	{
		NGUITools.SetActive(vMSG, true);
		StartCoroutine(poker.GetLang(msg, "viewMSG/lblInfo"));
	}

	public virtual void btnCloseMSG ()
	{
		((UILabel)GameObject.Find("viewMSG/lblInfo").GetComponent(typeof(UILabel))).text = string.Empty;
		NGUITools.SetActive(vMSG, false);
	}

	public virtual void Main (){}
}
