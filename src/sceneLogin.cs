/*
 * Runs a login screen that talks to a server over a Socket.IO component. Awake builds the Poker
 * helper, finds the three panels, snaps them to one position and registers six socket handlers.
 * Start then builds the shared usr JSON payload and wires the buttons. Button handlers either
 * switch panels, or write a URL-encoded query string into usr's "data" field and emit it. The
 * replies go to gotLogin, forgoten or createRsp, which show messages or copy the player fields
 * into PlayerPrefs, then call unbindsocket and load the Home scene. processFlag and isLogin are
 * shared between the button handlers and the reply handlers.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;
using System.Text;

/// <summary>
/// Awake must run before Start, because Start reads socket.sid and the panel fields that Awake
/// fills in.
/// </summary>
[System.Serializable]
public class sceneLogin : MonoBehaviour {
		
	/* NGUI */	
	object csNGUITools;
	
	/* Login - Create Account */
	public object isLogin;						// Login Or Creating New Rec
	
	/* Poker */
	public Poker poker;
	
    /* Facebook */
    public string fbId = string.Empty;
	public string fbToken = string.Empty;
	public string fbUsername = string.Empty;
	public string fbUsernameFull = string.Empty;
	public string fbEmail = string.Empty;
	
	/* Wizard */
	public GameObject vLogin;
	/// <summary>
	/// Awake overwrites these panel fields with GameObject.Find lookups, so any Inspector
	/// assignment is lost, and a name that isn't found leaves the field null.
	/// </summary>
	public GameObject vForgot;
	public GameObject vCreate;
	
	/* misc */
	public bool processFlag;
	
	/* Socket.io */
	public SocketIO.SocketIOComponent socket;
	/// <summary>
	/// Start builds this payload once. After that, each request changes only "data" (or TestOpen
	/// changes "socketId") before emitting, so every other field keeps its last value.
	/// </summary>
	public JSONObject usr;
	
	/* 	Awake() *****************************************************************************
	 *
	 *******************************************************************************************/
	public virtual void Awake() {
		// Lang/Translation
		poker = new Poker();
		poker.Init();
		
		// GameObject.Find only returns active objects, so these panels must be active when the
		// scene awakes; Start hides them afterwards through btnCloseWindows.
		vLogin = GameObject.Find("pnlLogin");
		vForgot = GameObject.Find("pnlForgot");
		vCreate = GameObject.Find("pnlCreate");
		
		// A zero duration makes each tween place its panel at once, and all three panels get the
		// same fixed position.
		TweenPosition.Begin(vLogin,0f,new Vector3(-1530,103f,0f));
		TweenPosition.Begin(vForgot,0f,new Vector3(-1530,103f,0f));
		TweenPosition.Begin(vCreate,0f,new Vector3(-1530,103f,0f));
		
		// Flags
		processFlag = false;
		
		// SocketIO 
		socket = (SocketIO.SocketIOComponent) GameObject.Find("SocketIO").GetComponent("SocketIOComponent");
        
		// Debug opens
		socket.On("open", this.TestOpen);
		// Debug errors
		socket.On("error", this.TestError);
		// Debug lost connection
		socket.On("close", this.TestClose);
		// Got login results
		socket.On("gotLogin", this.gotLogin);	
		// Got forgot password results
		socket.On("forgoten", this.forgoten);	
		// Got create account results
		socket.On("createRsp", this.createRsp);
	}
	
	/*  unbindsocket()  *******************************************************************
	 *
	 *******************************************************************************************/
	public virtual void unbindsocket(){
		
		// Mirrors the six On calls in Awake with the same method groups. gotLogin and createRsp
		// call it just before loading Home.
		socket.Off("open", this.TestOpen);
		socket.Off("error", this.TestError);
		socket.Off("close", this.TestClose);
		
		socket.Off("gotLogin", this.gotLogin);
		socket.Off("forgoten", this.forgoten);
		socket.Off("createRsp", this.createRsp);
	}	
	
	/* 	showInfoPanel( Info ) ***************************************************************
     *
     *******************************************************************************************/
    public virtual void showInfoPanel(GameObject thePanelToShow) {
    /* hide all panels */
    
		Debug.Log("ShowInfoPanel");

        // All three panels are deactivated first, so at most one is active when the method
        // returns.
        NGUITools.SetActive(vLogin, false);
        Debug.Log("ShowInfoPanel A");

        NGUITools.SetActive(vForgot, false);
        Debug.Log("ShowInfoPanel B");

        NGUITools.SetActive(vCreate, false);

		/* Open the one thats needed */
		if (thePanelToShow) {
			Debug.Log("ShowInfoPanel E");
			// With a null argument, as from btnCloseWindows, this step is skipped and all three
			// panels stay hidden.
			NGUITools.SetActive(thePanelToShow, true);
		}
		Debug.Log("ShowInfoPanel F");
    } //
	
	/*	btnCloseWindows()  *********************************************************************
	 *
	 *	Buttons
	 *******************************************************************************************/
	public virtual void btnCloseWindows() {
		// Passing null hides all three panels and activates none.
		showInfoPanel(null);   
	}

	/* Start() */
	public virtual IEnumerator Start(){
		
		// Get Login Info
		usr = new JSONObject(JSONObject.Type.OBJECT);
		// Both values are empty strings when nothing was stored before.
		usr.AddField("uid", PlayerPrefs.GetString("uid") );
		usr.AddField("key", PlayerPrefs.GetString("key") ); 
		// These placeholder fields are created once here, so later SetField calls replace their
		// values, and the whole object goes out with each emit.
		usr.AddField("username", string.Empty);
		usr.AddField("playerMove", string.Empty);
		usr.AddField("joinGame", string.Empty);
		usr.AddField("msg", string.Empty);
		usr.AddField("data", string.Empty);
		// The sid may be read before any open event; TestOpen writes socket.sid into this field
		// again when the connection opens.
		usr.AddField("socketId", socket.sid); 
		usr.AddField("language", PlayerPrefs.GetString("playerLanguage")); 
		usr.AddField("gameID", string.Empty); 
		
		// onClick is assigned, not added to, so each anonymous delegate replaces any earlier
		// handler on that button.
		UIEventListener.Get(GameObject.Find("btnLogin")).onClick = delegate { btnLogin(); };
		UIEventListener.Get(GameObject.Find("btnCreateAccount")).onClick = delegate { btnCreateAccount(); };
		UIEventListener.Get(GameObject.Find("btnLoginA")).onClick = delegate { btnLoginA(); };
		UIEventListener.Get(GameObject.Find("btnLoginB")).onClick = delegate { btnLoginB(); };
		UIEventListener.Get(GameObject.Find("btnPlayAsGuest")).onClick = delegate { btnPlayAsGuest(); };
		UIEventListener.Get(GameObject.Find("btnRegister")).onClick = delegate { btnRegister(); };
		UIEventListener.Get(GameObject.Find("btnForgot")).onClick = delegate { btnForgot(); };
		UIEventListener.Get(GameObject.Find("btnCloseLogin")).onClick = delegate { btnCloseWindows(); };
		UIEventListener.Get(GameObject.Find("btnCloseForgot")).onClick = delegate { btnCloseWindows(); };
		UIEventListener.Get(GameObject.Find("btnCloseCreate")).onClick = delegate { btnCloseWindows(); };
		UIEventListener.Get(GameObject.Find("btnRecover")).onClick = delegate { btnRecover(); };
		
		// The buttons are looked up before this call, because deactivating the panels would hide
		// any buttons inside them from GameObject.Find.
		btnCloseWindows();
		// Start only finishes after the language coroutine has completed.
		yield return StartCoroutine(poker.ApplyLang());

	} // --- Start
	
	/* btnForgot() *************************************************************************
	 *
	 *******************************************************************************************/ 
	public virtual void btnForgot(){
		// Shows only the forgot-password panel.
		showInfoPanel(vForgot);
	}
	
	/* btnRegister() *************************************************************************
	 *
	 *******************************************************************************************/ 
	public virtual void btnRegister(){
		// Shows only the create-account panel.
		showInfoPanel(vCreate);
	}
	
    /* btnPlayAsGuest() ***************************************************************
     *
     *******************************************************************************************/ 
	public virtual void btnPlayAsGuest(){
		// The guest flag is stored before any reply arrives. gotLogin and createRsp reset it to 0
		// only when the returned email doesn't contain "guest.com".
		PlayerPrefs.SetInt("guest", 1);
		CreateGuestAccount();
	}
	
	/* btnLoginA() *************************************************************************
	 *
	 *******************************************************************************************/ 
	public virtual void btnLoginA(){
		// Shows only the login panel.
		showInfoPanel(vLogin);
	}	
	
    /* btnLoginB() *************************************************************************
	 *
	 *******************************************************************************************/ 
	public virtual void btnLoginB(){
		// Opens the create panel, the same as btnRegister.
		showInfoPanel(vCreate);
	}
	
	public virtual void Update(){
	}
	
	/* 	btnLogin() ***************************************************************
     *
     *******************************************************************************************/
	public virtual void btnLogin() {
		// set the mode
		isLogin = true;
		Debug.Log("Login-in");
		// isLogin = true makes gotLogin send its success and retry messages to lblLogin rather
		// than to the create-account targets.
		StartCoroutine(poker.GetLang("Checking credentials...", "pnlNotify/StaticText"));
		Login();
	}
	
	/*  login()  ***************************************************************************
     * 
     *******************************************************************************************/
	public virtual void Login(){
		// Ignores the call while a login request is still waiting for a reply; gotLogin and
		// createRsp clear the flag. For example, two quick clicks emit get_login only once.
		if (processFlag == true) return;
		
		string username = ((UIInput)GameObject.Find("txtLoginUsername").GetComponent(typeof(UIInput))).value;
          
        string password = ((UIInput)GameObject.Find("txtLoginPassword").GetComponent(typeof(UIInput))).value;
          
		// Each value is URL-escaped so that an & or = inside it can't split the query; for
		// example, the password a&b is sent as a%26b.
		usr.SetField("data", "&action=login&user=" + WWW.EscapeURL( username ) + "&password=" + WWW.EscapeURL( password ) + "&deviceName=" + WWW.EscapeURL( SystemInfo.deviceName ) );
		socket.Emit("get_login", usr);
		// The flag is set after Emit, so only a second call is blocked, not this one.
		processFlag = true;
    }
	
    /*	btnRecover()  *********************************************************************
     *
     *******************************************************************************************/
	public virtual void btnRecover(){
		GetAccount();
	}
	
	/*  GetAccount()  ***************************************************************************
     * 
     *******************************************************************************************/
	public virtual void GetAccount(){
		string email = ((UIInput)GameObject.Find("txtForgotEmail").GetComponent(typeof(UIInput))).value;
        Debug.Log(email);
		// "data" is replaced with just the email, so login or create values from an earlier
		// request are not sent with this one.
		usr.SetField("data", "&email=" + WWW.EscapeURL( email ));
        socket.Emit("forgot", usr);
    }
	
	
	
	/*	forgoten()
	 *
	 *	Result from forgot password web request
	 *
	 *	@param: e	: event result object { response: {}, RID: ### }
	 */
	public virtual void forgoten(SocketIO.SocketIOEvent e){
		Debug.Log("[SocketIO] forgoten received: " + e.name + " " + e.data);
		if (e != null) {
		
			//convert e to JsonObject
			JsonData results = JsonMapper.ToObject(e.data.ToString());
			// If response or error is missing, the LitJson indexer throws; the empty catch ignores
			// it and leaves lblForgot unchanged.
			try {
				Debug.Log("Login Response Try");
                StartCoroutine(poker.GetLang(results["response"]["error"].ToString(), "lblForgot"));
            }catch(Exception){
				
			}
        }
	}
	
	/*	btnCreateAccount()  ***************************************************************
     * 	Click handler "Create Account" button
	 *******************************************************************************************/
	public virtual void btnCreateAccount(){
		// isLogin = false sends gotLogin's messages to the create-account targets; createRsp never
		// reads this flag.
		isLogin = false;
		Debug.Log("Create Account");
		StartCoroutine(poker.GetLang("Validating...", "pnlNotify/StaticText"));
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 1;

		CreateAccount();
	}
	
	/*  CreateAccount()  ***************************************************************************
     * 
	 * Creates new account
     *******************************************************************************************/
    public virtual void CreateAccount() {
		string txtPlayerName = ((UIInput)GameObject.Find("txtCreateUsername").GetComponent(typeof(UIInput))).value;
		string txtPassword = ((UIInput)GameObject.Find("txtCreatePassword").GetComponent(typeof(UIInput))).value;
		string txtEmail = ((UIInput)GameObject.Find("txtCreateEmail").GetComponent(typeof(UIInput))).value;
		string txtPhoneNumber = ((UIInput)GameObject.Find("txtPhoneNumber").GetComponent(typeof(UIInput))).value;
		string txtDansNumber = ((UIInput)GameObject.Find("txtDansNumber").GetComponent(typeof(UIInput))).value;
		// country is the name of the system-language enum value, e.g. "English". It and Language
		// are appended without escaping, and the integer 1 becomes the text "1".
		String country= Application.systemLanguage.ToString();	
		String Language = PlayerPrefs.GetString("playerLanguage");	
		// fbId is appended as it is, and it stays empty unless something else sets it.
		usr.SetField("data", "&action=createplayer&user=" + WWW.EscapeURL( txtPlayerName ) + "&password=" + WWW.EscapeURL( txtPassword ) + "&language=" + Language + "&deviceName=" + WWW.EscapeURL( SystemInfo.deviceName ) +
						"&email=" + WWW.EscapeURL( txtEmail ) + "&myTime=0&country=" + country + "&av=avatar1.jpg&facebookId=" + fbId + "&phone=" + WWW.EscapeURL( txtPhoneNumber ) + "&dans=" + WWW.EscapeURL( txtDansNumber ) + "&bank=" + 1);
		
		//SocketIO
		socket.Emit("player_create", usr);
    }
	

   /*  CreateGuestAccount()  ***************************************************************************
     * 
     *******************************************************************************************/
    public virtual void CreateGuestAccount() {
		StartCoroutine(poker.GetLang("Creating account...", "pnlNotify/StaticText"));
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 1;
		
		String country= Application.systemLanguage.ToString();	
		String Language = PlayerPrefs.GetString("playerLanguage");	
		// Sends guest=1 with empty user, password, email and facebookId; unlike CreateAccount, it
		// sends no phone, dans or bank fields.
		usr.SetField("data", "&action=createplayer&guest=1&user=&password=&language=" + Language + "&deviceName=" + WWW.EscapeURL( SystemInfo.deviceName ) +
						"&email=&myTime=0&country=" + country + "&av=avatar1.jpg&facebookId=");
		
		//SocketIO
		socket.Emit("player_create", usr);
    }
	

	/*	gotLogin()
	 *
	 *	Result from Login web request
	 *
	 *	@param: e	: event result object { response: {}, RID: ### }
	 */
	public virtual void gotLogin(SocketIO.SocketIOEvent e){
		Debug.Log("[SocketIO] gotLogin received: " + e.name + " " + e.data);
		// The flag is cleared before parsing, so even a failed or malformed reply lets Login send
		// again.
		processFlag = false;
		if (e != null) {
		
			//convert e to JsonObject
			JsonData results = JsonMapper.ToObject(e.data.ToString());
			// A missing key anywhere in these chained lookups throws, which jumps to the catch
			// below and shows a retry prompt.
			try {
				Debug.Log("Login Response Try");
				// "NA" shows the server error on lblCreateAccount and "NOUSER" on lblLogin; any
				// other playerName is treated as success.
				if(results["response"]["playerName"].ToString() == "NA"){
					Debug.Log("playerName NA");
					((UILabel)GameObject.Find("lblCreateAccount").GetComponent(typeof(UILabel))).text = results["response"]["error"].ToString();
				}
				else if(results["response"]["playerName"].ToString() == "NOUSER"){
					Debug.Log("playerName NOUSER");
					((UILabel)GameObject.Find("lblLogin").GetComponent(typeof(UILabel))).text = results["response"]["error"].ToString();
				}
				else{
					Debug.Log("playerName Valid");
					
					// isLogin is an object, so true.Equals compares against a boxed bool. When it
					// is still null, for example after btnPlayAsGuest, the result is false and
					// "Account created!" is shown.
					if(true.Equals(isLogin))
                        StartCoroutine(poker.GetLang("Welcome!", "lblLogin"));
					else{
						StartCoroutine(poker.GetLang("Account created!", "pnlNotify/StaticText"));
						((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 1;
					}
					
                    // Tag player as guest or regular user
					if(!results["response"]["playerEmail"].ToString().Contains("guest.com")){
						// This only clears the flag: an email that contains "guest.com" keeps
						// whatever guest value was stored before.
						PlayerPrefs.SetInt("guest", 0);
					}
                    
					// player variables
					PlayerPrefs.SetString("playerName", results["response"]["playerName"].ToString() );
					// Every player field is stored as the ToString text of its JSON value, so
					// numbers are saved as strings.
					PlayerPrefs.SetString("playerBank", results["response"]["playerBank"].ToString() );
					PlayerPrefs.SetString("playerBankAmount", results["response"]["playerBankAmount"].ToString() );
					PlayerPrefs.SetString("playerRank", results["response"]["playerRank"].ToString() );
					PlayerPrefs.SetString("playerAvatar", results["response"]["playerAvatar"].ToString() );
					PlayerPrefs.SetString("loadVocab", results["response"]["loadVocab"].ToString() );
							
					PlayerPrefs.SetString("playerLevel", results["response"]["playerLevel"].ToString() );
					PlayerPrefs.SetString("playerLevelPrg", results["response"]["playerLevelPrg"].ToString() );
					PlayerPrefs.SetString("playerLevelPoints", results["response"]["playerLevelPoints"].ToString() );
					PlayerPrefs.SetString("playerDealerId", results["response"]["playerDealerId"].ToString() );
					
					PlayerPrefs.SetString("playerId", results["response"]["playerId"].ToString() );
                    // The socket handlers are removed before the scene switch, and this happens
                    // only on the success path.
                    unbindsocket();
					// Loads the Home scene by name.
					Application.LoadLevel("Home");
				}
			}catch(Exception){
				Debug.Log("Error in TRY");
				// isLogin picks where the retry text goes, the same way as on the success path.
				if(true.Equals(isLogin))
                    StartCoroutine(poker.GetLang("Please try again.", "lblLogin"));
				else
					StartCoroutine(poker.GetLang("Please try again.", "pnlNotify/StaticText"));
			}
			
        } else { // no results
			// This branch runs only when e is null.
			Debug.Log("Empty data");
			if(true.Equals(isLogin)){
                ((UILabel)GameObject.Find("lblLogin").GetComponent(typeof(UILabel))).text = "Account not found.";
                StartCoroutine(poker.GetLang("Account not found.", "lblLogin"));
            }
			else{
                ((UILabel)GameObject.Find("lblCreateAccount").GetComponent(typeof(UILabel))).text = "Please try again.";
                StartCoroutine(poker.GetLang("Please try again.", "lblCreateAccount"));
            }
		}
		
		// Runs whatever the outcome above; when fbId is not empty, pnlNotify starts fading out
		// five seconds later.
		if(fbId != string.Empty)
			StartCoroutine(FBAlert());
	}
	
	/*	createRsp()
	 *
	 *	Result from Create Account web request
	 *
	 *	@param: e	: event result object { response: {}, RID: ### }
	 */
	public virtual void createRsp(SocketIO.SocketIOEvent e){
		Debug.Log("[SocketIO] createRsp received: " + e.name + " " + e.data);
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 0;
		// Clearing the flag here means a create reply also unblocks Login, just as a login reply
		// does.
		processFlag = false;
		//convert e to JsonObject
		JsonData createAccount = JsonMapper.ToObject(e.data.ToString());
		try {
			Debug.Log("Login Response Try");
			// Only "NA" counts as failure here; "NOUSER" or any other playerName takes the success
			// path.
			if(createAccount["response"]["playerName"].ToString() == "NA"){
				Debug.Log("playerName NA");
				((UILabel)GameObject.Find("lblCreateAccount").GetComponent(typeof(UILabel))).text = createAccount["response"]["error"].ToString();
			}
			else{
				StartCoroutine(poker.GetLang("Account created!", "pnlNotify/StaticText"));
				((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 1;				
				
				// Same guest rule as in gotLogin: only an email without "guest.com" resets the
				// flag to 0.
				if(!createAccount["response"]["playerEmail"].ToString().Contains("guest.com")){
					PlayerPrefs.SetInt("guest", 0);
				}
				
				// player variables
				PlayerPrefs.SetString("playerName", createAccount["response"]["playerName"].ToString() );
				PlayerPrefs.SetString("playerBank", createAccount["response"]["playerBank"].ToString() );
				PlayerPrefs.SetString("playerBankAmount", createAccount["response"]["playerBankAmount"].ToString() );
				PlayerPrefs.SetString("playerRank", createAccount["response"]["playerRank"].ToString() );
				PlayerPrefs.SetString("playerAvatar", createAccount["response"]["playerAvatar"].ToString() );
				PlayerPrefs.SetString("loadVocab", createAccount["response"]["loadVocab"].ToString() );
						
				PlayerPrefs.SetString("playerLevel", createAccount["response"]["playerLevel"].ToString() );
				PlayerPrefs.SetString("playerLevelPrg", createAccount["response"]["playerLevelPrg"].ToString() );
				PlayerPrefs.SetString("playerLevelPoints", createAccount["response"]["playerLevelPoints"].ToString() );
				PlayerPrefs.SetString("playerDealerId", createAccount["response"]["playerDealerId"].ToString() );
				
				PlayerPrefs.SetString("playerId", createAccount["response"]["playerId"].ToString() );
				Debug.Log("Response: " + createAccount["response"]["playerName"].ToString());
                // On success, the handlers are removed just before the Home scene loads.
                unbindsocket();
				Application.LoadLevel("Home");
			}
		}catch(Exception){
			// Failures here always show on the notify panel, because createRsp doesn't check
			// isLogin.
			StartCoroutine(poker.GetLang("Please try again.", "pnlNotify/StaticText"));
		}
		
		if(fbId != string.Empty)
			StartCoroutine(FBAlert());
	}
	
	/*  FBAlert()   ***************************************************************************
     * 
     *******************************************************************************************/
	public virtual IEnumerator FBAlert(){
		// Waits five seconds, then fades pnlNotify to alpha 0 over 0.3 seconds.
		yield return new WaitForSeconds(5f);
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f,0f,0f);
	}
	
	
	/*  socketOpen  */
	public virtual void TestOpen(SocketIO.SocketIOEvent e){
		//send socket call
		usr.SetField("socketId", socket.sid);
		// On each open event, the current socket id is written into usr and the whole object is
		// sent as get_sync.
		socket.Emit("get_sync", usr);
		Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
	}
	
	/*  socketError  */
	public virtual void TestError(SocketIO.SocketIOEvent e) {
		// Only logs the event name and data, then the event object itself.
		Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
		Debug.Log(e);
	}
	
	/*  socketClose  */
	public virtual void TestClose(SocketIO.SocketIOEvent e){
		// Only logs; nothing is reset or retried when the connection closes.
		Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
	}
	
} // --- class sceneLogin ---
