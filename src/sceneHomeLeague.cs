/*
 * Drives the home screen: Awake loads the league venue list into a grid, wires the NGUI sliders
 * and buttons, and hides the buy-chips and single-league panels, while Start restores saved bet
 * settings, fills the player header and asks the server for the profile. The budget sliders and
 * the seat and speed toggles set fields and PlayerPrefs that PlayNow reads to build a play
 * request; a reply with a game ID stores the table details and loads the Poker scene. Server calls
 * go through the Poker helper: coroutines that need a reply yield on poker.api and then read
 * poker.data right away, since that one field holds the latest reply. showInfoPanel hides the
 * leagues, cash game, sit-n-go and buy-chips panels before showing the one asked for.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class sceneHomeLeague : MonoBehaviour
{
	/// <summary>
	/// Helper created in Awake; its data field is read after each api request that needs a reply.
	/// </summary>
	public Poker poker;
	public GameObject vBuyChips;
	public GameObject vSitNGo;
	public GameObject vCashGame;
	public GameObject vLeagues;
	public GameObject vLeague;
	public GameObject vVenue;
	/// <summary>
	/// Chip budgets derived from the sliders by setCashGameAmount and setSitNGoAmount; PlayNow
	/// truncates them to int when sending.
	/// </summary>
	public float budgetCashGameAmount;
	public float budgetSitNGoAmount;
	/// <summary>
	/// For seats, true means nine players and false five; for speed, true sends speed 5 and false
	/// speed 10 in PlayNow.
	/// </summary>
	public bool chkCashGameSeats;
	public bool chkCashGameSpeed;
	public bool chkSitNGoSeats;
	public bool chkSitNGoSpeed;
	public bool firstUpdate = true;
	public GameObject uiTable;
	public GameObject uiGrid;
	public GameObject uiRow;
	public GameObject[] tableRows;
	/// <summary>
	/// League chosen in viewLeague, sent by joinLeague.
	/// </summary>
	public int viewLeagueId;
	
	public virtual void  Awake (){
		// Poker must be created and initialised before the coroutines below call GetLang and api
		// on it.
		this.tableRows = new GameObject[100];
		this.poker = new Poker();
		this.poker.Init();
		// uiGrid has to be set before getLeagueVenues starts, because a started coroutine runs
		// straight away up to its first yield and clears the grid's children first.
		this.uiGrid = GameObject.Find("viewLeagues/uiGrid");
		this.StartCoroutine(this.getLeagueVenues());
		this.StartCoroutine(this.poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
		EventDelegate.Add(((UISlider)GameObject.Find("sldCashGameAmount").GetComponent(typeof(UISlider))).onChange, this.setCashGameAmount);
		EventDelegate.Add(((UISlider)GameObject.Find("sldSitNGoAmount").GetComponent(typeof(UISlider))).onChange, this.setSitNGoAmount);
		// The buttons map in reverse: btnBuyChips6 buys eng1 and btnBuyChips1 buys eng6.
		UIEventListener.Get(GameObject.Find("Chips/btnBuyChips6")).onClick = go => this.btnBuyENG1();
		UIEventListener.Get(GameObject.Find("Chips/btnBuyChips5")).onClick = go => this.btnBuyENG2();
		UIEventListener.Get(GameObject.Find("Chips/btnBuyChips4")).onClick = go => this.btnBuyENG3();
		UIEventListener.Get(GameObject.Find("Chips/btnBuyChips3")).onClick = go => this.btnBuyENG4();
		UIEventListener.Get(GameObject.Find("Chips/btnBuyChips2")).onClick = go => this.btnBuyENG5();
		UIEventListener.Get(GameObject.Find("Chips/btnBuyChips1")).onClick = go => this.btnBuyENG6();
		UIEventListener.Get(GameObject.Find("Chips/btnCloseBuyChips")).onClick = go => this.btnCloseBuyChips();
		UIEventListener.Get(GameObject.Find("Panel/btnCloseLeague")).onClick = go => this.btnCloseLeague();
		UIEventListener.Get(GameObject.Find("viewLeague/btnJoin")).onClick = go => this.btnJoin();
		UIEventListener.Get(GameObject.Find("viewLeague/btnLeave")).onClick = go => this.btnLeave();
		// GameObject.Find only finds active objects, so these references are taken before the
		// panels are deactivated below; later show and hide calls go through the stored
		// references.
		this.vBuyChips = GameObject.Find("viewBuyChips");
		this.vSitNGo = GameObject.Find("viewSitNGo");
		this.vCashGame = GameObject.Find("viewCashGame");
		this.vLeagues = GameObject.Find("viewLeagues");
		this.vLeague = GameObject.Find("viewLeague");
		// A zero-length TweenPosition places the panel at its position at once, before it is
		// hidden.
		TweenPosition.Begin(GameObject.Find("viewBuyChips"), 0f, new Vector3(446f, -517f, 0f));
		NGUITools.SetActive(this.vBuyChips, false);
		TweenPosition.Begin(GameObject.Find("viewLeague"), 0f, new Vector3(446f, -517f, 0f));
		NGUITools.SetActive(this.vLeague, false);
		((UIPanel)GameObject.Find("pnlSpecial").GetComponent(typeof(UIPanel))).alpha = 0f;
		((UIPanel)GameObject.Find("pnlMiniGames").GetComponent(typeof(UIPanel))).alpha = 0f;
	}
	
	/// <summary>
	/// Runs after Awake, so the sliders, panel references and Poker helper already exist.
	/// </summary>
	public virtual void  Start (){
		this.SetBetSettings();
		// Records this scene as the last level visited.
		PlayerPrefs.SetString("lastlevel", "Home");
		((UILabel)GameObject.Find("StaticPlayerName").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerName");
		((UILabel)GameObject.Find("lblPlayerRank").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerRank");
		((UILabel)GameObject.Find("lblBuyChips").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerBank") + " chips";
		// The avatar comes from the stored preference, which OnResponse later refreshes from the
		// server.
		this.StartCoroutine(this.loadAvatar(PlayerPrefs.GetString("playerAvatar")));
		// Lack of a connection is only logged; the requests below still start.
		if (Application.internetReachability == NetworkReachability.NotReachable){
			Debug.Log("No internet");
		}
		// btnCashGamePlay and btnSitNGoPlay start a game, while the btnCashGame and btnSitNGo
		// objects open the settings panels.
		UIEventListener.Get(GameObject.Find("btnCashGamePlay")).onClick = go => this.btnCashGame();
		UIEventListener.Get(GameObject.Find("btnSitNGoPlay")).onClick = go => this.btnSitNGo();
		UIEventListener.Get(GameObject.Find("btnCashGame")).onClick = go => this.btnCashGameSettings();
		UIEventListener.Get(GameObject.Find("btnLeagues")).onClick = go => this.btnLeagues();
		UIEventListener.Get(GameObject.Find("btnLeagueSettings")).onClick = go => this.btnLeagueSettings();
		UIEventListener.Get(GameObject.Find("btnSitNGo")).onClick = go => this.btnSitNGoSettings();
		UIEventListener.Get(GameObject.Find("pnlControls/btnStore")).onClick = go => this.btnBuyChips();
		UIEventListener.Get(GameObject.Find("btnHilo")).onClick = go => this.btnHilo();
		UIEventListener.Get(GameObject.Find("btnHelp")).onClick = go => this.btnHelp();
		UIEventListener.Get(GameObject.Find("btnSitNGoPlayers")).onClick = go => this.setSitNGoSeats();
		UIEventListener.Get(GameObject.Find("btnSitNGoSpeed")).onClick = go => this.setSitNGoSpeed();
		UIEventListener.Get(GameObject.Find("btnCashGamePlayers")).onClick = go => this.setCashGameSeats();
		UIEventListener.Get(GameObject.Find("btnCashGameSpeed")).onClick = go => this.setCashGameSpeed();
		UIEventListener.Get(GameObject.Find("btnCashGameSettings")).onClick = go => this.btnCashGameLobby();
		UIEventListener.Get(GameObject.Find("btnSitNGoSettings")).onClick = go => this.btnSitNGoLobby();
		UIEventListener.Get(GameObject.Find("btnSpecial")).onClick = go => this.btnSpecial();
		UIEventListener.Get(GameObject.Find("btnProfile")).onClick = go => this.btnProfile();
		UIEventListener.Get(GameObject.Find("btnLogout")).onClick = go => this.btnLogout();
		// Both panels were set to alpha 0 in Awake; these tweens fade them to full alpha over 0.3
		// s after delays of 3 s and 3.5 s.
		TweenAlpha tweenAlpha = TweenAlpha.Begin(GameObject.Find("pnlSpecial"), 0.3f, 1f, 0f);
		tweenAlpha.delay = 3f;
		tweenAlpha.duration = 0.3f;
		tweenAlpha.Play(true);
		tweenAlpha = TweenAlpha.Begin(GameObject.Find("pnlMiniGames"), 0.3f, 1f, 0f);
		tweenAlpha.delay = 3.5f;
		tweenAlpha.duration = 0.3f;
		tweenAlpha.Play(true);
		// The notice stays up while the profile request runs.
		this.StartCoroutine(this.poker.GetLang("Please wait...", "pnlNotify/StaticText"));
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 1f;
		this.StartCoroutine(this.getUser());
	}
	
	public virtual void  btnCloseBuyChips (){
		NGUITools.SetActive(this.vBuyChips, false);
	}
	
	public virtual void  btnCloseLeague (){
		NGUITools.SetActive(this.vLeague, false);
	}
	
	public virtual void  Update (){
	}
	
	/// <summary>
	/// Shows the league_flyer resource as a placeholder, then after the download assigns whatever
	/// texture was read, or null if reading it threw.
	/// </summary>
	public virtual IEnumerator loadImage ( string imageUrl ,   string imageObject  ){
		Texture2D tex = null;
		Debug.Log("image => " + imageObject);
		Texture2D texImg = (Texture2D)Resources.Load("league_flyer");
		((UITexture)GameObject.Find(imageObject).GetComponent(typeof(UITexture))).mainTexture = texImg;
		WWW www = new WWW(imageUrl);
		yield return www;
		try{
			tex = www.texture;
		}
		catch (Exception){
			Debug.Log("Failed to load image");
		}
		((UITexture)GameObject.Find(imageObject).GetComponent(typeof(UITexture))).mainTexture = tex;
	}
	
	/// <summary>
	/// Loads the player's avatar from the server's avatars folder and shows it through a
	/// MaskedTexture material with the avatar_mask texture.
	/// </summary>
	public virtual IEnumerator loadAvatar ( string avatar  ){
		Texture2D tex = null;
		string url = string.Empty;
		// A URL is built only when ".jpg" appears after the first character; for example "me.jpg"
		// gives server + "avatars/me.jpg", otherwise the request uses an empty URL.
		if (avatar.IndexOf(".jpg") > 0){
			url = PlayerPrefs.GetString("server") + "avatars/" + avatar;
		}
		WWW www = new WWW(url);
		yield return www;
		try{
			// The texture is taken only when the request reports no error, so tex stays null on
			// failure.
			if (string.IsNullOrEmpty(www.error)){
				tex = www.texture;
			}
		}
		catch (Exception){
			Debug.Log("Failed to load image");
		}
		www.Dispose();
		((UITexture)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = tex;
		Texture2D mask = (Texture2D)Resources.Load("avatar_mask");
		Shader shader = Shader.Find("MaskedTexture");
		// Without the shader, the downloaded texture (or null) stays on the UITexture with no mask
		// and no fallback picture.
		if (shader != null){
			Material material = new Material(shader);
			// When no texture arrived, fail_pic is shown instead and the material keeps only its
			// mask.
			if (tex != null){
				material.mainTexture = tex;
			}
			else{
				((UITexture)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = (Texture2D)Resources.Load("fail_pic");
			}
			// An empty avatar name also forces fail_pic, whatever was downloaded.
			if (avatar == string.Empty){
				((UITexture)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = (Texture2D)Resources.Load("fail_pic");
			}
			material.SetTexture("_Mask", mask);
			((UITexture)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).material = material;
		}
	}
	
	public virtual void  btnSpecial (){
		// Opens an external page in the browser, passing the player name, device model and
		// operating system as escaped query values.
		Application.OpenURL("https://poker.example/?&pl=" + WWW.EscapeURL(PlayerPrefs.GetString("playerName")) + "&ref=" + WWW.EscapeURL(SystemInfo.deviceModel) + "&op=" + WWW.EscapeURL(SystemInfo.operatingSystem));
	}
	
	public virtual void  btnBuyENG1 (){
		this.buyChips("eng1");
	}
	
	public virtual void  btnBuyENG2 (){
		this.buyChips("eng2");
	}
	
	public virtual void  btnBuyENG3 (){
		this.buyChips("eng3");
	}
	
	public virtual void  btnBuyENG4 (){
		this.buyChips("eng4");
	}
	
	public virtual void  btnBuyENG5 (){
		this.buyChips("eng5");
	}
	
	public virtual void  btnBuyENG6 (){
		this.buyChips("eng6");
	}
	
	/// <summary>
	/// Only shows the "Contacting store.." notice and fades pnlNotify in over 0.3 s.
	/// </summary>
	public virtual void  buyChips ( string item  ){
		this.StartCoroutine(this.poker.GetLang("Contacting store..", "pnlNotify/StaticText"));
		// The arguments are duration 0.3 s, target alpha 1 and no delay.
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1f, 0f);
	}
	
	public virtual void  btnProfile (){
		// Stores the player's own name as playerProfile before loading the Profile scene.
		PlayerPrefs.SetString("playerProfile", PlayerPrefs.GetString("playerName"));
		Application.LoadLevel("Profile");
	}
	
	public virtual void  btnHelp (){
		Application.LoadLevel("Help");
	}
	
	public virtual void  btnHilo (){
		Application.LoadLevel("Hilo");
	}
	
	public virtual void  btnLogout (){
		// A guest value of 0 logs out on the server and goes to Login; any other value goes
		// straight to Register with no request.
		if (PlayerPrefs.GetInt("guest") == 0){
			this.StartCoroutine(this.Logout());
		}
		else{
			Application.LoadLevel("Register");
		}
	}
	
	public virtual IEnumerator Logout (){
		// The Login scene loads only after the logout request coroutine has finished.
		yield return this.StartCoroutine(this.poker.api("login.php?&usr=" + PlayerPrefs.GetString("playerName") + "&action=logout"));
		Application.LoadLevel("Login");
	}
	
	public virtual void  btnCashGame (){
		// Plays the press effect on the cash game button before starting the request.
		GameObject.Find("btnCashGame/ButtonPress").GetComponent<ParticleSystem>().Play(true);
		this.StartCoroutine(this.PlayNow("s"));
	}
	
	public virtual void  btnSitNGo (){
		GameObject.Find("btnSitNGo/ButtonPress").GetComponent<ParticleSystem>().Play(true);
		this.StartCoroutine(this.PlayNow("t"));
	}
	
	public virtual void  btnLeagues (){
		this.showInfoPanel(this.vLeagues);
	}
	
	public virtual void  btnLeagueSettings (){
		Application.LoadLevel("Leagues");
	}
	
	/// <summary>
	/// Builds and sends a play request from the saved budget, seat and speed choices; "s" selects
	/// the cash game settings and any other value, such as "t", the sit-n-go ones.
	/// </summary>
	public virtual IEnumerator PlayNow ( object gameType  ){
		string loadVocab = PlayerPrefs.GetString("loadVocab");
		// loadVocab is a comma-separated list; one entry picked at random is shown as the loading
		// notice.
		string[] arrLoad = loadVocab.Split(new char[]{','});
		int amount = 0;
		int players = 5;
		int speed = 10;
		// Example: cash budget 1234.6, nine seats on, fast off gives
		// type=s&budget=1234&players=9&speed=10.
		if (Equals(gameType, "s")){
			amount = (int)this.budgetCashGameAmount;
			if (this.chkCashGameSeats){
				players = 9;
			}
			if (this.chkCashGameSpeed){
				speed = 5;
			}
		}
		else{
			amount = (int)this.budgetSitNGoAmount;
			if (this.chkSitNGoSeats){
				players = 9;
			}
			if (this.chkSitNGoSpeed){
				speed = 5;
			}
		}
		// Cleared before each new table request.
		PlayerPrefs.SetString("JumpedTables", string.Empty);
		// Random.Range with int bounds excludes the upper bound, so the index stays within
		// arrLoad.
		this.StartCoroutine(this.poker.GetLang(arrLoad[UnityEngine.Random.Range(0, arrLoad.Length)], "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1f, 0f);
		// The 0.5 s wait is longer than the 0.3 s fade, so the notice is fully shown when the
		// request starts.
		yield return new WaitForSeconds(0.5f);
		yield return this.StartCoroutine(this.poker.api("play.php?action=process&type=" + gameType + "&budget=" + amount + "&players=" + players + "&speed=" + speed));
		Debug.Log("play.php?action=process&type=" + gameType + "&budget=" + amount + "&players=" + players + "&speed=" + speed);
		// poker.data is read right after this request finishes, before another call can replace
		// it.
		this.OnRequestFinished(this.poker.data);
	}
	
	/// <summary>
	/// Handles the play reply: a non-empty gameID stores the table details and loads Poker,
	/// otherwise the server message is shown.
	/// </summary>
	public virtual void  OnRequestFinished ( object response  ){
		// Only a response that RuntimeServices.ToBool treats as true is parsed; anything else
		// shows "hmm..." and fades the notice out.
		if (RuntimeServices.ToBool(response)){
			Debug.Log(response.ToString());
			JsonData Data = JsonMapper.ToObject(response.ToString());
			try{
				// An exception while reading any field is caught and logged, leaving the scene as
				// it is.
				if (Data["response"]["gameID"].ToString() != string.Empty){
					PlayerPrefs.SetString("gameID", Data["response"]["gameID"].ToString());
					PlayerPrefs.SetString("tabletype", Data["response"]["tabletype"].ToString());
					PlayerPrefs.SetString("seats", Data["response"]["seats"].ToString());
					PlayerPrefs.SetString("storeId", Data["response"]["storeId"].ToString());
					// Goes through strToFloat, so an empty socketSpeed becomes 0.
					PlayerPrefs.SetFloat("socketSpeed", this.strToFloat(Data["response"]["socketSpeed"].ToString()));
					Application.LoadLevel("Poker");
				}
				else{
					this.StartCoroutine(this.Alert(Data["response"]["message"].ToString()));
				}
			}
			catch (Exception e){
				Debug.Log("Err " + e.Message);
				Debug.Log(response.ToString());
			}
		}
		else{
			((UILabel)GameObject.Find("pnlNotify/StaticText").GetComponent(typeof(UILabel))).text = "hmm...";
			// Fades pnlNotify to alpha 0 over 0.5 s.
			TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.5f, 0f, 0f);
			Debug.Log("No data");
		}
	}
	
	/// <summary>
	/// Shows the message for 3 seconds, fades the notice out, then always opens the buy-chips
	/// panel.
	/// </summary>
	public virtual IEnumerator Alert ( string msg  ){
		this.StartCoroutine(this.poker.GetLang(msg, "pnlNotify/StaticText"));
		yield return new WaitForSeconds(3f);
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 0f, 0f);
		this.btnBuyChips();
	}
	
	/// <summary>
	/// Closes the league detail and shows buy chips without hiding the other info panels.
	/// </summary>
	public virtual void  btnBuyChips (){
		NGUITools.SetActive(this.vLeague, false);
		NGUITools.SetActive(this.vBuyChips, true);
	}
	
	public virtual void  btnCashGameSettings (){
		this.showInfoPanel(this.vCashGame);
	}
	
	public virtual void  btnCashGameLobby (){
		Application.LoadLevel("Lobby");
	}
	
	public virtual void  btnSitNGoLobby (){
		Application.LoadLevel("Lobby");
	}
	
	public virtual void  btnSitNGoSettings (){
		this.showInfoPanel(this.vSitNGo);
	}
	
	/// <summary>
	/// The argument is cast to GameObject, so anything else throws; vLeague is not among the panels
	/// hidden here.
	/// </summary>
	public virtual void  showInfoPanel ( object thePanelToShow  ){
		NGUITools.SetActive(this.vLeagues, false);
		NGUITools.SetActive(this.vBuyChips, false);
		NGUITools.SetActive(this.vCashGame, false);
		NGUITools.SetActive(this.vSitNGo, false);
		NGUITools.SetActive(((GameObject)thePanelToShow), true);
	}
	
	/// <summary>
	/// Clears the existing rows first, so calling this again after a join or leave rebuilds the
	/// list instead of adding duplicates.
	/// </summary>
	public virtual IEnumerator getLeagueVenues (){
		foreach (Transform child in ((UIGrid)this.uiGrid.GetComponent(typeof(UIGrid))).GetChildList()) {
			NGUITools.Destroy(child.gameObject);
		}
		yield return this.StartCoroutine(this.poker.api("venues.php?"));
		this.OnResponseVenues(this.poker.data);
	}
	
	/// <summary>
	/// Adds one uiRow child per entry in the response array, copies its fields into the row's
	/// lobbyRow component and labels, and makes a click open viewLeague.
	/// </summary>
	public virtual void  OnResponseVenues ( object response  ){
		Debug.Log("Response: " + response.ToString());
		// If reading any entry throws, the loop stops silently and rows already added stay;
		// Reposition below runs in every case, including an empty response.
		if (RuntimeServices.ToBool(response)){
			JsonData Data = JsonMapper.ToObject(response.ToString());
			try{
				foreach (JsonData location in Data["response"]) {
					Debug.Log(location.ToString());
					GameObject go = NGUITools.AddChild(this.uiGrid, this.uiRow);
					((lobbyRow)go.transform.GetComponent(typeof(lobbyRow)))
					                                           .myLeagueId = UnityBuiltins.parseInt(location["myLeagueId"].ToString());
					go.transform.GetComponent<lobbyRow>().leagueId = UnityBuiltins.parseInt(location["leagueId"].ToString());
					go.transform.GetComponent<lobbyRow>().venueId = UnityBuiltins.parseInt(location["venueId"].ToString());
					go.transform.GetComponent<lobbyRow>().title = location["title"].ToString();
					go.transform.GetComponent<lobbyRow>().type = location["type"].ToString();
					go.transform.GetComponent<lobbyRow>().info = location["info"].ToString();
					go.transform.GetComponent<lobbyRow>().fees = location["fees"].ToString();
					go.transform.GetComponent<lobbyRow>().popupType = location["popupType"].ToString();
					go.transform.GetComponent<lobbyRow>().award = location["award"].ToString();
					go.transform.GetComponent<lobbyRow>().imageUrl = location["imageUrl"].ToString();
					((UILabel)go.transform.Find("lblText").GetComponent(typeof(UILabel))).text = location["title"].ToString();
					((UILabel)go.transform.Find("lblSubText")
					             .GetComponent(typeof(UILabel)))
						.text = location["type"].ToString();
					((UILabel)go.transform.Find("Label")
					             .GetComponent(typeof(UILabel)))
						.text = location["simpleFee"].ToString();
					((UILabel)go.transform.Find("Status")
					             .GetComponent(typeof(UILabel)))
						.text = location["status"].ToString();
					// NGUI passes the clicked row's GameObject, which viewLeague reads its
					// lobbyRow from.
					UIEventListener.Get(go).onClick = this.viewLeague;
				}
			}
			catch (Exception){
			}
		}
		((UIGrid)this.uiGrid.GetComponent(typeof(UIGrid))).Reposition();
	}
	
	/// <summary>
	/// Fills the league detail panel from the clicked row and remembers its league id for
	/// joinLeague.
	/// </summary>
	public virtual void  viewLeague ( GameObject go  ){
		this.viewLeagueId = go.transform.GetComponent<lobbyRow>().leagueId;
		((UILabel)this.vLeague.transform.Find("lblTitle").GetComponent(typeof(UILabel))).text = go.transform.GetComponent<lobbyRow>().title;
		((UILabel)this.vLeague.transform.Find("lblAward").GetComponent(typeof(UILabel))).text = go.transform.GetComponent<lobbyRow>().award;
		((UILabel)this.vLeague.transform.Find("lblInfo").GetComponent(typeof(UILabel))).text = go.transform.GetComponent<lobbyRow>().info;
		((UILabel)this.vLeague.transform.Find("lblFee").GetComponent(typeof(UILabel))).text = go.transform.GetComponent<lobbyRow>().fees;
		// Both buttons are hidden first so exactly one is shown below.
		NGUITools.SetActive(this.vLeague.transform.Find("btnJoin").gameObject, false);
		NGUITools.SetActive(this.vLeague.transform.Find("btnLeave").gameObject, false);
		// Example: myLeagueId 7 and leagueId 7 shows Leave; 7 and 3 shows Join.
		if (go.transform.GetComponent<lobbyRow>().myLeagueId == go.transform.GetComponent<lobbyRow>().leagueId){
			NGUITools.SetActive(this.vLeague.transform.Find("btnLeave").gameObject, true);
		}
		else{
			NGUITools.SetActive(this.vLeague.transform.Find("btnJoin").gameObject, true);
		}
		// vLeague is found through the stored reference, so it can be shown although it was
		// deactivated in Awake.
		NGUITools.SetActive(this.vLeague, true);
		NGUITools.SetActive(this.vBuyChips, false);
		// The image path is inside vLeague, which has just been activated so GameObject.Find can
		// reach it.
		this.StartCoroutine(this.loadImage(go.transform.GetComponent<lobbyRow>().imageUrl, "viewLeague/Panel/imgLeague"));
	}
	
	public virtual void  btnJoin (){
		this.StartCoroutine(this.joinLeague());
	}
	
	/// <summary>
	/// Shows a notice, waits for the join request, closes the detail panel and reloads the list.
	/// </summary>
	public virtual IEnumerator joinLeague (){
		this.StartCoroutine(this.poker.GetLang("Joining league...", "pnlNotify/StaticText"));
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 1f;
		yield return this.StartCoroutine(this.poker.api("join_league.php?leagueId=" + this.viewLeagueId));
		this.btnCloseLeague();
		// The reload is started but not awaited, so the notice is hidden before the new list
		// arrives.
		this.StartCoroutine(this.getLeagueVenues());
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 0f;
	}
	
	public virtual void  btnLeave (){
		this.StartCoroutine(this.leaveLeague());
	}
	
	public virtual IEnumerator leaveLeague (){
		this.StartCoroutine(this.poker.GetLang("Leaving league...", "pnlNotify/StaticText"));
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 1f;
		// This request sends no league id.
		yield return this.StartCoroutine(this.poker.api("leave_league.php?"));
		this.btnCloseLeague();
		this.StartCoroutine(this.getLeagueVenues());
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 0f;
	}
	
	public virtual IEnumerator getUser (){
		yield return this.StartCoroutine(this.poker.api("profile.php?username=" + PlayerPrefs.GetString("playerName")));
		// Reads poker.data right after the profile request.
		this.OnResponse(this.poker.data);
	}
	
	/// <summary>
	/// Stores the profile fields in PlayerPrefs, refreshes the header labels, applies the language
	/// and shows the leagues panel.
	/// </summary>
	public virtual void  OnResponse ( object response  ){
		if (RuntimeServices.ToBool(response)){
			Debug.Log(response.ToString());
			JsonData Data = JsonMapper.ToObject(response.ToString());
			try{
				// Fields are saved in order; if one is missing the exception stops the rest and is
				// swallowed, keeping the earlier ones.
				PlayerPrefs.SetString("playerName", Data["response"]["playerName"].ToString());
				PlayerPrefs.SetString("playerBank", Data["response"]["playerBank"].ToString());
				// playerBankAmount is what the budget sliders scale against.
				PlayerPrefs.SetString("playerBankAmount", Data["response"]["playerBankAmount"].ToString());
				PlayerPrefs.SetString("playerRank", Data["response"]["playerRank"].ToString());
				PlayerPrefs.SetString("playerAvatar", Data["response"]["playerAvatar"].ToString());
				PlayerPrefs.SetString("playerLanguage", Data["response"]["language"].ToString());
				PlayerPrefs.SetString("playerLevel", Data["response"]["playerLevel"].ToString());
				PlayerPrefs.SetString("playerLevelPoints", Data["response"]["playerLevelPoints"].ToString());
				PlayerPrefs.SetString("playerGold", Data["response"]["playerGold"].ToString());
				((UILabel)GameObject.Find("StaticPlayerName").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerName");
				((UILabel)GameObject.Find("lblPlayerRank").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerRank");
				((UILabel)GameObject.Find("lblBuyChips").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerBank") + " chips";
				// ApplyLang runs after playerLanguage has been stored.
				this.StartCoroutine(this.poker.ApplyLang());
				this.showInfoPanel(this.vLeagues);
			}
			catch (Exception){
			}
		}
	}
	
	/// <summary>
	/// Restores slider positions and toggle sprites and flags from PlayerPrefs; the defaults are
	/// 0.8 for the cash slider and 0.3 for the sit-n-go one.
	/// </summary>
	public virtual void  SetBetSettings (){
		if (PlayerPrefs.HasKey("CashGameAmount")){
			((UISlider)GameObject.Find("sldCashGameAmount").GetComponent(typeof(UISlider))).value = PlayerPrefs.GetFloat("CashGameAmount");
		}
		else{
			((UISlider)GameObject.Find("sldCashGameAmount").GetComponent(typeof(UISlider))).value = 0.8f;
		}
		if (PlayerPrefs.HasKey("SitNGoAmount")){
			((UISlider)GameObject.Find("sldSitNGoAmount").GetComponent(typeof(UISlider))).value = PlayerPrefs.GetFloat("SitNGoAmount");
		}
		else{
			((UISlider)GameObject.Find("sldSitNGoAmount").GetComponent(typeof(UISlider))).value = 0.3f;
		}
		((UISprite)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn5Players";
		// For the seat keys, a stored 0 means nine players and 1 means five, as written by the
		// setSeats toggles. With no key, nine players are shown and the flag is set to match.
		if (PlayerPrefs.HasKey("CashGameSeats")){
			// A stored 1 keeps the five-player sprite and leaves the flag at its starting false.
			if (PlayerPrefs.GetInt("CashGameSeats") == 0){
				((UISprite)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
				this.chkCashGameSeats = true;
			}
		}
		else{
			((UISprite)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
			this.chkCashGameSeats = true;
		}
		((UISprite)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
		// A stored 1 means fast; with no key or 0 the button stays slow and the flag stays false.
		if (PlayerPrefs.HasKey("CashGameSpeed")){
			if (PlayerPrefs.GetInt("CashGameSpeed") == 0){
				((UISprite)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
			}
			else{
				((UISprite)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedFast";
				this.chkCashGameSpeed = true;
			}
		}
		// GetInt returns 0 when the key is missing, so this logs 0 then.
		Debug.Log("Speed " + PlayerPrefs.GetInt("CashGameSpeed"));
		((UISprite)GameObject.Find("btnSitNGoPlayers").GetComponent(typeof(UISprite))).spriteName = "btn5Players";
		if (PlayerPrefs.HasKey("SitNGoSeats")){
			if (PlayerPrefs.GetInt("SitNGoSeats") == 0){
				((UISprite)GameObject.Find("btnSitNGoPlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
				this.chkSitNGoSeats = true;
			}
		}
		else{
			((UISprite)GameObject.Find("btnSitNGoPlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
			this.chkSitNGoSeats = true;
		}
		((UISprite)GameObject.Find("btnSitNGoSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
		if (PlayerPrefs.HasKey("SitNGoSpeed")){
			if (PlayerPrefs.GetInt("SitNGoSpeed") == 0){
				((UISprite)GameObject.Find("btnSitNGoSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
			}
			else{
				((UISprite)GameObject.Find("btnSitNGoSpeed").GetComponent(typeof(UISprite))).spriteName = "speedFast";
				this.chkSitNGoSpeed = true;
			}
		}
	}
	
	/// <summary>
	/// An empty string gives 0; otherwise parseFloat, so "2500" gives 2500.
	/// </summary>
	public virtual float strToFloat ( string val  ){
		return (val == string.Empty) ? 0 : UnityBuiltins.parseFloat(val);
	}
	
	/// <summary>
	/// "n0" formats with no decimals and culture-specific grouping, so 12345 becomes "$12,345"
	/// under an English culture.
	/// </summary>
	public virtual string CurrencyFormat ( float number  ){
		return "$" + number.ToString("n0");
	}
	
	/// <summary>
	/// The slider position is squared before scaling, which gives finer control at low amounts;
	/// with bank 10000, position 0.5 gives 2500 and 0.8 gives 6400.
	/// </summary>
	public virtual void  setCashGameAmount (){
		this.budgetCashGameAmount = Mathf.Round(UIProgressBar.current.value * UIProgressBar.current.value * this.strToFloat(PlayerPrefs.GetString("playerBankAmount")));
		// The raw slider position is saved, not the amount, so SetBetSettings can restore the
		// slider.
		PlayerPrefs.SetFloat("CashGameAmount", UIProgressBar.current.value);
		PlayerPrefs.SetString("JumpBudget", this.budgetCashGameAmount.ToString());
		((UILabel)GameObject.Find("sldCashGameAmount/Static").GetComponent(typeof(UILabel))).text = this.CurrencyFormat(this.budgetCashGameAmount);
		((UILabel)GameObject.Find("StaticCashGame").GetComponent(typeof(UILabel))).text = this.CurrencyFormat(this.budgetCashGameAmount);
	}
	
	public virtual void  setSitNGoAmount (){
		this.budgetSitNGoAmount = Mathf.Round(UIProgressBar.current.value * UIProgressBar.current.value * this.strToFloat(PlayerPrefs.GetString("playerBankAmount")));
		PlayerPrefs.SetFloat("SitNGoAmount", UIProgressBar.current.value);
		((UILabel)GameObject.Find("sldSitNGoAmount/Static").GetComponent(typeof(UILabel))).text = this.CurrencyFormat(this.budgetSitNGoAmount);
		((UILabel)GameObject.Find("StaticSitNGo").GetComponent(typeof(UILabel))).text = this.CurrencyFormat(this.budgetSitNGoAmount);
	}
	
	/// <summary>
	/// Flips between nine seats (stored 0) and five (stored 1), keeping the flag, preference and
	/// sprite in step.
	/// </summary>
	public virtual void  setCashGameSeats (){
		if (!this.chkCashGameSeats){
			PlayerPrefs.SetInt("CashGameSeats", 0);
			this.chkCashGameSeats = true;
			((UISprite)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
		}
		else{
			PlayerPrefs.SetInt("CashGameSeats", 1);
			this.chkCashGameSeats = false;
			((UISprite)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn5Players";
		}
	}
	
	/// <summary>
	/// Flips between fast (stored 1) and slow (stored 0); PlayNow sends speed 5 for fast and 10 for
	/// slow.
	/// </summary>
	public virtual void  setCashGameSpeed (){
		if (!this.chkCashGameSpeed){
			PlayerPrefs.SetInt("CashGameSpeed", 1);
			this.chkCashGameSpeed = true;
			((UISprite)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedFast";
		}
		else{
			PlayerPrefs.SetInt("CashGameSpeed", 0);
			this.chkCashGameSpeed = false;
			((UISprite)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
		}
		Debug.Log("chkCashGameSpeed " + this.chkCashGameSpeed);
	}
	
	/// <summary>
	/// Same toggle as setCashGameSeats for the sit-n-go keys.
	/// </summary>
	public virtual void  setSitNGoSeats (){
		if (!this.chkSitNGoSeats){
			PlayerPrefs.SetInt("SitNGoSeats", 0);
			this.chkSitNGoSeats = true;
			((UISprite)GameObject.Find("btnSitNGoPlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
		}
		else{
			PlayerPrefs.SetInt("SitNGoSeats", 1);
			this.chkSitNGoSeats = false;
			((UISprite)GameObject.Find("btnSitNGoPlayers").GetComponent(typeof(UISprite))).spriteName = "btn5Players";
		}
	}
	
	/// <summary>
	/// Same toggle as setCashGameSpeed for the sit-n-go keys.
	/// </summary>
	public virtual void  setSitNGoSpeed (){
		if (!this.chkSitNGoSpeed){
			PlayerPrefs.SetInt("SitNGoSpeed", 1);
			this.chkSitNGoSpeed = true;
			((UISprite)GameObject.Find("btnSitNGoSpeed").GetComponent(typeof(UISprite))).spriteName = "speedFast";
		}
		else{
			PlayerPrefs.SetInt("SitNGoSpeed", 0);
			this.chkSitNGoSpeed = false;
			((UISprite)GameObject.Find("btnSitNGoSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
		}
		Debug.Log("Speed " + PlayerPrefs.GetInt("SitNGoSpeed"));
	}
}
