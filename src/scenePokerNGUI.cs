/*
 * Drives the on-screen side of a poker table built on NGUI: per-seat turn timers, the local
 * player's action panels, board-card reveals, winner highlighting, bet and buy-in slider amounts,
 * sounds and speech. A turn starts when startTimer runs as a coroutine. It animates the active
 * seat and starts its circular timer. For the local user it then picks an action panel and passes
 * it to showControls, which may fire a pre-selected auto action through sendAction instead of
 * showing anything. hideControls fades the action panels out and sets up the "waiting" auto-action
 * buttons. The sprite name on each auto button serves as its on/off state. The methods share
 * callamount, mypot, tablebet, playerbet, mraise and hand, and callamount is recomputed in
 * startTimer and hideControls before showControls reads it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Globalization;
using LitJson;

public partial class scenePoker : MonoBehaviour {

	/// <summary>
	/// Coroutine run at the start of a seat's turn; playerStatus "0" is the only value that starts
	/// the countdown.
	/// </summary>
	public virtual IEnumerator startTimer( string playerStatus){
		if (activePlayerName != myUsername) {
			hideControls(false);
		}
		// Exits when there is no active player or the seat's timer is already filling, so a
		// running countdown is never restarted; stopTimer zeroes fillAmount to allow the next
		// start.
		if (activePlayer == -1) yield break;
		if (GameObject.Find (activePlayerPanel + "/timer").GetComponent<UISprite> ().fillAmount > 0) yield break;

		//Animate Activeplayer Panel
		if (activePlayerPanel != string.Empty) {
			// The local player's panel (pnlPlayer index myPos-1) pulses to 1.4 and settles at 1.3,
			// larger than the other seats, which pulse from 1.0 to 0.9.
			if (myPos != -1 && activePlayerPanel == "pnlPlayer" + (myPos - 1)) {
				TweenScale.Begin (GameObject.Find (activePlayerPanel), 0.05f, new Vector3 (1.4f, 1.4f, 1.4f));
				yield return new WaitForSeconds (0.1f);
				TweenScale.Begin (GameObject.Find (activePlayerPanel), 0.05f, new Vector3 (1.3f, 1.3f, 1.3f));
			} else {
				TweenScale.Begin (GameObject.Find (activePlayerPanel), 0.05f, new Vector3 (1.0f, 1.0f, 1.0f));
				yield return new WaitForSeconds (0.1f);
				TweenScale.Begin (GameObject.Find (activePlayerPanel), 0.05f, new Vector3 (0.9f, 0.9f, 0.9f));
			}
		} else {
			yield break;
		}
		// Blanks the seat button sprite and hides name, level and flag for 0.15 s, then restores
		// the "sit" sprite and full alpha, giving a short flash on the active seat.
		GameObject.Find(activePlayerPanel).transform.parent.gameObject.GetComponent<UIButton>().isEnabled = false;
		GameObject.Find(activePlayerPanel).transform.parent.gameObject.GetComponent<UISprite>().spriteName = "";

		GameObject.Find(activePlayerPanel + "/pnlFrame/lblName").GetComponent<UILabel>().alpha = 0;
		GameObject.Find(activePlayerPanel + "/pnlFrame/lblLevel").GetComponent<UILabel>().alpha = 0;
		GameObject.Find(activePlayerPanel + "/pnlFrame/imgFlag").GetComponent<UISprite>().alpha = 0;
		yield return new WaitForSeconds (0.15f);

		GameObject.Find(activePlayerPanel).transform.parent.gameObject.GetComponent<UISprite>().spriteName = "sit";
		GameObject.Find(activePlayerPanel).transform.parent.gameObject.GetComponent<UIButton>().isEnabled = true;
		GameObject.Find(activePlayerPanel + "/pnlFrame/lblName").GetComponent<UILabel>().alpha = 1;
		GameObject.Find(activePlayerPanel + "/pnlFrame/lblLevel").GetComponent<UILabel>().alpha = 1;
		GameObject.Find(activePlayerPanel + "/pnlFrame/imgFlag").GetComponent<UISprite>().alpha = 1;


		// Rewinds the colour tween so the timer colour starts from its first key each turn.
		GameObject.Find(activePlayerPanel + "/timer").GetComponent<TweenColor>().ResetToBeginning();
		GameObject.Find(activePlayerPanel + "/timer").GetComponent<TweenColor>().enabled = true;
		GameObject.Find(activePlayerPanel + "/pnlFrame/imgBg").GetComponent<UISprite>().spriteName = "backAvatar";
		
		// Only playerStatus "0" starts the countdown. Other values still reset the colour tween
		// and fade the timer in.
		if (playerStatus == "0")
			GameObject.Find(activePlayerPanel + "/timer").GetComponent<CircularTimer>().Run();
		// Fades the timer to alpha 1 over 0.5 s with no delay.
		TweenAlpha.Begin(GameObject.Find(activePlayerPanel + "/timer"), 0.5f, 1, 0);
		if (activePlayerName == myUsername) {

			// Ticks are 100 ns units, so dividing by 10,000,000 gives whole seconds; a second
			// local prompt within 2 s skips vibration, sound and control selection.
			if (((System.DateTime.Now.Ticks - timeLastAction) / 10000000) < 2) {
				yield break;
			}

			timeLastAction = System.DateTime.Now.Ticks;


			if (GameObject.Find("wdgMenu/pnlMenu/chkVibrate").GetComponent<UIToggle>().value) {
				Handheld.Vibrate();
			}

			PlaySoundFile("notify");
			// Example: tablebet 200 and playerbet 50 give callamount 150; with mypot 100 (100 <=
			// 150) the all-in panel is chosen.
			callamount = tablebet - playerbet;
			if (mypot > 0) {
				if (mypot <= callamount) {
					showControls("pnlAllinAction");
				} else if (tablebet > playerbet && mraise != 0) {
					showControls("pnlCallAction");
				} else if (winpot >= tablebet - playerbet) {
					if (mraise != 0) {
						if (tablebet == playerbet && hand != 5) {
							showControls("pnlCheckAction");
						}else{
							showControls ("pnlCallAction");
						}
					}else{
						showControls("pnlCheckAction");
					}
				} else {
					showControls("pnlCallAction");
				}
			} else {
				// A player with no chips gets no action panel.
				hideControls(false);
			} 
		}

	}
	/// <summary>
	/// Clears a seat's turn display: stops the countdown and zeroes its fill, which re-arms the
	/// guard in startTimer.
	/// </summary>
	public virtual void stopTimer(GameObject pnlPlayer){
		GameObject.Find(pnlPlayer.name + "/timer").GetComponent<CircularTimer>().Stop();
		GameObject.Find(pnlPlayer.name + "/timer").GetComponent<UISprite>().fillAmount = 0;
		TweenAlpha.Begin(GameObject.Find(pnlPlayer.name + "/timer"), 0.3f, 1, 0);
		GameObject.Find(pnlPlayer.name + "/pnlFrame/imgBg").GetComponent<UISprite>().spriteName = "backAvatar";
		// The colour tween is disabled and rewound only if it is running, leaving it ready for the
		// next ResetToBeginning in startTimer.
		if (GameObject.Find(pnlPlayer.name + "/timer").GetComponent<TweenColor>().enabled){
			GameObject.Find(pnlPlayer.name + "/timer").GetComponent<TweenColor>().enabled = false;
			GameObject.Find(pnlPlayer.name + "/timer").GetComponent<TweenColor>().ResetToBeginning();
		}
		// Also stops the seat's tracker particles and resets its Orbit component.
		GameObject.Find(pnlPlayer.name + "/tracker").GetComponent<ParticleSystem>().Stop();
		var orbit = (Orbit)GameObject.Find(pnlPlayer.name + "/tracker").GetComponent("Orbit");
		orbit.resetFuture();
	}
	public virtual IEnumerator markWinner( string winner,   JsonData data){
		yield return new WaitForSeconds(0.5f ); 

	}
	/// <summary>
	/// Runs as a tween callback; the winning seat is the object name of UITweener.current, and its
	/// child paths are built from that name.
	/// </summary>
	public virtual void AnimateWin(){
		
		string winner = UITweener.current.name;
		PlaySoundFile("collectchips");
		
		Debug.Log ("Start marking Winners");
		GameObject.Find(  "pnlTable/pnlWinner").GetComponent<UIPanel>().alpha = 1;
		// Dims all five board cards to 0.8 before the winning ones are brought back to full alpha
		// below.
		TweenAlpha.Begin(GameObject.Find(  "pnlTable/imgCard1"), 0.3f, 0.8f, 0);
		TweenAlpha.Begin(GameObject.Find(  "pnlTable/imgCard2"), 0.3f, 0.8f, 0);
		TweenAlpha.Begin(GameObject.Find(  "pnlTable/imgCard3"), 0.3f, 0.8f, 0);
		TweenAlpha.Begin(GameObject.Find(  "pnlTable/imgCard4"), 0.3f, 0.8f, 0);
		TweenAlpha.Begin(GameObject.Find(  "pnlTable/imgCard5"), 0.3f, 0.8f, 0);
		GameObject.Find(  UITweener.current.name + "/imgWinner").GetComponent<UISprite>().alpha = 1;
		
		Debug.Log("SPRITE NAME "+GameObject.Find(  UITweener.current.name + "/imgWinner").GetComponent<UISprite>().spriteName);
		// The halo effect plays only when the winner badge sprite is "winner-win"; the chips
		// effect plays for every winner.
		if (GameObject.Find(  UITweener.current.name + "/imgWinner").GetComponent<UISprite>().spriteName == "winner-win") {
			GameObject.Find(UITweener.current.name + "/WinnerEffectHalo").GetComponent<ParticleSystem>().Play(true);
		}
		
		GameObject.Find(  UITweener.current.name + "/WinnerEffectChips").GetComponent<ParticleSystem>().Play(true);
		// Each entry of winCards is a comma-separated list; for example, "A,B," splits into "A",
		// "B" and "", and the empty entry is skipped. Every board card whose sprite name equals a
		// listed card is set to full alpha and gets its "win" overlay shown.
		foreach (string cardSet in (IEnumerable)winCards) {
			string[] cards = cardSet.Split(',');
			foreach (string card in cards) {
				if (card != string.Empty) {
					if (GameObject.Find("pnlTable/imgCard1").GetComponent<UISprite>().spriteName == card) {
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard1"), 0.3f, 1, 0);
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard1/win"), 0.3f, 1, 0);
					}
					if (GameObject.Find("pnlTable/imgCard2").GetComponent<UISprite>().spriteName == card) {
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard2"), 0.3f, 1, 0);
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard2/win"), 0.3f, 1, 0);
					}
					if (GameObject.Find("pnlTable/imgCard3").GetComponent<UISprite>().spriteName == card) {
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard3"), 0.3f, 1, 0);
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard3/win"), 0.3f, 1, 0);
					}
					if (GameObject.Find("pnlTable/imgCard4").GetComponent<UISprite>().spriteName == card) {
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard4"), 0.3f, 1, 0);
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard4/win"), 0.3f, 1, 0);
					}
					if (GameObject.Find("pnlTable/imgCard5").GetComponent<UISprite>().spriteName == card) {
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard5"), 0.3f, 1, 0);
						TweenAlpha.Begin(GameObject.Find("pnlTable/imgCard5/win"), 0.3f, 1, 0);
					}
				}
			}
		}
		Debug.Log ("Finished marking Winners");



	}

	/// <summary>
	/// Resets the winner display; the loop assumes playerPanel has at least 9 seats, each with the
	/// badge and three halo children.
	/// </summary>
	public virtual void unmarkWinner( string winner ){
		displayedWinners = false;

		GameObject.Find(  "pnlTable/pnlWinner").GetComponent<UIPanel>().alpha = 0;
		GameObject.Find(  "pnlTable/pnlWinablePot").GetComponent<UIPanel>().alpha = 0;
		for (int i=0;i<9;++i) {
			playerPanel[i].transform.Find("imgWinner").GetComponent<UISprite>().alpha = 0;
			playerPanel[i].transform.Find("WinnerEffectHalo").GetComponent<ParticleSystem>().Stop();
			playerPanel[i].transform.Find("SideEffectHalo").GetComponent<ParticleSystem>().Stop();
			playerPanel[i].transform.Find("SplitEffectHalo").GetComponent<ParticleSystem>().Stop();
		}


	}
	/// <summary>
	/// Either fires an armed auto action or shows the given panel. Nothing happens while sitting
	/// out.
	/// </summary>
	public virtual void showControls(string panel){
		if (sitoutStatus)
			return;
		// Auto buttons count as armed when their sprite name equals the "on" name, and only the
		// first armed match acts. Auto-call fires only while autoCall still equals callamount, so
		// a bet change since arming cancels it.
		if( GameObject.Find(  "pnlControls/pnlWaiting/btnAutoFold").GetComponent<UISprite>().spriteName == "btnAutoFold" ) {
			sendAction("fold", 0);
		}else if( GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCall").GetComponent<UISprite>().spriteName == "btnAutoCall" && autoCall == callamount ) {
			sendAction("call", 0);
		}else if( GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCall").GetComponent<UISprite>().spriteName == "btnAutoCheck" && callamount == 0 ) {
			sendAction("check", 0);
		}else if( GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCallAny").GetComponent<UISprite>().spriteName == "btnAutoCallAny" ) {
			if (callamount == 0){
				sendAction("check", 0);
			}else{
				sendAction("call", 0);
			}
		}else if( GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent<UISprite>().spriteName == "btnAutoCheckFold" && callamount == 0) {
			sendAction("check", 0);
		}else if( GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent<UISprite>().spriteName == "btnAutoCheckFold"  ) {
			if (callamount == 0){
				sendAction("check", 0);
			}else{
				sendAction("fold", 0);
			}
		}else{
			
			// Manual path: hide the waiting panel and enable buttons by stack size.
			GameObject.Find(  "pnlControls/pnlWaiting").GetComponent<UIPanel>().alpha = 0;
			// With fewer chips than the big blind, bet and raise are disabled and the check
			// panel's all-in button shows the whole stack.
			if (mypot < bigBlind) {
				GameObject.Find(  "btnBet").GetComponent<UIButton>().isEnabled = false;
				GameObject.Find(  "btnRaise").GetComponent<UIButton>().isEnabled = false;
				GameObject.Find(  "btnCheckAllin").GetComponent<UIButton>().isEnabled = true;
				GameObject.Find(  "pnlCheckAction/btnCheckAllin/Label").GetComponent<UILabel>().text = CurrencyFormat(mypot);
			}else{
				GameObject.Find(  "btnBet").GetComponent<UIButton>().isEnabled = true;
				GameObject.Find(  "btnRaise").GetComponent<UIButton>().isEnabled = true;
				GameObject.Find(  "btnCheckAllin").GetComponent<UIButton>().isEnabled = false;
				// A stack smaller than the minimum raise disables raise and enables call-all-in
				// instead.
				if (mypot < mraise) {
					GameObject.Find(  "btnRaise").GetComponent<UIButton>().isEnabled = false;
					GameObject.Find(  "btnCallAllin").GetComponent<UIButton>().isEnabled = true;
				}else{
					GameObject.Find(  "btnRaise").GetComponent<UIButton>().isEnabled = true;
					GameObject.Find(  "btnCallAllin").GetComponent<UIButton>().isEnabled = false;
				}
			}
			// A fully visible bet panel is left as is and nothing else changes.
			if (GameObject.Find(  "pnlBetAction").GetComponent<UIPanel>().alpha == 1 ) {
				return;
			}else{
				GameObject.Find(  "pnlCheckAction").GetComponent<UIPanel>().alpha = 0;
				GameObject.Find(  "pnlCallAction").GetComponent<UIPanel>().alpha = 0;
				GameObject.Find(  "pnlBetAction").GetComponent<UIPanel>().alpha = 0;
				
				// A positive callamount labels the call, all-in and call-all-in buttons and
				// enables call. With nothing to call, the check variant is enabled instead.
				if (callamount > 0) {
					GameObject.Find(  "pnlCallAction/btnCall/Label").GetComponent<UILabel>().text = CurrencyFormat(callamount);
					GameObject.Find(  "pnlAllinAction/btnAllin/Label").GetComponent<UILabel>().text = CurrencyFormat(mypot);
					GameObject.Find(  "pnlCallAction/btnCallAllin/Label").GetComponent<UILabel>().text = CurrencyFormat(mypot);
					GameObject.Find(  "pnlCallAction/btnCall").GetComponent<UIButton>().isEnabled = true;
					GameObject.Find(  "pnlCallAction/btnCallCheck").GetComponent<UIButton>().isEnabled = false;
				}else{
					GameObject.Find(  "pnlCallAction/btnCall").GetComponent<UIButton>().isEnabled = false;
					GameObject.Find(  "pnlCallAction/btnCallCheck").GetComponent<UIButton>().isEnabled = true;
				}
				
				// The bet panel appears instantly; other panels fade in over 0.3 s.
				if (panel == "pnlBetAction") {
					GameObject.Find(  panel).GetComponent<UIPanel>().alpha = 1;
				}else{
					TweenAlpha.Begin(GameObject.Find(  panel), 0.3f, 1, 0);
				}
			}
		}
	}
	/// <summary>
	/// noWaiting stops the waiting panel from being shown, although its labels and sprites are
	/// still updated.
	/// </summary>
	public virtual void hideControls(bool noWaiting){
		
		callamount = tablebet - playerbet;
		
		TweenAlpha.Begin(GameObject.Find(  "pnlCheckAction"), 0.1f, 0, 0);
		TweenAlpha.Begin(GameObject.Find(  "pnlCallAction"), 0.1f, 0, 0);
		TweenAlpha.Begin(GameObject.Find(  "pnlBetAction"), 0.1f, 0, 0);
		TweenAlpha.Begin(GameObject.Find(  "pnlAllinAction"), 0.1f, 0, 0);
		// The waiting panel is hidden when the stack is empty or the player folded. An unseated
		// player (myPos -1) returns with the panel unchanged.
		if (mypot <= 0) {
			GameObject.Find( "pnlControls/pnlWaiting").GetComponent<UIPanel>().alpha = 0;
		}else{
			if (myAction == "fold") {
				GameObject.Find( "pnlControls/pnlWaiting").GetComponent<UIPanel>().alpha = 0;
			}else{
				if (myPos == -1) {
					return;
				}
				// Auto-action buttons are offered only for hand values 5 through 10; any other
				// value hides them.
				if (hand >= 5 && hand <= 10){
					if (callamount == 0) {
						
						GameObject.Find( "pnlControls/pnlWaiting/btnAutoCall/Label").GetComponent<UILabel>().text = string.Empty;
						GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCall/StaticText").GetComponent<UILabel>().text = "CHECK";
						
					}else{
						// When the call would take the whole stack, the auto-call button becomes
						// ALL-IN. It switches to the off sprite unless it is already an all-in
						// variant, and the call-any button is hidden.
						if (callamount >= mypot) {
							GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCall/StaticText").GetComponent<UILabel>().text = "ALL-IN";
							if (GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCall").GetComponent<UISprite>().spriteName != "btnAutoAllInOff" && GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCall").GetComponent<UISprite>().spriteName != "btnAutoAllIn") {
								GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCall").GetComponent<UISprite>().spriteName = "btnAutoAllInOff";
							}
							GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCall/Label").GetComponent<UILabel>().text = CurrencyFormat(mypot);
							GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCallAny").GetComponent<UISprite>().alpha = 0;
						}else{
							
							GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCall/StaticText").GetComponent<UILabel>().text = "CALL";
							GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCall/Label").GetComponent<UILabel>().text = CurrencyFormat(callamount);
							// A check-state sprite, or an autoCall armed for a different amount,
							// is turned off. A call armed earlier is then not applied to a new
							// amount.
							if (GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCall").GetComponent<UISprite>().spriteName == "btnAutoCheckOff" || GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCall").GetComponent<UISprite>().spriteName == "btnAutoCheck") {
								GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCall").GetComponent<UISprite>().spriteName = "btnAutoCallOff";
							}
							if (autoCall != callamount) {
								GameObject.Find(  "pnlControls/pnlWaiting/btnAutoCall").GetComponent<UISprite>().spriteName = "btnAutoCallOff";
							}
						}
					}   
					if (sitoutStatus == false && noWaiting == false){
						GameObject.Find( "pnlControls/pnlWaiting").GetComponent<UIPanel>().alpha = 1;
					}
				}else if (hand < 5 || hand > 10){
					GameObject.Find( "pnlControls/pnlWaiting").GetComponent<UIPanel>().alpha = 0;
				}
			}
		}
		
		
	}
	/// <summary>
	/// For each of 9 seats whose action bubble is visible, stops that seat's timer and slides the
	/// bubble to (-35, 163, 0) over 0.5 s.
	/// </summary>
	public virtual void animateAwayActions(){
		for (int i=0;i<9;++i) {
			if (GameObject.Find( playerAction[i].name ).GetComponent<UIPanel>().alpha > 0) {
				stopTimer(GameObject.Find(  playerPanel[i].name ));
				AnimateAction(GameObject.Find(  playerAction[i].name ), 0.5f, new Vector3(-35, 163, 0));
			}
		}
	}
	/// <summary>
	/// Clears action bubbles, marks the flop dealt and fades in the first three board cards 0.1 s
	/// apart; showTurn and showRiver do the same for cards 4 and 5.
	/// </summary>
	public virtual IEnumerator showFlop(){

		animateAwayActions();
		yield return new WaitForSeconds(0.1f );
		dealtFlop = true;
		
		TweenAlpha.Begin(GameObject.Find(  "pnlTable/imgCard1"), 0.3f, 1, 0);
		yield return new WaitForSeconds(0.1f );
		TweenAlpha.Begin(GameObject.Find(  "pnlTable/imgCard2"), 0.3f, 1, 0);
		yield return new WaitForSeconds(0.1f );
		TweenAlpha.Begin(GameObject.Find(  "pnlTable/imgCard3"), 0.3f, 1, 0);

	}
	public virtual IEnumerator showTurn(){

		animateAwayActions();
		yield return new WaitForSeconds(0.1f );
		dealtTurn = true;
		TweenAlpha.Begin(GameObject.Find(  "pnlTable/imgCard4"), 0.3f, 1, 0);

	}
	public virtual IEnumerator showRiver(){
		
		animateAwayActions();
		yield return new WaitForSeconds(0.1f );
		dealtRiver = true;
		TweenAlpha.Begin(GameObject.Find(  "pnlTable/imgCard5"), 0.3f, 1, 0);
		
	} 
	public virtual void setBetAmount(){
		
		float currentValue = UIProgressBar.current.value;
		showBetAmount(currentValue);
	}
	/// <summary>
	/// Squaring the slider value gives finer steps at small bets. Example: mypot 1000, mraise 100,
	/// slider 0.5 gives round(0.25 * 900) = 225, so myBetAmount is 325. A full slider gives exactly
	/// mypot.
	/// </summary>
	public virtual void showBetAmount(float currentValue){
		int betAmount = 0;
		// If the minimum raise already covers the stack, the bet is the whole stack. With no raise
		// minimum, the big blind is the floor.
		if (mraise >= mypot) {
			betAmount = (int) mypot;
			myBetAmount = mypot;
		}else if (mraise > 0) {
			betAmount = (int) Mathf.Round(currentValue * currentValue * (mypot - mraise));
			myBetAmount = betAmount + mraise;
		}else{
			betAmount = (int) Mathf.Round(currentValue * currentValue * (mypot - bigBlind));
			myBetAmount = betAmount + bigBlind;
		}
		Debug.Log ("Set bet amount " + CurrencyFormat(myBetAmount));
		GameObject.Find(  "sldBetAmount/Label").GetComponent<UILabel>().text = CurrencyFormat(myBetAmount);
	}
	
	/// <summary>
	/// Empty input gives 0. Invariant culture makes "." the decimal mark on any device locale, and
	/// other unparsable text throws.
	/// </summary>
	public virtual float strToFloat(string val){
		return (val != string.Empty) ? float.Parse(val, CultureInfo.InvariantCulture) : 0;
	}

	public virtual int strToInt(string val){
		return (val != string.Empty) ? int.Parse(val, CultureInfo.InvariantCulture) : 0;
	}
	/// <summary>
	/// "n0" rounds to whole units with group separators of the current culture, e.g. 1234567 shows
	/// as "1,234,567" under en-US.
	/// </summary>
	public virtual string CurrencyFormat( float number){
		return number.ToString("n0");
	}

	public virtual void loadAvatar(  GameObject pnlPlayer, string avatar){
		
	} 



	/// <summary>
	/// Returns without sound when lastSerialNumber equals serialNumber or the name is empty; clips
	/// load from Resources/Sounds.
	/// </summary>
	public virtual void PlaySoundFile(string file ){
		if (lastSerialNumber == serialNumber) return;
		if (file == string.Empty) return;
		try{
			AudioClip actionSound = (AudioClip)Resources.Load("Sounds/" + file, typeof(AudioClip));
			NGUITools.PlaySound(actionSound);
			// Some sounds chain a follow-up: fold at hand 7 or more adds a groan, and allin, raise
			// and collectchips add their own. The follow-up names trigger no further chain.
			if (file == "fold" && hand >= 7) {
				PlaySoundFile("crowd-groan");
			}
			if (file == "allin" )  {
				PlaySoundFile("shock1");
			}
			if (file == "raise" )  {
				PlaySoundFile("shock2");
			}
			if (file == "collectchips") {
				PlaySoundFile("applause1");  
			}
		}catch(Exception e){ 
			Debug.Log("Playing Sound Error: " + e);
		}
	}

	public virtual void setVibrate(){
		// Stores Vibrate as 0 when the toggle is on and 1 when off; code reading this preference
		// must use that mapping.
		if (GameObject.Find(  "chkVibrate").GetComponent<UIToggle>().value) {
			PlayerPrefs.SetInt("Vibrate", 0);
		}else{
			PlayerPrefs.SetInt("Vibrate", 1);
		}
	}
	
	public virtual void TextToSpeech( string sentence){
		if (!GameObject.Find(  "chkVoice").GetComponent<UIToggle>().value || sentence == string.Empty) return;
		// A sentence equal to the last one is dropped. lastStatus is set before the 3-second
		// throttle, so a sentence throttled now is also skipped if repeated later.
		if (lastStatus == sentence) return;
		
		lastStatus = sentence;
		if (((System.DateTime.Now.Ticks - timeLastStatus ) / 10000000) < 3) {
			return;
		}
		timeLastStatus = System.DateTime.Now.Ticks;
		EasyTTSUtil.SpeechAdd(sentence);
	}

	/// <summary>
	/// Example: maxBuyIn 2000 and a bank of 500 give max 500, and a slider at 0.5 gives 250. If
	/// minBuyIn is 400, the amount is raised to 400.
	/// </summary>
	public virtual void setBuyInAmount(){
		float max = maxBuyIn;
		// An add-on on "tables" is capped by the room left, maxBuyIn minus mypot, and its floor is
		// 1 instead of minBuyIn.
		if (tableType == "tables" && vBuyIn.transform.Find(  "lblTitle").GetComponent<UILabel>().text == "ADD ON") {
			max = maxBuyIn - mypot;
		}else if(strToFloat(PlayerPrefs.GetString("playerBankAmount")) < maxBuyIn) {
			max = strToFloat(PlayerPrefs.GetString("playerBankAmount"));
		}
		
		buyInAmount = Mathf.Round(vBuyIn.transform.Find("sldBuyInAmount").GetComponent<UISlider>().value * max);
		if (tableType == "tables" && vBuyIn.transform.Find(  "lblTitle").GetComponent<UILabel>().text == "ADD ON") {
			if (buyInAmount <=0) buyInAmount = 1;
		}else if (buyInAmount < minBuyIn) buyInAmount = minBuyIn;
		
		vBuyIn.transform.Find(  "sldBuyInAmount/Static").GetComponent<UILabel>().text = CurrencyFormat(buyInAmount);
	}
}
