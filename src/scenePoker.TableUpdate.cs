/*
 * Applies one polled JSON snapshot of a poker table to the scene. pollServerResponse parses the
 * response with LitJson, drops snapshots older than the last server time seen, and copies
 * table-wide values (own seat, hand phase, blinds, buy-in limits, pots) into the class's shared
 * fields. It then drives the NGUI widgets from those values, and a loop over the nine seat panels
 * updates names, banks, cards, actions, sit-out overlays and timers. Fields such as lastGameID,
 * lastPoints, chats, dealtCards and shiftedMark carry state between polls, so dialogs and
 * animations fire only when something changes. Any exception while applying a snapshot is logged
 * and unbinds the socket, and a change of hand phase sends the player's visible cards to the
 * server as a rank request.
 */
using UnityEngine;
using UnityScript.Lang;
using LitJson;


public partial class scenePoker : MonoBehaviour
{
	/// <summary>
	/// Seats are numbered from 1 in myPos, with -1 meaning not seated, while panels and per-seat
	/// keys are numbered from 0. So myPos 3 reads playerPanel[2] and keys such as "p2status" and
	/// "cards2a". The value of hand is a phase number that the thresholds below compare against: 1
	/// starts a new hand, 14 shows winners and 15 clears the table.
	/// </summary>
	public virtual void pollServerResponse(object response) {
		// Declared outside the try so the hand-change block at the end can read the same parsed
		// snapshot.
		JsonData r = null;
		
		Debug.Log(response);
		
		// Only a response that Boo's runtime treats as true gets parsed; otherwise the method goes
		// straight to the hand-change check.
		if (Boo.Lang.Runtime.RuntimeServices.ToBool(response)) {			
			r = JsonMapper.ToObject(response.ToString());
							
			try {
				// A gameID of 0 means no snapshot has been applied yet, so the first response
				// fades the notify panel in.
				if (gameID == 0) TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1.0F, 0);
				
				// A snapshot with gameID "0" carries no table, and every UI update below is
				// skipped for it.
				if (r["gameID"].ToString() != "0") {									
					// Out-of-order protection: a snapshot whose time is below the last applied one
					// is ignored, while an equal time is applied again.
					if (serverTime > strToInt(r["time"].ToString())) return;
					// Records local ticks at the moment the server time was accepted, pairing a
					// local clock with serverTime.
					timeNow = System.DateTime.Now.Ticks;
					serverTime = strToInt(r["time"].ToString());
					
					(GameObject.Find("wdgMenu/pnlMenu/lblTableName").GetComponent(typeof(UILabel)) as UILabel).text = r["tablename"].ToString();
				
					// These fields are read later in this call and by other methods of the class,
					// so they are assigned before any UI work uses them.
					shift = strToInt(r["shift"].ToString());
					myPos = strToInt(r["iam"].ToString());
					gameID = strToInt(r["gameID"].ToString());
					hand = strToInt(r["hand"].ToString());
					int pos = strToInt(r["pos"].ToString());
					
					// Phase 1 starts a new hand, so the player's cached hole cards from the last
					// hand are cleared before the seat loop can re-cache them.
					if (hand == 1) {
						mycardA = string.Empty;
						mycardB = string.Empty;
						
						lastSerialNumber = string.Empty;
					}
					
					int i = 0;
						
					// Stored so the gift-expiry check in the seat loop can compare against the
					// current game number.
					PlayerPrefs.SetString("gameNo", r["gameNo"].ToString());
					
					if (myPos > -1) {
						if (UnityBuiltins.parseInt(r["p" + (myPos - 1) + "status"].ToString()) > 0){
							sitoutStatus = true;
							(playerPanel[myPos - 1].transform.Find("pnlFrame/imgFold").GetComponent(typeof(UISprite)) as UISprite).alpha = 1;
							
							(GameObject.Find("pnlTable/btnSitout").GetComponent(typeof(UISprite)) as UISprite).alpha = 1;
							(GameObject.Find("pnlTable/btnSitout/Label").GetComponent(typeof(UILabel)) as UILabel).text = "I'm Back";
							(playerPanel[myPos - 1].transform.Find("pnlFrame/imgFold/Status").GetComponent(typeof(UILabel)) as UILabel).text = "Sit Out";
						}
						else {
							(playerPanel[myPos - 1].transform.Find("pnlFrame/imgFold").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
							
							(GameObject.Find("pnlTable/btnSitout").GetComponent(typeof(UISprite)) as UISprite).alpha = 1;
							(GameObject.Find("pnlTable/btnSitout/Label").GetComponent(typeof(UILabel)) as UILabel).text = "Sit Out";
							(playerPanel[myPos - 1].transform.Find("pnlFrame/imgFold/Status").GetComponent(typeof(UILabel)) as UILabel).text = "";
							sitoutStatus = false;
						}
						
						// The own cards panel stays hidden below phase 4; from phase 5 the panel
						// is faded back in near the end of this method.
						if (hand < 4)
						(playerPanel[myPos - 1].transform.Find("pnlCards").GetComponent(typeof(UIPanel)) as UIPanel).alpha = 0;
						
						(GameObject.Find("btnChat").GetComponent(typeof(UIButton)) as UIButton).isEnabled = true;
					}
					else{
						(GameObject.Find("btnChat").GetComponent(typeof(UIButton)) as UIButton).isEnabled = false;
						(GameObject.Find("pnlTable/btnSitout").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
						// Spectators get no chat and no sit-out button, and cannot be in a sit-out
						// state.
						sitoutStatus = false;
					}
					
					// May be overridden right after by the tableType check, which sets the same
					// button's alpha again.
					if (r.Keys.Contains("addon") && UnityBuiltins.parseInt(r["addon"].ToString()) > 0 && myPos > -1)
					(GameObject.Find("pnlTable/btnAddon").GetComponent(typeof(UISprite)) as UISprite).alpha = 1;
					
					// The inner else pairs with the folded check and the outer else with the
					// tableType check. tableType still holds the previous snapshot's value here
					// because it is reassigned from tableColour further down. A seated, folded
					// player below maxBuyIn sees the add-on button; otherwise the add-on views are
					// closed.
					if (tableType == "tables" && myPos > -1)
					if ( (GameObject.Find(playerAction[myPos - 1].name).GetComponent(typeof(Action)) as Action).folded == true &&
					    (mypot < maxBuyIn))
					(GameObject.Find("pnlTable/btnAddon").GetComponent(typeof(UISprite)) as UISprite).alpha = 1; else {
						(GameObject.Find("pnlTable/btnAddon").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
						NGUITools.SetActive(vAddon, false);
						// The buy-in view is shared with the add-on flow, so it is closed only
						// when its title shows it was opened as an add-on.
						if ((vBuyIn.transform.Find("lblTitle").GetComponent(typeof(UILabel)) as UILabel).text == "ADD ON") NGUITools.SetActive(vBuyIn, false);
					}
					else {
						(GameObject.Find("pnlTable/btnAddon").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
						// Spectators, or any other tableType, never keep the add-on view open.
						NGUITools.SetActive(vAddon, false);
					}
					
					// Community cards still showing the face-down sprite are hidden along with
					// their win highlight, so only dealt board cards stay visible.
					for (i = 1; i < 6; i++)
					if ((GameObject.Find("pnlTable/imgCard" + i).GetComponent(typeof(UISprite)) as UISprite).spriteName == "facedown") {
						(GameObject.Find("pnlTable/imgCard" + i).GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
						(GameObject.Find("pnlTable/imgCard" + i + "/win").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
					}
					
					
					// shiftedMark records whether the seats are laid out around the seated player.
					// Each branch runs once per change of seat state because it flips the flag.
					// Leaving a seat restores every panel to x 72 at scale 0.9 and shifts the seat
					// buttons back.
					if (shiftedMark && myPos == -1){
						for (i = 0; i < 9; i++) {
							var position = playerPanel[i].GetComponent(typeof(UIPanel)).transform.localPosition;
							position.x = 72;
							playerPanel[i].transform.localPosition = position;
							
							playerPanel[i].transform.localScale = new Vector3(0.90f, 0.90f, 0.90f);
							
							(GameObject.Find("btnSit" + i).GetComponent(typeof(tableObjPosController)) as tableObjPosController).shiftBack();
						}
						
						shiftedMark = false;
						// Cached hole cards belong to the seat just left, so they are dropped with
						// the layout.
						mycardA = "";
						mycardB = "";
					}
					else if (!shiftedMark && myPos > -1){
						// Sitting down first normalises all nine panels exactly as the leaving
						// branch does, then enlarges only the own panel.
						for (i = 0; i < 9; i++) {
							var position = playerPanel[i].GetComponent(typeof(UIPanel)).transform.localPosition;
							position.x = 72;
							playerPanel[i].transform.localPosition = position;
							
							playerPanel[i].transform.localScale = new Vector3(0.90f, 0.90f, 0.90f);

							(GameObject.Find("btnSit" + i).GetComponent(typeof(tableObjPosController)) as tableObjPosController).shift();
						}
						
						// The own panel moves to x 110 and grows to scale 1.3, and its winner
						// badge, bank label, particle halos and cards are repositioned and
						// rescaled to fit the larger panel.
						var seatPos = playerPanel[myPos - 1].GetComponent(typeof(UIPanel)).transform.localPosition;
						seatPos.x = 110;
						playerPanel[myPos - 1].transform.localPosition = seatPos;
						
						playerPanel[myPos - 1].transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
						(playerPanel[myPos - 1].transform.Find("imgWinner").GetComponent(typeof(UISprite)) as UISprite).transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
						var winnerPos = (playerPanel[myPos - 1].transform.Find("imgWinner").GetComponent(typeof(UISprite)) as UISprite).transform.localPosition;
						winnerPos.y = 46;
						(playerPanel[myPos - 1].transform.Find("imgWinner").GetComponent(typeof(UISprite)) as UISprite).transform.localPosition = winnerPos;
						var bankPos = (playerPanel[myPos - 1].transform.Find("lblBank").GetComponent(typeof(UILabel)) as UILabel).transform.localPosition;
						bankPos.y = -73;
						(playerPanel[myPos - 1].transform.Find("lblBank").GetComponent(typeof(UILabel)) as UILabel).transform.localPosition = bankPos;
						(playerPanel[myPos - 1].transform.Find("WinnerEffectHalo").GetComponent(typeof(ParticleSystem)) as ParticleSystem).startSize = 0.8f;
						(playerPanel[myPos - 1].transform.Find("SideEffectHalo").GetComponent(typeof(ParticleSystem)) as ParticleSystem).startSize = 0.8f;
						(playerPanel[myPos - 1].transform.Find("SplitEffectHalo").GetComponent(typeof(ParticleSystem)) as ParticleSystem).startSize = 0.8f;
						(playerPanel[myPos - 1].transform.Find("AllInEffectHalo").GetComponent(typeof(ParticleSystem)) as ParticleSystem).startSize = 1.0f;
						(playerPanel[myPos - 1].transform.Find("fire").GetComponent(typeof(ParticleSystem)) as ParticleSystem).startSize = 1.0f;
						
						// Both hole cards share y -41 so they line up under the enlarged frame.
						var cardAPos = (playerPanel[myPos - 1].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite)) as UISprite).transform.localPosition;
						cardAPos.y = -41;
						(playerPanel[myPos - 1].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite)) as UISprite).transform.localPosition = cardAPos;
						var cardBPos = (playerPanel[myPos - 1].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite)) as UISprite).transform.localPosition;
						cardBPos.y = -41;
						(playerPanel[myPos - 1].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite)) as UISprite).transform.localPosition = cardBPos;
						
						(playerPanel[myPos - 1].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite)) as UISprite).transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
						(playerPanel[myPos - 1].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite)) as UISprite).transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
						
						shiftedMark = true;
					}
		
		
					// A negative tomove means nobody is to act; together with phase 14 it stops
					// every player's timer.
					activePlayer = strToInt(r["tomove"].ToString());
					
					if (hand == 14 || activePlayer < 0) stopAllPlayers();
					
					activePlayerName = r["shifttomove"].ToString();
					
					dealer = strToInt(r["dealer"].ToString());
					points = strToInt(r["points"].ToString());
					
					// The colour string becomes the tableType compared in the add-on check of the
					// next snapshot.
					tableType = "table" + r["tableColour"].ToString();
					
					minBuyIn = UnityBuiltins.parseFloat(r["tablelow"].ToString());
					maxBuyIn = UnityBuiltins.parseFloat(r["tablelimit"].ToString());
					
					tournamentStarted = UnityBuiltins.parseInt(r["tournamentStarted"].ToString());
					
					// Only the four tournament keys are handled here; any other languageKey leaves
					// gameRunning untouched.
					if (r["languageKey"].ToString() == "GAME_TOURNAMENT_PAUSED" || r["languageKey"].ToString() == "GAME_TOURNAMENT_MOVINGPLAYERS" || r["languageKey"].ToString() == "GAME_TOURNAMENT_STARTS" || r["languageKey"].ToString() == "GAME_TOURNAMENT_FINISHED") {
						// When players are moved, this table stops running and the server is asked
						// for the new game through linkedId.
						if (r["languageKey"].ToString() == "GAME_TOURNAMENT_MOVINGPLAYERS"){
							gameRunning = false;
							usr.SetField("data", r["linkedId"].ToString());
							socket.Emit("get_newgameid", usr);
						}
						
						if (r["languageKey"].ToString() == "GAME_TOURNAMENT_FINISHED") gameRunning = false;
						
					}
					
					// Runs once per new game id, because lastGameID is updated right after this
					// block.
					if (gameID != lastGameID) {
						usr.SetField("gameID", gameID);
						
						resetWaitControls();
						
						// Counts seats with a non-empty name among names0 to names8. With seats 9
						// and six names, 6 < 9, so a spectator on a table with maxBuyIn above 0
						// gets the buy-in dialog.
						var seatsTaken = 0;
						for (i = 0; i < 9; i++)
						if (r["names" + i].ToString() != "")
						seatsTaken++;
						
						if (myPos == -1 && seatsTaken < UnityBuiltins.parseInt(r["seats"].ToString()) && maxBuyIn > 0) {
							(vBuyIn.transform.Find("lblTitle").GetComponent(typeof(UILabel)) as UILabel).text = "BUY IN";
							// The dialog title is set first so the add-on check can tell a buy-in
							// from an add-on by that label.
							btnBuyIn(-1);
						}
					}
						
					lastGameID = gameID;
					
					// A lastPoints of 0 skips the very first snapshot, so joining a table does not
					// play the points animation.
					if (points != lastPoints && lastPoints != 0) {
						// The level label is compared before it is overwritten with the new level
						// further down; reversing that order would make levelUp always false.
						if ((GameObject.Find("pnlInfo/lblLevel").GetComponent(typeof(UILabel)) as UILabel).text != r["level"].ToString() && (GameObject.Find("pnlInfo/lblLevel").GetComponent(typeof(UILabel)) as UILabel).text != "")
						levelUp = true; else levelUp = false;
						
						StartCoroutine(new PointsRoutine(this).GetEnumerator());
					}
					
					usr.SetField("level", points.ToString());
					PlayerPrefs.SetString("playerLevelPoints", points.ToString());
	
					// Saved so the next snapshot can detect a change in points.
					lastPoints = points;
					
					// dealtCards counts how many snapshots have dealt hole cards, and it restarts
					// below phase 3.
					if (hand < 3) dealtCards = 0;
		
					// The win-pot panel is hidden in phases up to 2 and from 14, and shown in
					// between; a tween starts only when the alpha is not already at its target.
					if (hand <= 2 || hand >= 14) {
						if ((GameObject.Find("pnlWinPot").GetComponent(typeof(UIPanel)) as UIPanel).alpha != 0)
						TweenAlpha.Begin(GameObject.Find("pnlWinPot"), 0.5f, 0.0F, 0);
					}
					else {
						if ((GameObject.Find("pnlWinPot").GetComponent(typeof(UIPanel)) as UIPanel).alpha != 1)
						TweenAlpha.Begin(GameObject.Find("pnlWinPot"), 0.5f, 1.0F, 0);
					}
						
					// The dealer message is appended to the log only when it differs from the
					// previous snapshot's message.
					lastSerialNumber = serialNumber;
					serialNumber = r["dealertxt"].ToString();
					
					if (lastSerialNumber != serialNumber)
					appendDealerTxt(serialNumber);
					
					// When nobody is named to move, the timer on the panel last tracked as active
					// is stopped.
					if (r["shifttomove"].ToString() == "" && activePlayerPanel != "") stopTimer(GameObject.Find(activePlayerPanel));
						
					(GameObject.Find("lblDebug").GetComponent(typeof(UILabel)) as UILabel).text = r["debug"].ToString();
					(GameObject.Find("pnlInfo/lblLevel").GetComponent(typeof(UILabel)) as UILabel).text = r["level"].ToString();
					(GameObject.Find("pnlInfo/prgLevel").GetComponent(typeof(UISlider)) as UIProgressBar).value = strToFloat(r["levelPrg"].ToString());
					
					tablebet = strToFloat( r["tablebet"].ToString() );
					playerbet = strToFloat( r["playerbet"].ToString() );
					mypot = strToFloat( r["mypot"].ToString() );
					
					// A bet string containing "F" marks a fold and takes precedence over the
					// reported action.
					if (myPos >= 0){
						if (r["p" + (myPos - 1) + "bet"].ToString().Contains("F")) myAction = "fold"; else
						myAction = r["p" + (myPos - 1) + "action"].ToString();
					}
					else myAction = "";
					
					winpot = strToFloat( r["winpot"].ToString() );
					mraise = strToFloat( r["mraise"].ToString() );
					smallBlind = UnityBuiltins.parseFloat(r["sb"].ToString());
					bigBlind = UnityBuiltins.parseFloat(r["bb"].ToString());
					
					// Each seat timer runs speed + 2, and the orbit speed is 360 / speed in
					// integer division: speed 20 gives 18. A speed of 0 throws and ends in the
					// catch below.
					for (i = 0; i < 9; i++){
						(playerPanel[i].transform.Find("timer").GetComponent(typeof(CircularTimer)) as CircularTimer).timeToComplete = UnityBuiltins.parseInt(r["speed"].ToString()) + 2;
						
						(playerPanel[i].transform.Find("timer").GetComponent(typeof(TweenColor)) as TweenColor).duration = 5;
						(playerPanel[i].transform.Find("tracker").GetComponent(typeof(Orbit)) as Orbit).speed = 360/UnityBuiltins.parseInt(r["speed"].ToString());
					}
					
					// A chat bubble fades in only when the seat's text is non-empty and differs
					// from the cached text; it is invoked closed after 4 seconds and echoed to the
					// dealer log. Invoke by name needs methods CloseChatWindow0 to
					// CloseChatWindow8 on this class.
					for (i = 0; i < 9; i++){
						(playerPanel[i].transform.Find("pnlBlerb/lblStatic").GetComponent(typeof(UILabel)) as UILabel).text = r["p" + i + "chat"].ToString();
						
						if (chats[i] != r["p" + i + "chat"].ToString() && r["p" + i + "chat"].ToString() != "") {
							TweenAlpha.Begin(GameObject.Find(playerPanel[i].name + "/pnlBlerb"), 0.3f, 1.0F, 0);
							Invoke("CloseChatWindow" + i, 4.0F);
							appendDealerTxt("[8bddfc]" + r["names" + i].ToString() + ":[-] " + r["p" + i + "chat"].ToString());
						}
						else TweenAlpha.Begin(GameObject.Find(playerPanel[i].name + "/pnlBlerb"), 0.3f, 0.0F, 0);
						
						// Updating the cache here makes the same message show only once across
						// polls.
						chats[i] = r["p" + i + "chat"].ToString();
					}
					
					chats = new string[] { r["p0chat"].ToString(), r["p1chat"].ToString(), r["p2chat"].ToString(), r["p3chat"].ToString(), r["p4chat"].ToString(), r["p5chat"].ToString(), r["p6chat"].ToString(), r["p7chat"].ToString(), r["p8chat"].ToString() };
					
					// Winner data is captured only in phase 14. It persists into the next hand
					// until phase below 5 unmarks the winners in the seat loop.
					if (hand == 14) {
						winners = new Array(r["winner1"].ToString(), r["winner2"].ToString(), r["winner3"].ToString(), r["winner4"].ToString(), r["winner5"].ToString());		
						winCards = new Array(r["win1"].ToString(), r["win2"].ToString(), r["win3"].ToString(), r["win4"].ToString(), r["win5"].ToString());
						winTypes = new Array(r["winType1"].ToString(), r["winType2"].ToString(), r["winType3"].ToString(), r["winType4"].ToString(), r["winType5"].ToString());
						winPots = new Array(r["p0potwin"].ToString(), r["p1potwin"].ToString(), r["p2potwin"].ToString(), r["p3potwin"].ToString(), r["p4potwin"].ToString(), r["p5potwin"].ToString(), r["p6potwin"].ToString(), r["p7potwin"].ToString(), r["p8potwin"].ToString());
					}
					
					(GameObject.Find("lblNotify").GetComponent(typeof(UILabel)) as UILabel).text = r["notify"].ToString();
					
					// Text not starting with "[" is flattened: brackets are removed and commas
					// become spaces, so "x,calls [5]" shows as "x calls 5". Text starting with "["
					// is kept as it is.
					var dealerText = r["dealertxt"].ToString();
					if (dealerText.IndexOf("[") != 0) {
						dealerText = dealerText.Replace("[", "");
						dealerText = dealerText.Replace("]", "");
						dealerText = dealerText.Replace(",", " ");
					}
					
					// An empty dealer text leaves the last status message on screen.
					if (dealerText != "")
					(GameObject.Find("lblStatus").GetComponent(typeof(UILabel)) as UILabel).text = dealerText;
					
					TextToSpeech(r["dealertxt"].ToString());
					
					// An empty hand field is treated as no running hand and calls btnStartGame.
					if (r["hand"].ToString() == "") btnStartGame();
					
					if (hand == 15) {
						// In phase 15 all five board cards fade out when the first one is face-up,
						// and the winner panel fades too.
						for (i = 1; i < 6; i++)
						if ((GameObject.Find("pnlTable/imgCard1").GetComponent(typeof(UISprite)) as UISprite).spriteName != "facedown")
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard" + i), 1.0F, 0.0F, 0);
						
						TweenAlpha.Begin(GameObject.Find("pnlTable/pnlWinner"), 1.0F, 0.0F, 0);
					}
					else {
						// "na" leaves a board card's sprite unchanged, so cards already shown keep
						// their face.
						if (r["tablecards0"].ToString() != "na") (GameObject.Find("imgCard1").GetComponent(typeof(UISprite)) as UISprite).spriteName = r["tablecards0"].ToString();
						if (r["tablecards1"].ToString() != "na") (GameObject.Find("imgCard2").GetComponent(typeof(UISprite)) as UISprite).spriteName = r["tablecards1"].ToString();
						if (r["tablecards2"].ToString() != "na") (GameObject.Find("imgCard3").GetComponent(typeof(UISprite)) as UISprite).spriteName = r["tablecards2"].ToString();
						if (r["tablecards3"].ToString() != "na") (GameObject.Find("imgCard4").GetComponent(typeof(UISprite)) as UISprite).spriteName = r["tablecards3"].ToString();
						if (r["tablecards4"].ToString() != "na") (GameObject.Find("imgCard5").GetComponent(typeof(UISprite)) as UISprite).spriteName = r["tablecards4"].ToString();
					}
					
					PlaySoundFile(r["sfx"].ToString());
					
					// From phase 5 to 13, every named seat without "F" in its bet gets showCards.
					if (hand > 4 && hand < 14) {
						for (i = 0; i < 9; i++)
						if (r["p" + i + "bet"].ToString().IndexOf("F") == -1 && r["names" + i].ToString() != "") showCards(i);
					}
					
					// Per-seat pass; both hole card sprites are written from the snapshot before
					// any visibility rules run.
					for (int i1 = 0; i1 < 9; i1++){
						
						var key = "names" + i1;
						
						var cardA = r[ "cards" + i1 + "a" ].ToString();
						var cardB = r[ "cards" + i1 + "b" ].ToString();
						
						(playerPanel[i1].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite)) as UISprite).spriteName = cardA;
						(playerPanel[i1].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite)) as UISprite).spriteName = cardB;
						
						// The own face-up cards are cached and drawn untinted. The cache lets the
						// fold branch below redraw them greyed after the server stops sending
						// them.
						if (myPos > -1 && i1 == myPos - 1 && cardA != "" && cardA != "facedown") {
							mycardA = cardA;
							mycardB = cardB;
							
							(playerPanel[i1].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite)) as UISprite).color = new Color32(255,255,255,255);
							(playerPanel[i1].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite)) as UISprite).color = new Color32(255,255,255,255);
						}
						
						// Win highlights on hole cards are cleared for empty seats and for
						// spectators.
						if (cardA == "" || myPos == -1) {
							(playerPanel[i1].transform.Find("pnlCards/cardA/win").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
							(playerPanel[i1].transform.Find("pnlCards/cardB/win").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
						}
						
						// Fold flags are cleared before phase 3, so the fold animation below can
						// run once in the new hand.
						if (hand < 3) (GameObject.Find(playerAction[i1].name).GetComponent(typeof(Action)) as Action).folded = false;
						
						// The own hand-rank badge hides when the player has no cards or no board
						// card is out yet; other seats' badges are always hidden.
						if (myPos != -1 && myPos - 1 == i1) {
							if (r["cards" + (myPos - 1) + "a"].ToString() == "" || cleanCard(r["tablecards0"].ToString()) == "")
							TweenAlpha.Begin(GameObject.Find("pnlPlayer" + (myPos - 1) + "/HandRank"), 0.3f, 0.0F, 0);
						}
						else {
							if (myPos - 1 != i1) TweenAlpha.Begin(GameObject.Find("pnlPlayer" + i1 + "/HandRank"), 0.3f, 0.0F, 0);
						}
						
						key = "names" + i1;
						
						// An empty seat hides its panel and gets the "Loading" label, so the next
						// occupant is caught by the new-player branch.
						if (r[key].ToString() == "") {
							(playerPanel[i1].transform.Find("pnlFrame/lblName").GetComponent(typeof(UILabel)) as UILabel).text = "Loading";
							(playerPanel[i1].GetComponent(typeof(UIPanel)) as UIPanel).alpha = 0;
							
							ClearPlayer(i1);
						}
						else if ( (playerPanel[i1].transform.Find("pnlFrame/lblName").GetComponent(typeof(UILabel)) as UILabel).text == "Loading" || (playerPanel[i1].transform.Find("pnlFrame/lblName").GetComponent(typeof(UILabel)) as UILabel).text != r[key].ToString() ) {
							// A new occupant, or a changed name, resets the panel and the deal
							// counter before filling in name, bank, gift and country flag.
							dealtCards = 0;
							
							ClearPlayer(i1);
							
							(playerPanel[i1].GetComponent(typeof(UIPanel)) as UIPanel).alpha = 1;
							(playerPanel[i1].transform.Find("pnlFrame/lblName").GetComponent(typeof(UILabel)) as UILabel).text = r[key].ToString();
							
							if (activePlayerName == r[key].ToString())
								activePlayerPanel = playerPanel[i1].name;
							
							// Runs only when a seat's occupant changes, not on every poll.
							assignTableGiftForNewPlayer(i1, r[key].ToString());
							
							key = "pots" + i1;
							(playerPanel[i1].GetComponent(typeof(bank)) as bank).setBank(strToFloat(r[key].ToString()));
							
							key = "avat" + i1;
							
							// The country code is lowercased to serve as the flag sprite name.
							key = "p" + i1 + "country";
							
							(playerPanel[i1].transform.Find("pnlFrame/imgFlag").GetComponent(typeof(UISprite)) as UISprite).spriteName = r[key].ToString().ToLower();
							
							(playerPanel[i1].transform.Find("pnlFrame/imgFold").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
						}
						else {
							// For an unchanged occupant, the panel whose name matches
							// activePlayerName becomes the tracked active panel, and every other
							// panel's timer is stopped.
							if (activePlayerName == (playerPanel[i1].transform.Find("pnlFrame/lblName").GetComponent(typeof(UILabel)) as UILabel).text)
								activePlayerPanel = playerPanel[i1].name;
							else 
								stopTimer(playerPanel[i1]);
						
							// Hole cards are dealt to non-folded seats while dealtCards is 0 or 1
							// in phases 3 to 13, so two snapshots deal before the counter reaches
							// 2.
							if (dealtCards <= 1 && hand >= 3 && hand <= 13) {
						
								key = "p" + i1 + "bet";
								
								if (r[key].ToString().IndexOf("F") == -1)
									DealCards(i1);
							}
							
							// A gift is cleared once its expiry game number is at or below the
							// game number stored from this snapshot.
							if ( ((giftProperty)playerPanel[i1].transform.Find("lastGift").GetComponent(typeof(giftProperty))).giftExpireGameNo <= UnityBuiltins.parseInt(PlayerPrefs.GetString("gameNo")) ) {
								
								(playerPanel[i1].transform.Find("lastGift").GetComponent(typeof(UITexture)) as UITexture).mainTexture = null;
								(playerPanel[i1].transform.Find("lastGift").GetComponent(typeof(UITexture)) as UITexture).material = null;
							}
							
							key = "pots" + i1;
							
							(playerPanel[i1].GetComponent(typeof(bank)) as bank).setBank(strToFloat(r[key].ToString()));
							
							// Integer division: a level value of 250 gives 1 + 2, shown as "Lvl.
							// 3".
							key = "level" + i1;
							
							(playerPanel[i1].transform.Find("pnlFrame/lblLevel").GetComponent(typeof(UILabel)) as UILabel).text = "Lvl. " + (1 + UnityBuiltins.parseInt(r[key].ToString()) / 100);
											
							// Actions are drawn from phase 3 onward and stop once winners have
							// been displayed. A "J" in the bet overrides the action as "joined".
							if (!displayedWinners && hand >= 3) {
								key = "p" + i1 + "action";
								
								action = r[key].ToString();
								
								if (r["p" + i1 + "bet"].ToString().IndexOf("J") > -1) action = "joined";
								
								// After the own fold, the cached hole cards are drawn again in
								// grey so the player still sees them.
								if (myPos > -1 && myPos - 1 == i1 && action == "fold" && mycardA != "") {
									((playerPanel[i1].transform.Find("pnlCards").GetComponent(typeof(UIPanel))) as UIPanel).alpha = 1;
									(playerPanel[i1].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite)) as UISprite).color = new Color32(122,122,122,255);
									(playerPanel[i1].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite)) as UISprite).spriteName = mycardA;
									(playerPanel[i1].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite)) as UISprite).color = new Color32(122,122,122,255);
									(playerPanel[i1].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite)) as UISprite).spriteName = mycardB;
								}
								
								// Betting actions show the last bet amount. ShowAction replays
								// only when the amount or the action sprite changed, which keeps
								// polls from retriggering it.
								if (action == "sb" || action == "bb" || action == "call" || action == "bet" || action == "raise") {
									key = "p" + i1 + "lbet";
									
									if ( (GameObject.Find(playerAction[i1].name + "/widget/lblAmount").GetComponent(typeof(UILabel)) as UILabel).text != r[key].ToString() || (GameObject.Find(playerAction[i1].name + "/imgAction").GetComponent(typeof(UISprite)) as UISprite).spriteName != "act" + action) {
										(GameObject.Find(playerAction[i1].name + "/widget/lblAmount").GetComponent(typeof(UILabel)) as UILabel).text = r[key].ToString().ToUpper();
									
										ShowAction(i1);
									}
								}
								else if ((GameObject.Find(playerAction[i1].name + "/widget/lblAmount").GetComponent(typeof(UILabel)) as UILabel).text !=  action.ToUpper() && action != "") {
									(GameObject.Find(playerAction[i1].name + "/widget/lblAmount").GetComponent(typeof(UILabel)) as UILabel).text = action.ToUpper();
									
									// Other actions show their own name in upper case, again only
									// when the label changes and the action is not empty.
									ShowAction(i1);
									
									// The folded flag lets the two deal-card fold animations start
									// once per hand.
									if (action == "fold" && !(GameObject.Find(playerAction[i1].name).GetComponent(typeof(Action)) as Action).folded) {
										((GameObject.Find(playerAction[i1].name).GetComponent(typeof(Action)) as Action)).folded = true;
										StartCoroutine(AnimateFoldCards(playerDealCard1[i1].name));
										StartCoroutine(AnimateFoldCards(playerDealCard2[i1].name));
									}
									
									if (action == "allin")									
										(playerPanel[i1].transform.Find("AllInEffectHalo").GetComponent(typeof(ParticleSystem)) as ParticleSystem).Play(true);
								}
								
								// The sprite name is built as "act" plus the action, so every
								// action string needs a matching sprite.
								if (action != "")
								(GameObject.Find(playerAction[i1].name + "/imgAction").GetComponent(typeof(UISprite)) as UISprite).spriteName = "act" + action;
								
								// Phase 0 and phases after 13 move the action widget to a fixed
								// point.
								if ( hand == 0 || hand > 13)
									AnimateAction(GameObject.Find(playerAction[i1].name), 0.5f, new Vector3(-35.0f,163.0f,0.0f));
							}
								
							key = "p" + i1 + "streak";
							
							// Phase 14 and phases below 3 stop the all-in halo and hide the two
							// deal-card panels.
							if (hand == 14 || hand < 3) {
								(playerPanel[i1].transform.Find("AllInEffectHalo").GetComponent(typeof(ParticleSystem)) as ParticleSystem).Stop();
								(GameObject.Find(playerDealCard1[i1].name).GetComponent(typeof(UIPanel)) as UIPanel).alpha = 0;
								(GameObject.Find(playerDealCard2[i1].name).GetComponent(typeof(UIPanel)) as UIPanel).alpha = 0;
							}
						
							// The three checks below share this status key. Other seats with a
							// status above 0 show "Sitting Out"; the own seat is handled before
							// the loop.
							key = "p" + i1+ "status";
							
							if (UnityBuiltins.parseInt(r[key].ToString()) > 0 && i1 != myPos - 1) {
								(playerPanel[i1].transform.Find("pnlFrame/imgFold").GetComponent(typeof(UISprite)) as UISprite).alpha = 1;
								(playerPanel[i1].transform.Find("pnlFrame/imgFold/Status").GetComponent(typeof(UILabel)) as UILabel).text = "Sitting Out";
							}
							
							// A fold or join with status 0 shows the fold overlay without text.
							if (r["p" + i1+ "bet" ].ToString().IndexOf("F") != -1 || r["p" + i1 + "bet"].ToString().IndexOf("J") != -1) if (UnityBuiltins.parseInt(r[key].ToString()) == 0) {
								(playerPanel[i1].transform.Find("pnlFrame/imgFold").GetComponent(typeof(UISprite)) as UISprite).alpha = 1;
								(playerPanel[i1].transform.Find("pnlFrame/imgFold/Status").GetComponent(typeof(UILabel)) as UILabel).text = "";
							}
							
							// Neither fold nor join, with status 0, clears the overlay, so a seat
							// returning to play loses it.
							if (r["p" + i1+ "bet"].ToString().IndexOf("F") == -1 && r["p" + i1 + "bet"].ToString().IndexOf("J") == -1 && UnityBuiltins.parseInt(r[key].ToString()) == 0) {
								(playerPanel[i1].transform.Find("pnlFrame/imgFold").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
								(playerPanel[i1].transform.Find("pnlFrame/imgFold/Status").GetComponent(typeof(UILabel)) as UILabel).text = "";
							}
						}
						
						// Exactly the seat equal to dealer gets the dealer badge; if dealer
						// matches no seat index, no badge shows.
						if (dealer == i1) (playerPanel[i1].transform.Find("imgDealer").GetComponent(typeof(UISprite)) as UISprite).alpha = 1;
						else (playerPanel[i1].transform.Find("imgDealer").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
							
						// Timers and wait controls are reset outside phases 5 to 12, so no
						// countdown runs between hands or at showdown.
						if (hand < 5 || hand >= 13) {
							stopTimer(playerPanel[i1]);
							resetWaitControls();
						}
						
						// At showdown hole cards are revealed unless every other player folded.
						// Before phase 5, the previous winners are unmarked and the board and hole
						// cards are hidden.
						if (hand == 14) {												
							if (r["languageKey"].ToString() != "GAME_MSG_ALLFOLD")
							TweenAlpha.Begin(GameObject.Find(playerPanel[i1].name + "/pnlCards"), 0.3F, 1.0F, 0);
						}
						else if (hand < 5) {
							foreach (string splitVal in winners)
								unmarkWinner(splitVal);
							
							winnerCount = 0;
							
							(GameObject.Find("pnlTable/imgCard1").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
							(GameObject.Find("pnlTable/imgCard2").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
							(GameObject.Find("pnlTable/imgCard3").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
							(GameObject.Find("pnlTable/imgCard4").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
							(GameObject.Find("pnlTable/imgCard5").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
							(GameObject.Find("pnlTable/imgCard1/win").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
							(GameObject.Find("pnlTable/imgCard2/win").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
							(GameObject.Find("pnlTable/imgCard3/win").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
							(GameObject.Find("pnlTable/imgCard4/win").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
							(GameObject.Find("pnlTable/imgCard5/win").GetComponent(typeof(UISprite)) as UISprite).alpha = 0;
							 
							TweenAlpha.Begin(GameObject.Find(playerPanel[i1].name + "/pnlCards"), 0.3F, 0.0F, 0);
						}
						
					}
					
					// The counter stops at 2, which ends the dealing step in the seat loop for the
					// rest of the hand.
					if (hand >= 3 && dealtCards != 2) dealtCards++;
					
					// Phases 1 to 4 reset the street flags and put the rake label back at its
					// start point.
					if (hand > 0 && hand < 5) {
						dealtFlop = false;
						dealtTurn = false;
						dealtRiver = false;
						(GameObject.Find("pnlTable/lblRake").GetComponent(typeof(UILabel)) as UILabel).text = "";
						(GameObject.Find("pnlTable/lblRake").GetComponent(typeof(UILabel)) as UILabel).transform.position = new Vector3(24.0f, 162.0f, 0.0f);
						(GameObject.Find("pnlTable/lblRake").GetComponent(typeof(UILabel)) as UILabel).alpha = 1;
					}
					
					// From phase 5 the own cards panel is shown, reached through its seat button
					// path.
					if (hand >= 5 && myPos != -1) TweenAlpha.Begin(GameObject.Find("btnSit" + (myPos - 1) + "/pnlPlayer" + (myPos - 1) + "/pnlCards"), 0.3F, 1.0F, 0);
					
					// Flop, turn and river start from phases 6, 8 and 10, guarded by the dealt
					// flags that phases 1 to 4 cleared.
					if (hand >= 6 && !dealtFlop) StartCoroutine(showFlop());
					if (hand >= 8 && !dealtTurn) StartCoroutine(showTurn());
					if (hand >= 10 && !dealtRiver) StartCoroutine(showRiver());
					
					if (hand <= 1 || hand >= 13) hideControls(false);					
					// The timer coroutine gets the active seat's status string, read with the
					// 0-based activePlayer as key index.
					if (hand >= 5 && hand <= 12 && activePlayer >= 0) StartCoroutine(startTimer( r["p" + activePlayer + "status"].ToString()));
					
					// Winners are shown from phase 14 when the first winner slot is filled, and
					// displayedWinners then stops the action updates in the seat loop.
					if (r["winner1"].ToString() != "" && hand >= 14) {
						(GameObject.Find("pnlTable/pnlWinner/Label").GetComponent(typeof(UILabel)) as UILabel).text = r["dealertxt"].ToString();
						
						// The rake animation plays only for a new rake value that differs from
						// blankBet. It slides from y 162 to 220 over 2 seconds and fades in after
						// 1.7 seconds.
						if ((GameObject.Find("pnlTable/lblRake").GetComponent(typeof(UILabel)) as UILabel).text != r["rake"].ToString() && r["blankBet"].ToString() != r["rake"].ToString()) {
							
							TweenPosition rakeMove = TweenPosition.Begin(GameObject.Find("pnlTable/lblRake"), 0.5f, new Vector3(0,0,0));
							rakeMove.delay = 0.00f;
							rakeMove.duration = 2.0f;
							rakeMove.from = new Vector3(24.0f, 162.0f, 0.0f);
							rakeMove.to = new Vector3(24.0f, 220.00f, 0.0f);
							rakeMove.Play(true);
							
							(GameObject.Find("pnlTable/lblRake").GetComponent(typeof(UILabel)) as UILabel).text = r["rake"].ToString();

							TweenAlpha rakeFade = TweenAlpha.Begin(GameObject.Find("pnlTable/lblRake"), 0.3f, 1.0F, 0);
							rakeFade.delay = 1.7f;
							rakeFade.duration = 0.3f;
							rakeFade.Play(true);
						}
						
						// One coroutine per winner slot, including empty slots captured at phase
						// 14.
						foreach (string splitVal in winners)
							StartCoroutine(new WinnersRoutine(splitVal, this).GetEnumerator());
						
						displayedWinners = true;
					}
					
					// Phase 15 stops the winner effects and fades the winner badge on all nine
					// panels.
					if (hand == 15) {
						for (i = 0; i < 9; i++){
							GameObject.Find(playerPanel[i].name + "/WinnerEffectHalo").GetComponent<ParticleSystem>().Stop();
				      		GameObject.Find(playerPanel[i].name + "/WinnerEffectChips").GetComponent<ParticleSystem>().Stop();
				      		TweenAlpha.Begin(GameObject.Find(playerPanel[i].name + "/imgWinner"), 1.0F, 0.0F, 0);
				      	}
				      }
					
					(GameObject.Find("pnlWinPot/lblPot").GetComponent(typeof(UILabel)) as UILabel).text = r["tablepot"].ToString();
				}
			}
			catch (System.Exception err) {
				// A missing key or a failed parse lands here; the socket is unbound, so no further
				// snapshots are applied.
				Debug.Log("ERROR: " + err);
				unbindSocket();
			}
			
		}
		
		// Runs outside the try, so it is reached even after an exception or a skipped snapshot.
		if (hand != lasthand) {
			// Rank is requested only when seated, past phase 3, holding a card, and with the first
			// board card out.
			if (myPos != -1 && hand > 3 && r["cards" + (myPos - 1) + "a"].ToString() != "" && cleanCard(r["tablecards0"].ToString()) != "") {
				// Builds a quoted, comma-separated card list, e.g. 'a','b','c','d','e'. Turn and
				// river are appended only when non-empty, giving five, six or seven cards.
				string rankCards = "'" + cleanCard(
				r[ "cards" + (myPos - 1) + "a" ].ToString()
				) + "','" + cleanCard(
				r[ "cards" + (myPos - 1) + "b" ].ToString()
				) + "','" + cleanCard(
				r["tablecards0"].ToString()
				) + "','" + cleanCard(
				r["tablecards1"].ToString()
				) + "','" + cleanCard(
				r["tablecards2"].ToString()
				) + "'";
				if (cleanCard( r["tablecards3"].ToString() ) != "") rankCards += ",'" + cleanCard(
				r["tablecards3"].ToString()
				) + "'";
				if (cleanCard( r["tablecards4"].ToString() ) != "") rankCards += ",'" + cleanCard(
				r["tablecards4"].ToString()
				) + "'";
				usr.SetField("data", rankCards);
				socket.Emit("get_rank", usr);
				
			}
			
			// Stored so the rank request runs once per phase change; the action tracking fields
			// restart with it.
			lasthand = hand;
			playerActive = -1;
			timeLastAction = 0;
		}
	}
}
