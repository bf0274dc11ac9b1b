/*
 * Sets up the poker table screen and holds the table, betting and seat state as public fields.
 * Awake builds the user JSON payload from PlayerPrefs, finds the popup views, parks them
 * off-screen and deactivates them, and attaches NGUI click handlers. It then clones the template
 * player, action and deal-card panels into nine seats, each named with its seat index, and hides
 * cards, badges and effects. ResetActionTween is a tween-completion callback: it recovers the seat
 * index from the finished tweener's object name, which depends on that naming, and passes it to
 * ResetAction.
 */
using UnityEngine;
using System;
using SocketIO;
using UnityScript.Lang;
using Boo.Lang;
using LitJson;

[System.Serializable]
public partial class scenePoker : MonoBehaviour {
	// Variables to be edited
	public bool useSockets = true ;
	

	// Variables within scope of being edited
	private object csNGUITools ;
	private object csNGUIMath ;
	private EasyTTSUtil csEasyTTSUtil ;
	
	/// <summary>
	/// Created and initialised in Awake before any seat panel is built.
	/// </summary>
	public Poker poker ;
	public SocketIOComponent socket ;
	/// <summary>
	/// Request payload built in Awake: credentials, name, level, language and gameID come from
	/// PlayerPrefs, while playerMove, joinGame, msg, data and socketId start as empty strings.
	/// </summary>
	public JSONObject usr ; 
	public float speed = 0.05f ;
	public float mLastClickTime ;
	
	/// <summary>
	/// Each of the four seat arrays gets nine entries in Awake, where the array index is the seat
	/// number and also the numeric suffix of the object's name.
	/// </summary>
	public GameObject[] playerPanel ;
	public GameObject[] playerAction ;
	/// <summary>
	/// Holds the first hole-card panel per seat, named "playerDealCard1" plus the index; for
	/// example, seat 3 is "playerDealCard13".
	/// </summary>
	public GameObject[] playerDealCard1 ;
	/// <summary>
	/// Holds the second hole-card panel per seat, named "playerDealCard2" plus the index; for
	/// example, seat 3 is "playerDealCard23".
	/// </summary>
	public GameObject[] playerDealCard2 ;
	
	/// <summary>
	/// Filled in Awake from PlayerPrefs "playerName", the same value sent as "username" in usr.
	/// </summary>
	public string myUsername = "" ;
	/// <summary>
	/// Parsed with strToInt from PlayerPrefs "gameID" in Awake and copied into usr as "gameID".
	/// </summary>
	public int gameID ;
	public int lastGameID ;
	public int activePlayer ;
    public string activePlayerPanel = "" ;
    public string activePlayerName = "" ;
	public int playerActive ;
    public string tableType = "" ;
	/// <summary>
	/// Starts at -1, which is outside the 0–8 seat index range used by the seat arrays.
	/// </summary>
	public int myPos = -1 ;
	public int shift ;
	public int hand ;
	public int lasthand ;
	public float callamount ;
	public float autoCall ;
	public float tablebet ;
	public float playerbet ;
	public float mypot ;
	public float mraise ;
	public float winpot ;
	public float smallBlind ;
	public float bigBlind ;
	public float myBetAmount ;
	public string action = "" ;
	public string myAction = "" ;
	public int dealer ;
	public int lastPoints ;
	public int points ;
	public bool levelUp ;
	public string betAction = "" ;
	public UnityScript.Lang.Array winners = new UnityScript.Lang.Array() ;
	public int winnerCount ;
	public object winCards ;
	public UnityScript.Lang.Array winPots = new UnityScript.Lang.Array() ;
	public UnityScript.Lang.Array winTypes = new UnityScript.Lang.Array() ;
	public bool displayedWinners ;
	public int dealtCards ;
	public bool dealtFlop ;
	public bool dealtTurn ;
	public bool dealtRiver ;
	public int waitTime ;
	public int resetWaitTime ;
	public string serialNumber = "" ;
	public string lastSerialNumber = "" ;
	/// <summary>
	/// Awake sets timeNow and latency to DateTime.Now.Ticks, which counts 100-nanosecond intervals,
	/// so any difference between two such values is in ticks, not milliseconds.
	/// </summary>
	public long timeNow ;
	public long latency ;
	public long timeLastAction ;
	public bool standUp ;
	public bool leaveGame ;
	public bool jumpTable ;
	public string lastStatus = "" ;
	public long timeLastStatus ;
	/// <summary>
	/// This default is overwritten unconditionally in Awake with PlayerPrefs "playerLanguage".
	/// </summary>
	public string language = "en" ;
	public bool gameRunning ;
	public int errorRetry ;
	public int serverTime ;
	public GameObject vBuyChips ;
	public GameObject vBuyIn ;
	public GameObject vAddon ;
	public GameObject vResult ;
	public GameObject vMSG ;
	public GameObject vGift ;
	/// <summary>
	/// Twelve slots, all initialised to empty strings.
	/// </summary>
	public string[] chats = new string[]{ "", "", "", "", "", "", "", "", "", "", "", "" };
	public int gameSpeed = 8 ;
	public float buyInAmount ;
	public float maxBuyIn ;
	public float minBuyIn ;
	public bool shiftedMark ;
	public bool btnClicked0 ;
	public bool btnClicked1 ;
	public bool btnClicked2 ;
	public bool btnClicked3 ;
	public bool btnClicked4 ;
	public bool btnClicked5 ;
	public bool btnClicked6 ;
	public bool btnClicked7 ;
	public bool btnClicked8 ;
	public int tournamentStarted ;
	public bool sitoutStatus ;
	/// <summary>
	/// clickPos, purchaseGiftId and giftPnlFlag all start at -1, outside the 0-based index ranges.
	/// </summary>
	public int clickPos = -1 ;
	public int purchaseGiftId = -1 ;
	public int giftPnlFlag = -1 ;
	public JsonData initTableGift ;

	public string mycardA = "" ;
	public string mycardB = "" ;

	/// <summary>
	/// Step order matters here: the popup views are found before they are tweened and deactivated.
	/// The template panels are found before they are cloned, and the clones are renamed before the
	/// per-seat loop looks up their children by name.
	/// </summary>
	public virtual void Awake () {
		// Only the exact string "false" hides the info panel; a missing key returns an empty
		// string, so the panel stays visible.
		if ( PlayerPrefs.GetString("playerLevelEnabled") == "false" )
			GameObject.Find("pnlInfo").GetComponent<UIPanel>().alpha = 0 ;

		// Field order here fixes the key order of the serialised payload.
		usr = new JSONObject (JSONObject.Type.OBJECT);
		usr.AddField("uid", PlayerPrefs.GetString("uid"));
		usr.AddField("key", PlayerPrefs.GetString("key"));
		usr.AddField("username", PlayerPrefs.GetString("playerName"));
		usr.AddField("playerMove", "");
		usr.AddField("joinGame", "");
		usr.AddField("msg", "");
		usr.AddField("data", "");
		usr.AddField("socketId", "");
		usr.AddField("level", PlayerPrefs.GetString("playerLevelPoints"));
		usr.AddField("language", PlayerPrefs.GetString("playerLanguage"));
		gameID = strToInt(PlayerPrefs.GetString("gameID")) ;
		usr.AddField("gameID", gameID);
		usr.AddField("game", "texas");
	
		vBuyChips = GameObject.Find("viewBuyChips") ;
		vBuyIn = GameObject.Find("viewBuyIn") ;
		vAddon = GameObject.Find("pnlAddon");
		vResult = GameObject.Find("pnlGameResult");
		vMSG = GameObject.Find("viewMSG");
		vGift = GameObject.Find("viewGift");

		// These lambdas discard the clicked GameObject, so the handlers receive no information
		// about which button fired them.
		UIEventListener.Get(GameObject.Find("btnCloseBuyChips")).onClick = go => btnCloseBuyChips();
		UIEventListener.Get(GameObject.Find("viewMSG/btnCloseMSG")).onClick = go => btnCloseMSG();
		UIEventListener.Get(GameObject.Find("viewMSG/btnMSGOK")).onClick = go => btnCloseMSG();
		// A zero-duration TweenPosition moves the view at once. It runs before SetActive(false) so
		// that the view is already off-screen when it is later reactivated.
		TweenPosition.Begin ( GameObject.Find("viewBuyChips"), 0, new Vector3(446, -517, 0)) ;
		NGUITools.SetActive(vBuyChips, false);
		TweenPosition.Begin ( vMSG, 0, new Vector3(446, -517, 0)) ;
		NGUITools.SetActive(vMSG, false);

		// Setup listeners for buyInAmount
		EventDelegate.Add( (GameObject.Find ("sldBuyInAmount").GetComponent("UISlider") as UISlider).onChange, setBuyInAmount ) ;
		
		// Setup listeners for vBuyIn
		UIEventListener.Get(GameObject.Find("viewBuyIn/btnCloseBuyIn")).onClick = go => btnCloseBuyIn();
		UIEventListener.Get(GameObject.Find("viewBuyIn/btnBuyInCancel")).onClick = go => btnCloseBuyIn();
		UIEventListener.Get(GameObject.Find("viewBuyIn/btnBuyInOK")).onClick = go => btnBuyInOK();
		// Setup listeners for vAddon
		UIEventListener.Get(GameObject.Find("pnlAddon/btnCloseAddon")).onClick = go => btnAddonClose();
		UIEventListener.Get(GameObject.Find("pnlAddon/btnConfirmAddon")).onClick = go => btnAddonConfirm();
		// Setup listeners for vGift
		UIEventListener.Get(GameObject.Find("viewGift/btnCloseGift")).onClick = go => btnGiftViewClose();
		UIEventListener.Get(GameObject.Find("viewGift/btnConfirmGift")).onClick = go => btnGiftViewConfirm();
		// Setup listeners for vResult
		UIEventListener.Get(GameObject.Find("pnlGameResult/btnConfirm")).onClick = go => btnResultConfirm();

		// Setup DealerTxtPanel
		UIEventListener.Get(GameObject.Find("lblStatus")).onClick = go => btnDealerTxt();
		UIEventListener.Get(GameObject.Find("wdgTxtLogs/pnltxtLogs/txtLogBG")).onClick = go => btnDealerTxtReturn();
		UIEventListener.Get(GameObject.Find("wdgTxtLogs/pnltxtLogs/txtConfirm")).onClick = go => btnSendChatTxt();

		UIEventListener.Get(GameObject.Find("wdgGift/pnlGift/giftBG")).onClick = go => btnGiftPanelReturn();
		UIEventListener.Get(GameObject.Find("wdgGift/pnlGift/btnDrinks")).onClick = go => btnGiftDrinks();
		UIEventListener.Get(GameObject.Find("wdgGift/pnlGift/btnFoods")).onClick = go => btnGiftFoods();
		UIEventListener.Get(GameObject.Find("wdgGift/pnlGift/btnEmojis")).onClick = go => btnGiftEmojis();

		// This handler is assigned directly rather than wrapped in a lambda, so btnGiftPurchase
		// receives the clicked GameObject.
		UIEventListener.Get(GameObject.Find("wdgGift/pnlGift/btnGiftBuy")).onClick = btnGiftPurchase;
		UIEventListener.Get(GameObject.Find("wdgGift/pnlGift/btnGiftConfirm")).onClick = go => btnGiftViewConfirm();

		// Hide all windows outside of the screen
		TweenPosition.Begin ( vBuyIn, 0, new Vector3(446, -517, 0)) ;
		NGUITools.SetActive(vBuyIn, false);
		TweenPosition.Begin ( vAddon, 0, new Vector3(455, -527, 0)) ;
		NGUITools.SetActive(vAddon, false);
		TweenPosition.Begin ( vGift, 0, new Vector3(455, -527, 0)) ;
		NGUITools.SetActive(vGift, false);
		TweenPosition.Begin ( vResult, 0, new Vector3(313, -434, 0)) ;
		NGUITools.SetActive(vResult, false);

		// Setup language
		language = PlayerPrefs.GetString("playerLanguage");
		
		// Create poker class
		poker = new Poker();
		// Init is called here, before any seat panel exists.
		poker.Init();
		myUsername = PlayerPrefs.GetString("playerName") ;
		
		// Hide the left menu panel
		GameObject.Find("wdgMenu/pnlMenu").GetComponent<UIPanel>().alpha = 0 ;
		// Each slide-out menu is hidden in two ways: the panel alpha goes to 0 at once, and the
		// parent widget's height tweens to 0 over 0.3 seconds.
		TweenHeight.Begin(GameObject.Find("wdgMenu").GetComponent<UIWidget>(), 0.3f, 0) ;

		// Jump Table On/Off
		if(PlayerPrefs.GetString("JumpTableFeature") != "On")
			GameObject.Find("btnJump").GetComponent<UISprite>().alpha = 0 ;
		
		// Hide the chat panel
		GameObject.Find("wdgTxtLogs/pnltxtLogs").GetComponent<UIPanel>().alpha = 0 ;
		TweenHeight.Begin(GameObject.Find("wdgTxtLogs").GetComponent<UIWidget>(), 0.3f, 0) ;

		// Hide the Gift panel
		GameObject.Find("wdgGift/pnlGift").GetComponent<UIPanel>().alpha = 0 ;
		TweenHeight.Begin(GameObject.Find("wdgGift").GetComponent<UIWidget>(), 0.3f, 0) ;

		// Hide the Chat panel
		GameObject.Find("wdgChat/pnlChat").GetComponent<UIPanel>().alpha = 0 ;
		TweenHeight.Begin(GameObject.Find("wdgChat").GetComponent<UIWidget>(), 0.3f, 0) ;

		// Both timestamps start from the same moment, in DateTime ticks.
		timeNow = System.DateTime.Now.Ticks ;
		latency = System.DateTime.Now.Ticks ;
		// Hide all debug panels
		GameObject.Find("pnlDebug").GetComponent<UIPanel>().alpha = 0 ;

		// Hide the player info
		TweenAlpha.Begin ( GameObject.Find("pnlPlayer/pnlBlerb"), 0.3f, 0, 0 ) ;

		
		// The table panel is the parent of the three template panels below and of every cloned
		// action and card panel.
		GameObject poker_table = GameObject.Find("GameManager/table_poker_panels/pnlTable");
		
		GameObject pnlPlayers = poker_table.transform.Find("pnlPlayer").gameObject;
		GameObject pnlAction = poker_table.transform.Find("pnlAction").gameObject;
		GameObject pnlDealCard = poker_table.transform.Find("pnlDealCard").gameObject;
	
		UIPanel script_pnlAction = pnlAction.GetComponent<UIPanel> ();
		script_pnlAction = GameObject.Find("GameManager/table_poker_panels/pnlTable/pnlAction").GetComponent<UIPanel> ();
		// The templates are made invisible before cloning, so each clone copies the alpha of 0 and
		// starts hidden.
		script_pnlAction.alpha = 0 ;
		UIPanel script_pnlDealCard = pnlDealCard.GetComponent<UIPanel> ();
		script_pnlDealCard.alpha = 0 ;
		
		// The fixed size of 9 matches the btnSit0–btnSit8 anchors and the 0–8 loop below.
		playerPanel		= new GameObject[9] ;
		playerAction	= new GameObject[9] ;
		playerDealCard1 = new GameObject[9] ;
		playerDealCard2 = new GameObject[9] ;
		
		Transform parentPlayer = poker_table.transform;
		
		// Each player panel becomes a child of its own seat button and so takes that seat's
		// position. Action and card panels are instead parented to the table itself.
		playerPanel[0]		= NGUITools.AddChild(parentPlayer.Find("btnSit0").gameObject, pnlPlayers);
		playerPanel[1]		= NGUITools.AddChild(parentPlayer.Find("btnSit1").gameObject, pnlPlayers);
		playerPanel[2]		= NGUITools.AddChild(parentPlayer.Find("btnSit2").gameObject, pnlPlayers);
		playerPanel[3]		= NGUITools.AddChild(parentPlayer.Find("btnSit3").gameObject, pnlPlayers);
		playerPanel[4]		= NGUITools.AddChild(parentPlayer.Find("btnSit4").gameObject, pnlPlayers);
		playerPanel[5]		= NGUITools.AddChild(parentPlayer.Find("btnSit5").gameObject, pnlPlayers);
		playerPanel[6]		= NGUITools.AddChild(parentPlayer.Find("btnSit6").gameObject, pnlPlayers);
		playerPanel[7]		= NGUITools.AddChild(parentPlayer.Find("btnSit7").gameObject, pnlPlayers);
		playerPanel[8]		= NGUITools.AddChild(parentPlayer.Find("btnSit8").gameObject, pnlPlayers);
		// The unique names are required later: the loop below looks up children via
		// GameObject.Find(name + "/btnProfile").
		playerPanel[0].name	="pnlPlayer0" ;
		playerPanel[1].name	="pnlPlayer1" ;
		playerPanel[2].name	="pnlPlayer2" ;
		playerPanel[3].name	="pnlPlayer3" ;
		playerPanel[4].name	="pnlPlayer4" ;
		playerPanel[5].name	="pnlPlayer5" ;
		playerPanel[6].name	="pnlPlayer6" ;
		playerPanel[7].name	="pnlPlayer7" ;
		playerPanel[8].name	="pnlPlayer8" ;
		
		playerAction[0] = NGUITools.AddChild(parentPlayer.gameObject, pnlAction );
		playerAction[1] = NGUITools.AddChild(parentPlayer.gameObject, pnlAction );
		playerAction[2] = NGUITools.AddChild(parentPlayer.gameObject, pnlAction );
		playerAction[3] = NGUITools.AddChild(parentPlayer.gameObject, pnlAction );
		playerAction[4] = NGUITools.AddChild(parentPlayer.gameObject, pnlAction );
		playerAction[5] = NGUITools.AddChild(parentPlayer.gameObject, pnlAction );
		playerAction[6] = NGUITools.AddChild(parentPlayer.gameObject, pnlAction );
		playerAction[7] = NGUITools.AddChild(parentPlayer.gameObject, pnlAction );
		playerAction[8] = NGUITools.AddChild(parentPlayer.gameObject, pnlAction );
		
		// ResetActionTween recovers the seat by stripping "pnlAction" from these names; for
		// example, "pnlAction6" gives 6. Renaming these objects would break it.
		playerAction[0].name ="pnlAction0";
		playerAction[1].name ="pnlAction1";
		playerAction[2].name ="pnlAction2";
		playerAction[3].name ="pnlAction3";
		playerAction[4].name ="pnlAction4";
		playerAction[5].name ="pnlAction5";
		playerAction[6].name ="pnlAction6";
		playerAction[7].name ="pnlAction7";
		playerAction[8].name ="pnlAction8";
		
		playerDealCard1[0] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard1[1] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard1[2] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard1[3] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard1[4] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard1[5] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard1[6] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard1[7] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard1[8] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		
		playerDealCard1[0].name ="playerDealCard10" ;
		playerDealCard1[1].name ="playerDealCard11" ;
		playerDealCard1[2].name ="playerDealCard12" ;
		playerDealCard1[3].name ="playerDealCard13" ;
		playerDealCard1[4].name ="playerDealCard14" ;
		playerDealCard1[5].name ="playerDealCard15" ;
		playerDealCard1[6].name ="playerDealCard16" ;
		playerDealCard1[7].name ="playerDealCard17" ;
		playerDealCard1[8].name ="playerDealCard18" ;
		
		playerDealCard2[0] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard2[1] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard2[2] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard2[3] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard2[4] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard2[5] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard2[6] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard2[7] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		playerDealCard2[8] = NGUITools.AddChild(parentPlayer.gameObject, pnlDealCard );
		
		playerDealCard2[0].name ="playerDealCard20" ;
		playerDealCard2[1].name ="playerDealCard21" ;
		playerDealCard2[2].name ="playerDealCard22" ;
		playerDealCard2[3].name ="playerDealCard23" ;
		playerDealCard2[4].name ="playerDealCard24" ;
		playerDealCard2[5].name ="playerDealCard25" ;
		playerDealCard2[6].name ="playerDealCard26" ;
		playerDealCard2[7].name ="playerDealCard27" ;
		playerDealCard2[8].name ="playerDealCard28" ;


		// Hide the community cards
		GameObject.Find("GameManager/table_poker_panels/pnlTable/imgCard1").GetComponent<UISprite>().alpha = 0 ;
		GameObject.Find("GameManager/table_poker_panels/pnlTable/imgCard2").GetComponent<UISprite>().alpha = 0 ;
		GameObject.Find("GameManager/table_poker_panels/pnlTable/imgCard3").GetComponent<UISprite>().alpha = 0 ;
		GameObject.Find("GameManager/table_poker_panels/pnlTable/imgCard4").GetComponent<UISprite>().alpha = 0 ;
		GameObject.Find("GameManager/table_poker_panels/pnlTable/imgCard5").GetComponent<UISprite>().alpha = 0 ;
		GameObject.Find("GameManager/table_poker_panels/pnlTable/imgCard1/win").GetComponent<UISprite>().alpha = 0 ;
		GameObject.Find("GameManager/table_poker_panels/pnlTable/imgCard2/win").GetComponent<UISprite>().alpha = 0 ;
		GameObject.Find("GameManager/table_poker_panels/pnlTable/imgCard3/win").GetComponent<UISprite>().alpha = 0 ;
		GameObject.Find("GameManager/table_poker_panels/pnlTable/imgCard4/win").GetComponent<UISprite>().alpha = 0 ;
		GameObject.Find("GameManager/table_poker_panels/pnlTable/imgCard5/win").GetComponent<UISprite>().alpha = 0 ;

		// Hide the levelup panel
		GameObject.Find("GameManager/table_poker_panels/pnlLevelUp").GetComponent<UIPanel>().alpha = 0 ;
	
		// Hide the Winner panel
		GameObject.Find("GameManager/table_poker_panels/pnlTable/pnlWinner").GetComponent<UIPanel>().alpha = 0 ;
		// Places the level-up panel at (-180, 73, 0) instantly.
		TweenPosition.Begin ( GameObject.Find("GameManager/table_poker_panels/pnlLevelUp"), 0, new Vector3(-180, 73, 0)) ;

		GameObject.Find("GameManager/table_poker_panels/pnlTable/pnlWinablePot").GetComponent<UIPanel>().alpha = 0 ;
		
		// Hide the waiting panel
		GameObject.Find("pnlControls/pnlWaiting").GetComponent<UIPanel>().alpha = 0 ;
	
		// Each seat goes through the same reset, and all child paths must exist under the cloned
		// panel.
		for(int i=0; i<9; i++) {
			playerPanel[i].GetComponent<UIPanel>().alpha = 0 ;	
			// All three halo particle systems on every seat are stopped at startup.
			playerPanel[i].transform.Find("WinnerEffectHalo").GetComponent<ParticleSystem>().Stop();
			playerPanel[i].transform.Find("SideEffectHalo").GetComponent<ParticleSystem>().Stop();
			playerPanel[i].transform.Find("SplitEffectHalo").GetComponent<ParticleSystem>().Stop();
			
			// Move a little for animation
			Vector3 position = playerPanel[i].GetComponent<UIPanel>().transform.position ;
			position.x += 0.2f ;
			playerPanel[i].GetComponent<UIPanel>().transform.position = position ;
			
			position = playerPanel[i].GetComponent<UIPanel>().transform.position ;
			position.y -= 0.1f ;
			playerPanel[i].GetComponent<UIPanel>().transform.position = position ;
			
			// Hide the dealer button
			playerPanel[i].transform.Find("imgDealer").GetComponent<UISprite>().alpha = 0 ;
			
			// Disable the Profile button at first
			playerPanel[i].transform.Find("btnProfile").GetComponent<UIButton>().isEnabled = false; 
			Debug.Log("******************** btnProfile ******************** playerPanel" + playerPanel[i] + "btnProfile is enabled false") ;

			// Hide the PlayerCards panel
			playerPanel[i].transform.Find("pnlCards").GetComponent<UIPanel>().alpha = 0 ;
			// Hide the PlayerCards panel Cards won icon
			playerPanel[i].transform.Find("pnlCards/cardA/win").GetComponent<UISprite>().alpha = 0 ;
			playerPanel[i].transform.Find("pnlCards/cardB/win").GetComponent<UISprite>().alpha = 0 ;

			// Hide the Winners Icon
			playerPanel[i].transform.Find("imgWinner").GetComponent<UISprite>().alpha = 0 ;
			// Hide the Talking icon
			playerPanel[i].transform.Find("talking").GetComponent<UISprite>().alpha = 0 ;
			// Hide the Mute icon
			playerPanel[i].transform.Find("btnMute").GetComponent<UISprite>().alpha = 0 ;
			// Hide the Gift icon
			playerPanel[i].transform.Find("btnGift").GetComponent<UISprite>().alpha = 0 ;

			// Setup onClick event handlers for player panel
			UIEventListener.Get (GameObject.Find(playerPanel[i].name + "/btnProfile")).onClick = go => btnProfile();
			Debug.Log("******************** btnProfile ******************** playerPanel" + playerPanel[i] + "btnProfile onClick = btnProfile()") ;
			UIEventListener.Get (GameObject.Find(playerPanel[i].name + "/btnGift")).onClick = go => btnGiftPanel();
			UIEventListener.Get (GameObject.Find(playerPanel[i].name + "/btnMute")).onClick = btnMutePlayer;

			// Reset the actions tween
			ResetAction(i) ;
			
		}


		// Set the shifted flag to false
		shiftedMark = false ;
		
		// Hide the positions if the seats is 5
		if(PlayerPrefs.GetString("seats")=="5") {
			GameObject.Find("btnSit1").GetComponent<UIButton>().isEnabled = false;
			GameObject.Find("btnSit3").GetComponent<UIButton>().isEnabled = false;
			GameObject.Find("btnSit5").GetComponent<UIButton>().isEnabled = false;
			GameObject.Find("btnSit7").GetComponent<UIButton>().isEnabled = false;
		}
		
		// Turn on the vibration option on if it's stored
		if ( (PlayerPrefs.HasKey("Vibrate")) && (PlayerPrefs.GetInt("Vibrate") != 1) )
			GameObject.Find("chkVibrate").GetComponent<UIToggle>().value = true ;
		else
			GameObject.Find("chkVibrate").GetComponent<UIToggle>().value = false ;
	
		// Voice always starts unchecked, whatever was stored.
		GameObject.Find("chkVoice").GetComponent<UIToggle>().value = false ;

		// Hide the Sitout button
		GameObject.Find("GameManager/table_poker_panels/pnlTable/btnSitout").GetComponent<UISprite>().alpha = 0 ;
		UIEventListener.Get(GameObject.Find("GameManager/table_poker_panels/pnlTable/btnSitout")).onClick = go => btnPlayerSitout();

		// Hide Microphone icon
		GameObject.Find("GameManager/table_poker_panels/pnlTable/microphone").GetComponent<UISprite>().alpha = 0 ;
		
		// Hide the Addon button
		GameObject.Find("GameManager/table_poker_panels/pnlTable/btnAddon").GetComponent<UISprite>().alpha = 0 ;
		// As with sitout, the addon button is hidden by alpha while its click handler is attached.
		UIEventListener.Get(GameObject.Find("GameManager/table_poker_panels/pnlTable/btnAddon")).onClick = go => btnAddon();
	}




	// After the tween action is completed
	public virtual void ResetActionTween () {
		// UITweener.current is the tweener whose finished callback is running, and its name is
		// that of the panel it animates. For example, "pnlAction4" becomes "4" and then the seat
		// index 4.
		string playerActionPanel = UITweener.current.name ;
		int seat = UnityBuiltins.parseInt(playerActionPanel.Replace("pnlAction","")) ;
		ResetAction(seat);
	}

}
