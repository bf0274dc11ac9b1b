/*
 * Drives the client side of a poker table scene: it wires socket events to handlers, turns player
 * clicks into server requests, and animates seat, chat, gift, menu and buy-in panels. Game actions
 * all go through sendAction. It builds a query-style string in the shared usr object and emits it
 * over the socket. The standUp, jumpTable and leaveGame flags then decide whether a fold becomes a
 * leave, a table jump or a sit-out. Server syncs reset timeNow, and checkLatency, run every frame
 * from Update, uses it to show a signal icon and to retry the socket through trySocket.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

using SocketIO;

	public partial class scenePoker : MonoBehaviour
	{
   /// <summary>
   /// Clears seat i's action icon and amount. A near-instant 0.01 second tween then snaps the
   /// action panel back to the actionx/actiony coordinates stored on that seat's btnSit object.
   /// </summary>
   public void ResetAction(int i)
   {
      GameObject.Find(playerAction[i].name + "/imgAction").GetComponent<UISprite>().spriteName = "";
      GameObject.Find(playerAction[i].name + "/widget/lblAmount").GetComponent<UILabel>().text = "";
      TweenPosition.Begin(GameObject.Find(playerAction[i].name), 0.01f, new Vector3(GameObject.Find("btnSit"+i).GetComponent<tableObjPosController>().actionx, GameObject.Find("btnSit"+i).GetComponent<tableObjPosController>().actiony, 0));
   }
   /// <summary>
   /// Shows seat i's winnings as a chip labelled with winPots[i]. The chip slides from the fixed
   /// table point (-35,142) to the seat over 2 seconds, then fades out over 2 seconds after a 4
   /// second delay.
   /// </summary>
   public void PayoutAction(int i)
   {
      GameObject.Find(playerAction[i].name + "/imgAction").GetComponent<UISprite>().spriteName = "chip";
      GameObject.Find(playerAction[i].name + "/widget/lblAmount").GetComponent<UILabel>().text = Convert.ToString(winPots[i]);
      GameObject.Find(playerAction[i].name).GetComponent<UIPanel>().alpha = 1;

      TweenAlpha.Begin(GameObject.Find("pnlTable/pnlWinPot"), 0.5f, 0, 0);

      Vector3 nextPos = new Vector3(GameObject.Find("btnSit"+i).GetComponent<tableObjPosController>().actionx, GameObject.Find("btnSit"+i).GetComponent<tableObjPosController>().actiony, 0);

      // Begin creates the tween, but from, to, delay and duration are overwritten before
      // Play(true), so the slide always starts at (-35,142) rather than the panel's current
      // position.
      TweenPosition tween = TweenPosition.Begin(GameObject.Find(playerAction[i].name), 2, nextPos);
      tween.delay = 0;
      tween.duration = 2;
      tween.from = new Vector3(-35,142,0);
      tween.to = nextPos;
      tween.Play(true);

      TweenAlpha tween2 = TweenAlpha.Begin(GameObject.Find(playerAction[i].name), 4.0f, 0, 0);
      tween2.delay = 4;
      tween2.duration = 2;

      tween2.Play(true);
   }

   /// <summary>
   /// On socket open, it stores the socket id in usr and requests a full sync right away, so the
   /// table state arrives without waiting for the polling loop.
   /// </summary>
   public void TestOpen(SocketIOEvent e) {
        usr.SetField("socketId",socket.sid);
	    socket.Emit("get_sync",usr);
	    Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
   }
   public void gotPoker(SocketIOEvent e){
      pollServerResponse(e.data);
      if(e.data == null){
   		return;
	  }
   }
   public void gotChat(SocketIOEvent e){
        Debug.Log("[SocketIO] gotChat received: " + e.name + " " + e.data);
   		if(e.data == null){
   			return;
	  	}
   }
   public void gotRank(SocketIOEvent e){
   		if(e.data == null){
   			return;
	  	}
   		updateRank(e.data);
   }
   /// <summary>
   /// Only the response.error field is read. A non-empty value is shown to the player, and a parse
   /// failure or missing key is swallowed, so nothing is shown.
   /// </summary>
   public void gotJoinGame(SocketIOEvent e){
		Debug.Log("[SocketIO] gotJoinGame received: " + e.name + " " + e.data);
		try
		{
			var json = LitJson.JsonMapper.ToObject(e.data.ToString());
			if(json["response"]["error"].ToString() != ""){
				showMSG(json["response"]["error"].ToString());
			}
	  } catch (System.Exception) {

	  }
   }
   public void gotSync(SocketIOEvent e){
		syncServerResponse(e.data);
	  	if(e.data == null){
   			return;
	  	}
   }
   public void gotPlayerMove(SocketIOEvent e){
        Debug.Log("[SocketIO] Move received: " + e.name + " " + e.data);
	  	if(e.data == null){
   			return;

	  	}
   }
   /// <summary>
   /// Each heartbeat reply starts a new HeartBeat coroutine, so the client keeps answering the
   /// server every 45 seconds for as long as replies arrive.
   /// </summary>
   public void gotHeartbeat(SocketIOEvent e){
        Debug.Log("[SocketIO] gotHeartbeat: " + e.name + " " + e.data);
		StartCoroutine(HeartBeat(45));
	  	if(e.data == null){
   			return;
	  	}
   }

   public IEnumerator HeartBeat(int waitTime) {
	  yield return new WaitForSeconds(waitTime);
	    socket.Emit("get_heartbeat",usr);
  }

   public void TestError(SocketIOEvent e) {
        Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
        Debug.Log(e);

   }
    public void TestClose(SocketIOEvent e) {
        Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
    }
    public void btnSendChatTxt()
    {
        // EscapeDataString percent-encodes characters such as & and = in the typed text, so they
        // cannot split the &txt=...&pos=... pairs. The seat position is appended after the text.
        usr.SetField("data","&txt=" + System.Uri.EscapeDataString(GameObject.Find("wdgTxtLogs/pnltxtLogs/txtInput").GetComponent<UIInput>().value) + "&pos=" + myPos);


		socket.Emit("textChat",usr);
        GameObject.Find("wdgTxtLogs/pnltxtLogs/txtInput").GetComponent<UIInput>().value = "";
    }
       public void btnChatText(GameObject go)
    {
        Text(go);
	}
 	/// <summary>
 	/// Closes the chat panel first and sends the chosen button's label text as chat. It then
 	/// schedules ClearChat by name after 3 seconds.
 	/// </summary>
 	public void Text(GameObject go)
 	{
 		btnCloseChat();
        usr.SetField("data","&txt=" + System.Uri.EscapeUriString(go.transform.Find("Label").GetComponent<UILabel>().text) + "&pos=" + myPos);


		socket.Emit("textChat",usr);
		Invoke("ClearChat",3);
    }

	   /* ------------------------- SHOP -------------------------------------- */
    public void btnGiftDrinks()
    {
    // giftPnlFlag records the open tab (0 drinks, 1 foods, 2 emojis, -1 closed). Clicking the tab
    // that is already open returns at once, so its list is not re-shown.
    if ( giftPnlFlag == 0 )
      return;
    else
      NGUITools.SetActive(GameObject.Find("wdgGift/pnlGift/drinksList"), true);
		NGUITools.SetActive(GameObject.Find("wdgGift/pnlGift/foodsList"), false);
    NGUITools.SetActive(GameObject.Find("wdgGift/pnlGift/emojisList"), false);

		GameObject.Find("wdgGift/pnlGift/drinksList").GetComponent<UIPanel>().alpha = 1;
 giftPnlFlag=0;
	  GameObject.Find("wdgGift/pnlGift/btnFoods").GetComponent<UISprite>().spriteName = "btnTabOff";
	  GameObject.Find("wdgGift/pnlGift/btnDrinks").GetComponent<UISprite>().spriteName = "btnTabOn";
    GameObject.Find("wdgGift/pnlGift/btnEmojis").GetComponent<UISprite>().spriteName = "btnTabOff";
    }
    public void btnGiftFoods()
    {
     if ( giftPnlFlag == 1 )
      return;
    else
      NGUITools.SetActive(GameObject.Find("wdgGift/pnlGift/drinksList"), false);
		NGUITools.SetActive(GameObject.Find("wdgGift/pnlGift/foodsList"), true);
   NGUITools.SetActive(GameObject.Find("wdgGift/pnlGift/emojisList"), false);

  	GameObject.Find("wdgGift/pnlGift/foodsList").GetComponent<UIPanel>().alpha = 1;
  giftPnlFlag=1;
	  GameObject.Find("wdgGift/pnlGift/btnFoods").GetComponent<UISprite>().spriteName = "btnTabOn";
	  GameObject.Find("wdgGift/pnlGift/btnDrinks").GetComponent<UISprite>().spriteName = "btnTabOff";
    GameObject.Find("wdgGift/pnlGift/btnEmojis").GetComponent<UISprite>().spriteName = "btnTabOff";

    }
      public void btnGiftEmojis()
    {
     if ( giftPnlFlag == 2 )
      return;
    else
      NGUITools.SetActive(GameObject.Find("wdgGift/pnlGift/drinksList"), false);
		NGUITools.SetActive(GameObject.Find("wdgGift/pnlGift/foodsList"), false);
   NGUITools.SetActive(GameObject.Find("wdgGift/pnlGift/emojisList"), true);

  	GameObject.Find("wdgGift/pnlGift/emojisList").GetComponent<UIPanel>().alpha = 1;
  giftPnlFlag=2;
	  GameObject.Find("wdgGift/pnlGift/btnEmojis").GetComponent<UISprite>().spriteName = "btnTabOn";
	  GameObject.Find("wdgGift/pnlGift/btnDrinks").GetComponent<UISprite>().spriteName = "btnTabOff";
    GameObject.Find("wdgGift/pnlGift/btnFoods").GetComponent<UISprite>().spriteName = "btnTabOff";

    }
    /// <summary>
    /// Setting giftPnlFlag to -1 on close lets the btnGiftDrinks call in btnGiftPanel pass its
    /// guard the next time the panel opens.
    /// </summary>
    public void btnGiftPanelReturn()
    {
         TweenHeight.Begin(GameObject.Find("wdgGift").GetComponent<UIWidget>(), 0.5f, 0);
        TweenAlpha.Begin(GameObject.Find("wdgGift/pnlGift"), 0.3f, 0, 0);
          giftPnlFlag=-1;
    }
    public void btnGiftPanel()
    {
         btnDealerTxtReturn();

	    TweenHeight.Begin(GameObject.Find("wdgGift").GetComponent<UIWidget>(), 0.3f, 822);
        TweenAlpha.Begin(GameObject.Find("wdgGift/pnlGift"), 0.5f, 1, 0);
       // so the drink panel will be displayed when open the feed panel
         btnGiftDrinks();
    }
    /*  --------------------------------------- */
   	public void btnDealerTxtReturn()
	{
	}
	public void btnDealerTxt()
	{
	}
	/// <summary>
	/// Empty text is ignored. Text not starting with "[" has brackets removed and commas turned
	/// into spaces; for example "a[b],c" becomes "ab c". Text that begins with "[" is added
	/// unchanged.
	/// </summary>
	public void appendDealerTxt(string txt)
	{
	    if (txt=="") return;
	 	 if (txt.IndexOf("[")!=0)
		 {
		   txt=txt.Replace("[","");
		   txt=txt.Replace("]","");
		   txt=txt.Replace(","," ");
		 }
		 GameObject.Find("wdgTxtLogs/pnltxtLogs/txtLogs").GetComponent<UITextList>().Add(txt);
	}
    /// <summary>
    /// Sends an empty chat text to the API and waits for the request to finish.
    /// </summary>
    public IEnumerator ClearChat()
    {
        yield return StartCoroutine(poker.api("chat.php?txt="));
    }

    /// <summary>
    /// Runs every frame, so the latency icon and the reconnect check in checkLatency are
    /// re-evaluated continuously.
    /// </summary>
    public void Update() {
     	checkLatency();
    }
       public void btnCloseBuyChips()
    {
     NGUITools.SetActive(vBuyChips, false);
    }
   public void btnBuyInOK()
   {
    	// On tablet tables the buy-in is always the maximum, because btnBuyIn hides the slider for
    	// that table type.
    	if (tableType=="tablet") buyInAmount = maxBuyIn;
    	// The seat is requested only when a seat was clicked and its name label reads "Loading"
    	// (an empty seat); otherwise the server is asked to join without a seat.
    	if (clickPos>-1 && GameObject.Find(playerPanel[clickPos].name+"/pnlFrame/lblName").GetComponent<UILabel>().text=="Loading")
    	{
			usr.SetField("joinGame", "&buyin=" + buyInAmount + "&seat=" + (clickPos+1));
			Debug.Log("************************ joinGame width seat ********************");
		}
		else
		{
			usr.SetField("joinGame", "&buyin=" + buyInAmount);
			Debug.Log("************************ joinGame no seat ********************");
		}

        // An "ADD ON" title on a tables-type table makes this a chip add-on sent as a player move.
        // Only the join path plays the seat effect and clears clickPos.
        if ( tableType == "tables" && vBuyIn.transform.Find("lblTitle").GetComponent<UILabel>().text == "ADD ON")
        {
			Debug.Log("AddON ############");
			usr.SetField("playerMove","&pos=" + myPos + "&playerId=" + PlayerPrefs.GetString("playerId") + "&addon="+buyInAmount);
			socket.Emit("get_playermove",usr);
        }
        else
        {
			socket.Emit("get_joingame",usr);
			btnSitPlayEffect(clickPos);
			clickPos=-1;
		}
        NGUITools.SetActive(vBuyIn, false);
   }

   /// <summary>
   /// Does nothing once tournamentStarted is 1. It records the clicked seat in clickPos, which
   /// btnBuyInOK reads, and shows either the fixed maximum buy-in text or the amount slider.
   /// </summary>
   public void btnBuyIn(int i)
   {
        if (tournamentStarted==1) return;
        // Reset widget here

        if ( tableType == "tablet" )
        {
        	vBuyIn.transform.Find("sldBuyInAmount").GetComponent<UISprite>().alpha = 0;

            vBuyIn.transform.Find("lblTitle").GetComponent<UILabel>().text = "BUY IN";
            vBuyIn.transform.Find("lblInfo").GetComponent<UILabel>().text = "Buy-in for "+CurrencyFormat(maxBuyIn);
        }
        else
        {
        	vBuyIn.transform.Find("sldBuyInAmount").GetComponent<UISprite>().alpha = 1;

        	vBuyIn.transform.Find("lblTitle").GetComponent<UILabel>().text = "BUY IN";
            vBuyIn.transform.Find("lblInfo").GetComponent<UILabel>().text = "Мeнгeн дvнгээ сонгох. ";
        }

        clickPos = i;
        NGUITools.SetActive(vBuyIn, true);
   }

    public void btnCloseBuyIn()
    {
    NGUITools.SetActive(vBuyIn, false);
    }
       /* -------------------------------------  MENU PANEL (backbutton)  -------------------------------------- */
        public void btnBackNow()
    {
        TweenHeight.Begin(GameObject.Find("wdgMenu").GetComponent<UIWidget>(), 0.3f, 822);
        TweenAlpha.Begin(GameObject.Find("wdgMenu/pnlMenu"), 0.5f, 1, 0);
    }
   public void btnBack()
   {
		Debug.Log("************************************************ Leave clicked : "+Time.time+" ************************************************");
   		// Time.time is the same all through a frame, so a second click in the same frame is dropped.
   		if ( Time.time - mLastClickTime < 0.0001f ) {
 			return;
		}
		mLastClickTime = Time.time;
		Debug.Log("************************************************ Last click time : "+mLastClickTime+" ************************************************");

        StartCoroutine(poker.GetLang("Leaving table...","pnlNotify/StaticText"));
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1, 0);
        // standUp makes the fold in sendAction turn into a leave. leaveGame is passed to the
        // server in the sitout request.
        standUp = true;
        leaveGame = true;
        sendAction("fold", 0); // return chips and jumptable,try to leave the table
   }
   public void btnChat()
   {
   TweenHeight.Begin(GameObject.Find("wdgChat").GetComponent<UIWidget>(), 0.3f, 822);
        TweenAlpha.Begin(GameObject.Find("wdgChat/pnlChat"), 0.5f, 1, 0);
   }
   public void btnCloseChat()
   {
           TweenHeight.Begin(GameObject.Find("wdgChat").GetComponent<UIWidget>(), 0.5f, 0);
        TweenAlpha.Begin(GameObject.Find("wdgChat/pnlChat"), 0.3f, 0, 0);
   }
   public void btnCancelBack()
    {
        TweenHeight.Begin(GameObject.Find("wdgMenu").GetComponent<UIWidget>(), 0.5f, 0);
        TweenAlpha.Begin(GameObject.Find("wdgMenu/pnlMenu"), 0.3f, 0, 0);
    }
   public void btnBuyChips()
   {
    	NGUITools.SetActive(vBuyChips, true);
   }
    /* ---------------------------------- GAME ACTIONS ----------------------------------------------------------------- */
    public void btnStandUp()
    {
        StartCoroutine(poker.GetLang("Standing up...","pnlNotify/StaticText"));
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1, 0);
        standUp = true;
        sendAction("fold", 0); // return chips and jumptable,try to leave the table
        btnCancelBack();
    }
     public void btnJump()
    {
        btnCancelBack();
        StartCoroutine(poker.GetLang("Moving table...","pnlNotify/StaticText"));
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1, 0);
        // jumpTable makes the leave that follows the fold call jumpNow instead of sending a
        // sit-out.
        standUp = true;
        jumpTable = true;
        sendAction("fold", 0); // return chips and jumptable,try to leave the table
    }
   public void btnFold(){sendAction("fold",0);}
   public void btnCheck(){sendAction("check",0);}
   public void btnCall(){sendAction("call",0);}
   /// <summary>
   /// Resets the bet slider to 0.02 and records "Bet". The recorded betAction is sent as the bet
   /// type and tells btnBetCancel which action panel to restore.
   /// </summary>
   public void btnBet(){
		GameObject.Find("sldBetAmount").GetComponent<UISlider>().value=0.02f;
        betAction = "Bet";
        showControls("pnlBetAction");
        showBetAmount(0);
    }
    /// <summary>
    /// All-in is a bet of the player's whole stack, mypot.
    /// </summary>
    public void btnAllin(){
        myBetAmount = mypot;
        sendAction("bet", myBetAmount);
    }
    public void btnRaise(){
    	GameObject.Find("sldBetAmount").GetComponent<UISlider>().value=0.02f;
        betAction = "Raise";
        showControls("pnlBetAction");
        showBetAmount(0);
    }
    public void btnBetCancel(){
        GameObject.Find("pnlBetAction").GetComponent<UIPanel>().alpha =0;
        if (betAction == "Bet")
            showControls("pnlCheckAction");
        else
           showControls("pnlCallAction");
    }
    public void btnBetConfirm(){
        sendAction("bet", myBetAmount);

    }
    /// <summary>
    /// Hides the action controls and stops this seat's timer, then builds the request. Seat
    /// positions are 1-based while player panels are numbered from 0, hence myPos-1.
    /// </summary>
    public void sendAction(string action, float amount){
        hideControls(true);
        resetWaitControls();
        if (myPos>-1) stopTimer(GameObject.Find("pnlPlayer"+(myPos-1)));
        waitTime=0;
        string betstr = "";
        if ( action == "bet" ) {
            // c is the amount still needed to match the table bet. For example, tablebet 100 and
            // playerbet 40 give c=60.
            betstr = "action=bet&betamount=" + amount.ToString() + "&type=" + betAction + "&c=" + (tablebet - playerbet);
        } else {
          betstr = "action=" + action;
        }
        // Leave and jump are never emitted as player moves; they only drive the local branches
        // below.
        if ( useSockets && action != "leave" && action != "jump") {
          usr.SetField("playerMove","&" + betstr);
          socket.Emit("get_playermove", usr);
        }
        if (standUp == true){
            // standUp must be cleared before leaveNow, because leaveNow calls sendAction again. If
            // the flag were still set, that inner call would recurse without end. The inner call
            // then handles leave, jump and the bet reset.
            standUp = false;
            leaveNow();
            StartCoroutine(poker.GetLang("Please wait...","pnlNotify/StaticText"));
        }
        else{
           if(action=="leave" ){ // go lobby

                // With jumpTable set, the leave becomes a jump request. The return skips the bet
                // reset here, because the nested jump call already performs it.
                if (jumpTable){
                   jumpNow();
                   return;
                } else {
                    GameObject.Find("pnlNotify/StaticText").GetComponent<UILabel>().text="";
                    TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1, 0);
                    usr.SetField("data","&leaveGame=" + leaveGame);
                    socket.Emit("sitout",usr);
                }
            }
           	callamount = 0;
           	tablebet=0;
           	playerbet=0;
         	resetWaitControls();
        }
    }
    public void jumpNow(){
        sendAction("jump", 0);
    }
    public void leaveNow(){
    Debug.Log("************************************************ function leaveNow() ************************************************");
        sendAction("leave", 0);
    }
    /// <summary>
    /// Ticks count 100 ns, so dividing by 10,000,000 gives seconds since the last sync request set
    /// timeNow. For example, 32 seconds shows signalGood, 38 shows signalPoor, and anything over 40
    /// shows signalConnecting and calls trySocket. When the game is not running, latency is forced
    /// to 0.
    /// </summary>
    public void checkLatency(){
        latency = (DateTime.Now.Ticks-timeNow) /10000000;
        if (gameRunning==false) {
            latency = 0;
        }
        if (latency<=30){
             GameObject.Find("pnlTable/imgLatency").GetComponent<UISprite>().spriteName = "signalExcellent";
        } else if (latency<=35){
            GameObject.Find("pnlTable/imgLatency").GetComponent<UISprite>().spriteName = "signalGood";
        } else if (latency<=40){
            GameObject.Find("pnlTable/imgLatency").GetComponent<UISprite>().spriteName = "signalPoor";
        } else {
            GameObject.Find("pnlTable/imgLatency").GetComponent<UISprite>().spriteName = "signalConnecting";
        }
        if (latency > 40) {
		  trySocket();
        }
    }

    /// <summary>
    /// Latency is checked before timeNow is reset, so it covers the whole time since the previous
    /// sync. With sockets, the request waits speed seconds and the reply arrives through gotSync.
    /// Without sockets, the HTTP reply is handled here directly.
    /// </summary>
    public IEnumerator syncServer(){
        checkLatency();
        timeNow = DateTime.Now.Ticks;
        if ( useSockets == true )
        {
          yield return new WaitForSeconds(speed);
          socket.Emit("get_sync",usr);
        } else {
        	yield return StartCoroutine(poker.api("synchronize.php?"));
        	syncServerResponse(poker.data);
		}
    }

    /// <summary>
    /// The rank value is scaled against 20000 and capped just below full. For example, 15000 fills
    /// the meter to 0.75, and 25000 fills it to 0.99. Nothing is shown when the player has no seat
    /// (myPos -1).
    /// </summary>
    public void updateRank(object response) {
  		var json = LitJson.JsonMapper.ToObject(response.ToString());
    	float rank = float.Parse(json["value"].ToString(), CultureInfo.InvariantCulture);
    	float scaleRank = rank / 20000;
    	if (scaleRank >= 1) {
            scaleRank = 0.99f;
        }
        if ( myPos == -1 ) return;
		TweenAlpha.Begin(GameObject.Find("pnlPlayer"+(myPos-1)+"/HandRank"), 0.5f, 1, 0);
        GameObject.Find("pnlPlayer"+(myPos-1)+"/HandRank/HandMeter").GetComponent<UISprite>().fillAmount = scaleRank;
        GameObject.Find("pnlPlayer"+(myPos-1)+"/HandRank/Rank").GetComponent<UILabel>().text=json["name"].ToString();
    }

    /// <summary>
    /// A sitout field is shown as a notice. If no player panel is active, the current player goes
    /// to the debug label. Otherwise a turn time in the range 1 to 45 starts the countdown. A
    /// missing key throws and skips the rest, but waitTime is reset even for a null response.
    /// </summary>
    public void syncServerResponse(object response) {
    	if ( response != null ) {
          	var json = LitJson.JsonMapper.ToObject(response.ToString());
			try
			{
			  if(json["sitout"].ToString() == "sitout"){
		                StartCoroutine(poker.GetLang(json["message"].ToString(),"pnlNotify/StaticText"));
		                TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1, 0);
			  }

			  if (activePlayerPanel==""){
		          GameObject.Find("lblDebug").GetComponent<UILabel>().text ="No active " + json["xtplayer"].ToString();
			  } else {
			 	int stime = strToInt(json["xttime"].ToString());
			    if (stime <= 45 && stime > 0) {
				  StartCoroutine(startTimer("0"));
			    }
              }

			} catch (System.Exception) {
			  // ignore this error
			}
        }
        waitTime = resetWaitTime;
    }


    /// <summary>
    /// Socket mode only emits the request, and the reply arrives through gotPoker. HTTP mode waits
    /// for the response and processes poker.data at once.
    /// </summary>
    public IEnumerator pollServer(){
	    if ( useSockets == true )
	    {
	      yield return new WaitForSeconds(speed);
	      socket.Emit("get_poker", usr);
 		 } else {
          yield return StartCoroutine(poker.api("get_poker.php?f=1"));
          pollServerResponse(poker.data);
		}
    }

    public void SocketUpdate(string data){ pollServerResponse(data); }

    /// <summary>
    /// Each call raises errorRetry, resets the latency clock and asks for a sync. Once errorRetry
    /// is above 3, which is the fifth call with nothing here resetting it, the socket is unbound
    /// and the Error scene is loaded instead.
    /// </summary>
    public void trySocket() {
	  try {
	      if (errorRetry > 3) {
	      		unbindSocket();
	      		Application.LoadLevel("Error");
	      }  else {
		    latency=0;
            timeNow = DateTime.Now.Ticks;
            errorRetry=errorRetry+1;
		    socket.Emit("get_sync",usr);
		  }
	  } catch (System.Exception e){
	      Debug.Log("ERROR: " + e);
	  }
    }

		/// <summary>
		/// Each CloseChatWindowN method fades out the speech bubble of player panel N. There is one
		/// method for each panel index from 0 to 8.
		/// </summary>
		public void CloseChatWindow1(){
			   TweenAlpha.Begin(GameObject.Find(playerPanel[1].name+"/pnlBlerb"), 0.3f, 0, 0);
        }
          public void CloseChatWindow2(){
			   TweenAlpha.Begin(GameObject.Find(playerPanel[2].name+"/pnlBlerb"), 0.3f, 0, 0);
        }
          public void CloseChatWindow3(){
			   TweenAlpha.Begin(GameObject.Find(playerPanel[3].name+"/pnlBlerb"), 0.3f, 0, 0);
        }
         public void CloseChatWindow4(){
			   TweenAlpha.Begin(GameObject.Find(playerPanel[4].name+"/pnlBlerb"), 0.3f, 0, 0);
        }
           public void CloseChatWindow5(){
			   TweenAlpha.Begin(GameObject.Find(playerPanel[5].name+"/pnlBlerb"), 0.3f, 0, 0);
        }
          public void CloseChatWindow6(){
			   TweenAlpha.Begin(GameObject.Find(playerPanel[6].name+"/pnlBlerb"), 0.3f, 0, 0);
        }
          public void CloseChatWindow7(){
			   TweenAlpha.Begin(GameObject.Find(playerPanel[7].name+"/pnlBlerb"), 0.3f, 0, 0);
        }
           public void CloseChatWindow8(){
			   TweenAlpha.Begin(GameObject.Find(playerPanel[8].name+"/pnlBlerb"), 0.3f, 0, 0);
        }
           public void CloseChatWindow0(){
			   TweenAlpha.Begin(GameObject.Find(playerPanel[0].name+"/pnlBlerb"), 0.3f, 0, 0);
        }
}
