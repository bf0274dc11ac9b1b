/*
 * Drives the per-seat visuals of a poker table scene. It detaches the socket event handlers before
 * the scene is left, normalises card strings, and resets a seat's panel. It deals, shows and folds
 * hole cards with NGUI tweens, animates action bubbles and the level-up panel, and handles seat
 * clicks that either open a buy-in or toggle a seat's profile controls. Seats 0–8 index the
 * parallel arrays playerPanel, playerAction, playerDealCard1 and playerDealCard2, and each scene
 * object named "btnSit" plus the index supplies that seat's card and action coordinates. The code
 * compares a seat index with myPos - 1 and treats myPos == -1 as not seated, while clickPos
 * remembers the last seat whose profile was toggled.
 */
using System;
using System.Collections;

public partial class scenePoker : UnityEngine.MonoBehaviour {

	/// <summary>
	/// Detaches each named socket event from its handler; btnProfile calls this before loading the
	/// Profile scene, so the table's handlers are removed before the scene changes.
	/// </summary>
	public virtual void unbindSocket() {
		socket.Off("open", TestOpen);
		socket.Off("gotPoker", gotPoker);
		socket.Off("gotSync", gotSync);
		socket.Off("gotChat", gotChat);
		socket.Off("gotRank", gotRank);
		socket.Off("gotJoinGame", gotJoinGame);
		socket.Off("error", TestError);
		socket.Off("close", TestClose);
		socket.Off("gotHeartbeat", gotHeartbeat);
		socket.Off("sitoutRsp", sitoutRsp);
		socket.Off("gotNewGameID", gotNewGameID);
		socket.Off("closeTable", closeTable);
		socket.Off("tableNotice", tableNotice);
		socket.Off("gotTnmAddon", gotTnmAddon);
		socket.Off("gotTableGifts", gotTableGifts);
		socket.Off("gotGiftPurchase", gotGiftPurchase);
	}

	/// <summary>
	/// The replacements run in order, so "10" becomes "T" before the suit letters are lowercased;
	/// for example "10-S" becomes "T-S", then "T-s", then "Ts", while "facedown" and "na" markers
	/// are removed entirely.
	/// </summary>
	public virtual string cleanCard(string card) {		
		card = card.Replace("10", "T");
		card = card.Replace("na", string.Empty);
		card = card.Replace("facedown", string.Empty);
		card = card.Replace("S", "s");
		card = card.Replace("H", "h");
		card = card.Replace("D", "d");
		card = card.Replace("C", "c");
		card = card.Replace("-", string.Empty);
		return card;
	}

	/// <summary>
	/// Resets a seat without destroying anything: the timer and effects are stopped, widgets are
	/// hidden by zero alpha, and the last-gift slot is cleared so the same objects can be reused
	/// for the next occupant.
	/// </summary>
	public virtual void ClearPlayer(int i) { 
		stopTimer(playerPanel[i]);
		// The four halo effects and the fire effect are stopped explicitly, so a winner or all-in
		// effect does not carry over to the seat's next hand.
		playerPanel[i].transform.Find("WinnerEffectHalo").GetComponent<UnityEngine.ParticleSystem>().Stop();
		playerPanel[i].transform.Find("SideEffectHalo").GetComponent<UnityEngine.ParticleSystem>().Stop();
		playerPanel[i].transform.Find("SplitEffectHalo").GetComponent<UnityEngine.ParticleSystem>().Stop();
		playerPanel[i].transform.Find("AllInEffectHalo").GetComponent<UnityEngine.ParticleSystem>().Stop();
		playerPanel[i].transform.Find("fire").GetComponent<UnityEngine.ParticleSystem>().Stop();
		((UIPanel) UnityEngine.GameObject.Find(playerAction[i].name).GetComponent(typeof(UIPanel))).alpha = 0;
		((UIPanel) UnityEngine.GameObject.Find(playerDealCard1[i].name).GetComponent(typeof(UIPanel))).alpha = 0;
		((UIPanel) UnityEngine.GameObject.Find(playerDealCard2[i].name).GetComponent(typeof(UIPanel))).alpha = 0;
		((UISprite) playerPanel[i].transform.Find("pnlFrame/imgFold").GetComponent(typeof(UISprite))).alpha = 0;
		((UISprite) playerPanel[i].transform.Find("timer").GetComponent(typeof(UISprite))).alpha = 0;
		((giftProperty) playerPanel[i].transform.Find("lastGift").GetComponent(typeof(giftProperty))).id = "0";
		((giftProperty) playerPanel[i].transform.Find("lastGift").GetComponent(typeof(giftProperty))).giftExpireGameNo = 0;
		((UITexture) playerPanel[i].transform.Find("lastGift").GetComponent(typeof(UITexture))).mainTexture = null;
		((UITexture) playerPanel[i].transform.Find("lastGift").GetComponent(typeof(UITexture))).material = null;
	}

	/// <summary>
	/// Puts seat p's two deal cards in their final pose at once, with 0.01 second tweens instead of
	/// the dealing animation.
	/// </summary>
	public virtual void showCards(int p) {
		// The local player's own seat hides its deal-card panels, so only other seats show these
		// cards.
		if(myPos > -1 && p == myPos - 1) {
			((UIPanel) UnityEngine.GameObject.Find("UI Root/pnlTable/" + playerDealCard1[p].name).GetComponent(typeof(UIPanel))).alpha = 0;
			((UIPanel) UnityEngine.GameObject.Find("UI Root/pnlTable/" + playerDealCard2[p].name).GetComponent(typeof(UIPanel))).alpha = 0;
		} else {
			// Card positions come from the tableObjPosController on "btnSit" plus p, so each
			// seat's layout is configured in the scene rather than in code.
			TweenPosition.Begin(UnityEngine.GameObject.Find("UI Root/pnlTable/" + playerDealCard1[p].name), 0.01f, new UnityEngine.Vector3(((tableObjPosController) UnityEngine.GameObject.Find("btnSit" + p).GetComponent(typeof(tableObjPosController))).card1x, ((tableObjPosController) UnityEngine.GameObject.Find("btnSit" + p).GetComponent(typeof(tableObjPosController))).card1y, 0));				
			((UIPanel) UnityEngine.GameObject.Find("UI Root/pnlTable/" + playerDealCard1[p].name).GetComponent(typeof(UIPanel))).alpha = 1;
			// Each seat's cards are rotated p * 33 degrees about Vector3.back; seat 3, for
			// example, is turned 99 degrees, matching the angle DealCards uses.
			TweenRotation.Begin(UnityEngine.GameObject.Find("UI Root/pnlTable/" + playerDealCard1[p].name), 0.01f, UnityEngine.Quaternion.AngleAxis(p * 33, UnityEngine.Vector3.back));
			TweenPosition.Begin(UnityEngine.GameObject.Find("UI Root/pnlTable/" + playerDealCard2[p].name), 0.01f, new UnityEngine.Vector3(((tableObjPosController) UnityEngine.GameObject.Find("btnSit" + p).GetComponent(typeof(tableObjPosController))).card2x, ((tableObjPosController) UnityEngine.GameObject.Find("btnSit" + p).GetComponent(typeof(tableObjPosController))).card2y, 0));				
			((UIPanel) UnityEngine.GameObject.Find("UI Root/pnlTable/" + playerDealCard2[p].name).GetComponent(typeof(UIPanel))).alpha = 1;
			TweenRotation.Begin(UnityEngine.GameObject.Find("UI Root/pnlTable/" + playerDealCard2[p].name), 0.01f, UnityEngine.Quaternion.AngleAxis(p * 33, UnityEngine.Vector3.back));
		}
	}

	/// <summary>
	/// Animates one card flying from the deal point to seat p. dealtCards selects which card: 0
	/// deals the first and 1 the second, and 2 or more returns at once. This method only reads
	/// dealtCards, so the caller has to advance it between calls.
	/// </summary>
	public virtual void DealCards(int p) {
		if(dealtCards >= 2) return;
		string panelName = playerDealCard1[p].name;
		int xpos = ((tableObjPosController) UnityEngine.GameObject.Find("btnSit" + p).GetComponent(typeof(tableObjPosController))).card1x;
		int ypos = ((tableObjPosController) UnityEngine.GameObject.Find("btnSit" + p).GetComponent(typeof(tableObjPosController))).card1y;
		// For the second card both the panel and the target coordinates switch to the card2 values
		// of the same seat.
		if(dealtCards == 1) {
			panelName = playerDealCard2[p].name;
			xpos = ((tableObjPosController) UnityEngine.GameObject.Find("btnSit" + p).GetComponent(typeof(tableObjPosController))).card2x;
			ypos = ((tableObjPosController) UnityEngine.GameObject.Find("btnSit" + p).GetComponent(typeof(tableObjPosController))).card2y;
		}
		var tweenObj = TweenPosition.Begin(UnityEngine.GameObject.Find("UI Root/pnlTable/" + panelName), 0.5f, new UnityEngine.Vector3(xpos, ypos, 0));
		// When hand is 5 or more, the card jumps straight into place with no delay or sound.
		// Otherwise it is staggered by seat, so seat 4 starts after 0.4 s and travels for 0.2 s,
		// overriding the 0.5 s given to Begin.
		if(hand >= 5) {
			tweenObj.delay = 0;
			tweenObj.duration = 0;
		} else {
			tweenObj.delay = p * 0.1f;
			tweenObj.duration = 0.2f;
			DealCardSound();
		}			
		// The start point is set after Begin so every card leaves from (12, 200, 0), the same
		// point AnimateFoldCards sends cards back to; Play(true) then runs the tween forward from
		// there.
		tweenObj.from = new UnityEngine.Vector3(12, 200, 0);
		tweenObj.to = new UnityEngine.Vector3(xpos, ypos, 0);
		tweenObj.Play(true);
		// Rotation and fade use the same delay and duration rules as the position tween, so all
		// three finish together for a given seat.
		var tweenRot = TweenRotation.Begin(UnityEngine.GameObject.Find("UI Root/pnlTable/" + panelName), 0.5f, UnityEngine.Quaternion.AngleAxis(p * 33, UnityEngine.Vector3.back));
		if(hand >= 5) {
			tweenRot.delay = 0;
			tweenRot.duration = 0;
		} else {
			tweenRot.delay = p * 0.1f;
			tweenRot.duration = 0.2f;
		}
		tweenRot.Play(true);
		var tweenAlp = TweenAlpha.Begin(UnityEngine.GameObject.Find("UI Root/pnlTable/" + panelName), 0.2f, 1, 0);
		if(hand >= 5) {
			tweenAlp.delay = 0;
			tweenAlp.duration = 0;
		} else {
			tweenAlp.delay = p * 0.1f;
			tweenAlp.duration = 0.2f;
		}
		tweenAlp.Play(true);
	}

	/// <summary>
	/// Loads the clip from Resources on every call and plays it at full volume and normal pitch.
	/// </summary>
	public virtual void DealCardSound() {
		UnityEngine.AudioClip sndFile = (UnityEngine.AudioClip) UnityEngine.Resources.Load("Sounds/deal6", typeof(UnityEngine.AudioClip));
		NGUITools.PlaySound(sndFile, 1f, 1f);
	}
    
	/// <summary>
	/// Coroutine that must be started with StartCoroutine. It acts only on a card that is currently
	/// visible, sending it back to the deal point over 0.5 s and then fading it out.
	/// </summary>
	public virtual IEnumerator AnimateFoldCards(string card) {
		if(((UIPanel) UnityEngine.GameObject.Find("UI Root/pnlTable/" + card).GetComponent(typeof(UIPanel))).alpha > 0) {
			TweenPosition.Begin(UnityEngine.GameObject.Find("UI Root/pnlTable/" + card),0.5f, new UnityEngine.Vector3(12,200,0));
			// The wait matches the 0.5 s move, so the fade starts only after the card has reached
			// the deal point.
			yield return new UnityEngine.WaitForSeconds(0.5f);
			TweenAlpha.Begin(UnityEngine.GameObject.Find("UI Root/pnlTable/" + card),0.3f, 0, 0);
		}
	}

	/// <summary>
	/// A seat whose action is marked folded is left unchanged.
	/// </summary>
	public virtual void ShowAction(int i) {
		Action action = (Action) UnityEngine.GameObject.Find(playerAction[i].name).GetComponent(typeof(Action));
		if(action.folded) return;		
		((UIPanel) UnityEngine.GameObject.Find(playerAction[i].name).GetComponent(typeof(UIPanel))).alpha = 0;
		// The bubble is snapped to the seat's action coordinates, and its widget width is reset to
		// 0. It then grows to 100 over 0.3 s after a 0.3 s delay, giving a reveal effect each time
		// it is shown.
		TweenPosition.Begin(UnityEngine.GameObject.Find(playerAction[i].name), 0.01f, new UnityEngine.Vector3(((tableObjPosController) UnityEngine.GameObject.Find("btnSit" + i).GetComponent(typeof(tableObjPosController))).actionx, ((tableObjPosController) UnityEngine.GameObject.Find("btnSit" + i).GetComponent(typeof(tableObjPosController))).actiony, 0));				
		((UIWidget) UnityEngine.GameObject.Find(playerAction[i].name + "/widget").GetComponent(typeof(UIWidget))).width = 0;
		((UIPanel) UnityEngine.GameObject.Find(playerAction[i].name).GetComponent(typeof(UIPanel))).alpha = 1;
		var tweenWidth = TweenWidth.Begin((UIWidget) UnityEngine.GameObject.Find(playerAction[i].name + "/widget").GetComponent(typeof(UIWidget)), 0.3f, 100);
		tweenWidth.delay = 0.3f;
		tweenWidth.Play(true);
	}

	/// <summary>
	/// Moves an action panel to pos over speed seconds, then fades it out over 0.3 s starting once
	/// the move ends.
	/// </summary>
	public virtual void AnimateAction(UnityEngine.GameObject pnlAction, float speed, UnityEngine.Vector3 pos) {
		TweenPosition.Begin(pnlAction, speed, pos);
		TweenPosition.Begin(pnlAction, speed, pos);
		var tweenAlpha = TweenAlpha.Begin(pnlAction, 0.5f, 0, 0);
		tweenAlpha.delay = speed;
		tweenAlpha.duration = 0.3f;
		tweenAlpha.Play(true);
	}

	/// <summary>
	/// Yields a single frame and does nothing else.
	/// </summary>
	public virtual IEnumerator AnimatePoints() {
		yield return 0;
	}

	/// <summary>
	/// Works as a tween-finished callback: UITweener.current is the tween that just ended, and its
	/// object is faded in. If levelUp is set, the level-up panel also appears, two sounds play, the
	/// current level text is copied in, and four particle effects start.
	/// </summary>
	public virtual void FinishPoints() {
		TweenAlpha.Begin(UnityEngine.GameObject.Find(UITweener.current.name), 0.3f, 1, 0);
		if(levelUp == true) {
			TweenAlpha.Begin(UnityEngine.GameObject.Find("pnlLevelUp"), 0.3f, 1, 0);
			// serialNumber is reused to hold each sound name before it is passed to PlaySoundFile.
			serialNumber = "buychips"; 
			PlaySoundFile(serialNumber);
			serialNumber = "applause2";
			PlaySoundFile(serialNumber);
			((UILabel) UnityEngine.GameObject.Find("pnlLevelUp/lblDetails").GetComponent(typeof(UILabel))).text = ((UILabel) UnityEngine.GameObject.Find("pnlInfo/lblLevel").GetComponent(typeof(UILabel))).text;
			UnityEngine.GameObject.Find("pnlLevelUp/LevelUpEffect1").GetComponent<UnityEngine.ParticleSystem>().Play(true);
			UnityEngine.GameObject.Find("pnlLevelUp/LevelUpEffect2").GetComponent<UnityEngine.ParticleSystem>().Play(true);
			UnityEngine.GameObject.Find("pnlLevelUp/LevelUpEffect3").GetComponent<UnityEngine.ParticleSystem>().Play(true);
			UnityEngine.GameObject.Find("pnlLevelUp/LevelUpEffect4").GetComponent<UnityEngine.ParticleSystem>().Play(true);
		}
		// Cleared on every call, so the level-up panel appears at most once per time levelUp is
		// set.
		levelUp = false;
	}

	/// <summary>
	/// Closes the level-up panel and stops the four effects that FinishPoints started.
	/// </summary>
	public virtual void btnLevelUp() {
		TweenAlpha.Begin(UnityEngine.GameObject.Find("pnlLevelUp"), 0.3f, 0, 0);
		UnityEngine.GameObject.Find("pnlLevelUp/LevelUpEffect1").GetComponent<UnityEngine.ParticleSystem>().Stop();
		UnityEngine.GameObject.Find("pnlLevelUp/LevelUpEffect2").GetComponent<UnityEngine.ParticleSystem>().Stop();
		UnityEngine.GameObject.Find("pnlLevelUp/LevelUpEffect3").GetComponent<UnityEngine.ParticleSystem>().Stop();
		UnityEngine.GameObject.Find("pnlLevelUp/LevelUpEffect4").GetComponent<UnityEngine.ParticleSystem>().Stop();
	}

	/// <summary>
	/// One handler per seat 0–8, for button bindings that take no arguments. Each forwards to
	/// btnSit with its index and then raises that seat's click flag.
	/// </summary>
	public virtual void btnSit0() {
		btnSit(0);
		UnityEngine.Debug.Log("******************** btnProfile ******************** btnSit(0)");
		btnClicked0 = true;
	}

	public virtual void btnSit1() {
		btnSit(1);
		UnityEngine.Debug.Log("******************** btnProfile ******************** btnSit(1)");
		btnClicked1 = true;
	}

	public virtual void btnSit2() {
		btnSit(2);
		UnityEngine.Debug.Log("******************** btnProfile ******************** btnSit(2)");
		btnClicked2 = true;
	}

	public virtual void btnSit3() {
		btnSit(3);
		UnityEngine.Debug.Log("******************** btnProfile ******************** btnSit(3)");
		btnClicked3 = true;
	}

	public virtual void btnSit4() {
		btnSit(4);
		UnityEngine.Debug.Log("******************** btnProfile ******************** btnSit(4)");
		btnClicked4 = true;
	}

	public virtual void btnSit5() {
		btnSit(5);
		UnityEngine.Debug.Log("******************** btnProfile ******************** btnSit(5)");
		btnClicked5 = true;
	}

	public virtual void btnSit6() {
		btnSit(6);
		UnityEngine.Debug.Log("******************** btnProfile ******************** btnSit(6)");
		btnClicked6 = true;
	}

	public virtual void btnSit7() {
		btnSit(7);
		UnityEngine.Debug.Log("******************** btnProfile ******************** btnSit(7)");
		btnClicked7 = true;
	}

	public virtual void btnSit8() {
		btnSit(8);
		UnityEngine.Debug.Log("******************** btnProfile ******************** btnSit(8)");
		btnClicked8 = true;
	}

    /// <summary>
    /// Handles a click on seat pos. An empty seat, one whose name label reads "Loading", offers a
    /// buy-in to an unseated player. An occupied seat toggles its avatar against its profile button
    /// and records whose profile was chosen.
    /// </summary>
    public virtual void btnSit(int pos) {
		// Before handling a new seat, the previously toggled seat, if occupied, has its profile
		// button disabled and its mute sprite hidden, so only one seat shows profile controls at a
		// time.
		if(clickPos > -1 && pos != clickPos && ((UILabel) UnityEngine.GameObject.Find(playerPanel[clickPos].name + "/pnlFrame/lblName").GetComponent(typeof(UILabel))).text != "Loading") {
    		((UIButton) UnityEngine.GameObject.Find(playerPanel[clickPos].name + "/btnProfile").GetComponent(typeof(UIButton))).isEnabled = false;
    		UnityEngine.Debug.Log("******************** btnProfile ******************** playerPanel[clickPos].name " + playerPanel[clickPos].name + " btnProfile is enabled false");
    		((UISprite) UnityEngine.GameObject.Find(playerPanel[clickPos].name + "/btnMute").GetComponent(typeof(UISprite))).alpha = 0;
    	}
    	btnGiftPanelReturn();
    	if(((UILabel) UnityEngine.GameObject.Find(playerPanel[pos].name + "/pnlFrame/lblName").GetComponent(typeof(UILabel))).text == "Loading") {
			// A player who already has a seat gets no buy-in when clicking an empty one.
			if(myPos == -1) {
				((UILabel) vBuyIn.transform.Find("lblTitle").GetComponent(typeof(UILabel))).text = "BUY IN";
				UnityEngine.Debug.Log("********** btnBuyIn **********");
				btnBuyIn(pos);
			}
    	} else {
    		((UILabel) UnityEngine.GameObject.Find(playerPanel[pos].name + "/pnlFrame/lblName").GetComponent(typeof(UILabel))).alpha = 1;
    		((UILabel) UnityEngine.GameObject.Find(playerPanel[pos].name + "/pnlFrame/lblLevel").GetComponent(typeof(UILabel))).alpha = 1;
    		// The "playerProfile" preference is set to an empty string when the clicked seat shows
    		// the local player's own name, and to the clicked name otherwise.
    		if(((UILabel) UnityEngine.GameObject.Find(playerPanel[pos].name + "/pnlFrame/lblName").GetComponent(typeof(UILabel))).text == UnityEngine.PlayerPrefs.GetString("playerName")) UnityEngine.PlayerPrefs.SetString("playerProfile", string.Empty);
    		else UnityEngine.PlayerPrefs.SetString("playerProfile", ((UILabel) UnityEngine.GameObject.Find(playerPanel[pos].name + "/pnlFrame/lblName").GetComponent(typeof(UILabel))).text);
    		// Avatar alpha works as the toggle state: a visible avatar is hidden to reveal the
    		// profile button, and a hidden one is shown again with the button disabled.
    		if(((UIWidget) UnityEngine.GameObject.Find(playerPanel[pos].name + "/pnlFrame/imgAvatar").GetComponent(typeof(UITexture))).alpha == 1) {
    			UnityEngine.Debug.Log("******************** btnProfile ******************** btnProfile is enabled true and imgAvatar alpha = 0");
    			((UITexture) UnityEngine.GameObject.Find(playerPanel[pos].name + "/pnlFrame/imgAvatar").GetComponent(typeof(UITexture))).alpha = 0;
    			// The profile button is enabled for the player's own seat, or for any seat once
    			// the player is seated; an unseated player only sees the avatar hidden.
    			if(pos == myPos - 1) {
    				((UISprite) UnityEngine.GameObject.Find(playerPanel[pos].name + "/btnMute").GetComponent(typeof(UISprite))).alpha = 0;
    				((UIButton) UnityEngine.GameObject.Find(playerPanel[pos].name + "/btnProfile").GetComponent(typeof(UIButton))).isEnabled = true;
				} else if(myPos > -1) {
					UnityEngine.Debug.Log("**************** I'm ****************");
					((UISprite) UnityEngine.GameObject.Find(playerPanel[pos].name + "/btnMute").GetComponent(typeof(UISprite))).alpha = 0;
    				((UIButton) playerPanel[pos].transform.Find("btnProfile").GetComponent(typeof(UIButton))).isEnabled = true;
    			}
			} else {
    			UnityEngine.Debug.Log("******************** btnProfile ******************** btnProfile is enabled false and imgAvatar alpha = 1");
				((UITexture) UnityEngine.GameObject.Find(playerPanel[pos].name + "/pnlFrame/imgAvatar").GetComponent(typeof(UITexture))).alpha = 1;
    			((UIButton) UnityEngine.GameObject.Find(playerPanel[pos].name + "/btnProfile").GetComponent(typeof(UIButton))).isEnabled = false;
    			((UISprite) UnityEngine.GameObject.Find(playerPanel[pos].name + "/btnMute").GetComponent(typeof(UISprite))).alpha = 0;
    		}
    		// Only occupied seats are remembered, so a later click can reset this seat's controls.
    		clickPos = pos;
    	}
	}

	/// <summary>
	/// Stores the table's gameID on usr and "Poker" as the last level. It then detaches the socket
	/// handlers before the Profile scene replaces this one.
	/// </summary>
	public virtual void btnProfile() {
		usr.SetField("gameID", gameID);
		UnityEngine.PlayerPrefs.SetString("lastlevel", "Poker");
		UnityEngine.Debug.Log(gameID);
		unbindSocket();
		UnityEngine.Application.LoadLevel("Profile");
	}

	public virtual void btnMutePlayer(UnityEngine.GameObject go) {
		// Only an exact "notice_on" sprite switches to "_off"; any other name has "_off" replaced
		// by "_on", so "notice_off" becomes "notice_on".
		if(((UISprite) go.GetComponent(typeof(UISprite))).spriteName == "notice_on") ((UISprite) go.GetComponent(typeof(UISprite))).spriteName = ((UISprite) go.GetComponent(typeof(UISprite))).spriteName.Replace("_on", "_off");
		else ((UISprite) go.GetComponent(typeof(UISprite))).spriteName = ((UISprite) go.GetComponent(typeof(UISprite))).spriteName.Replace("_off", "_on");
	}

	public virtual void btnSitPlayEffect(int pos) {
		// Position -1 plays the effect on seat 4's button.
		string panelName = pos == -1 ? "btnSit4" : "btnSit" + pos;
		UnityEngine.GameObject.Find(panelName + "/ButtonPress").GetComponent<UnityEngine.ParticleSystem>().Play(true);
	}

	/// <summary>
	/// Has an empty body.
	/// </summary>
	public virtual void btnStartGame() {
	}

	/// <summary>
	/// Stops the timer on each of the nine seats, skipping panels that are missing or destroyed,
	/// and always returns 0.
	/// </summary>
	public virtual int stopAllPlayers() {
		for(int i = 0; i < 9; i++) {
			if(playerPanel[i]) stopTimer(playerPanel[i]);
		}
		return 0;
	}

	/// <summary>
	/// Stops every seat's timer except the panel whose name equals activePlayerPanel, leaving that
	/// seat's timer running, and always returns 0.
	/// </summary>
	public virtual int stopAllNotActivePlayers() {
		for(int i = 0; i < 9; i++) {
			if(activePlayerPanel != playerPanel[i].name) stopTimer(playerPanel[i]);
		}
		return 0;
	}

}
