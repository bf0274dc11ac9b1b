/*
 * Runs the poker scene's startup and shows the gift icons beside seated players. Gift entries in
 * initTableGift carry playerName, giftExpire and giftId. An entry is matched to a seat by the text
 * of the seat's name label. A gift shows only while its giftExpire is greater than the current
 * game number, read with PlayerPrefs.GetString("gameNo") and int.Parse. Showing a gift writes its
 * expiry and id into the seat's lastGift giftProperty and loads
 * persistentDataPath/gifts/<giftId>.png through setTexture. Start awaits the language text, wires
 * up the UI, lays out the seats and registers the socket handlers before it emits get_sync.
 */
using System.Collections;
using UnityEngine;
using LitJson;
using SocketIO;

public partial class scenePoker : MonoBehaviour
{
	/// <summary>
	/// Checks each gift entry against the nine seats in index order. Example: giftExpire 120 with
	/// gameNo "118" gives 120 &gt; 118, so the gift is shown. With gameNo "120" it is not shown. A
	/// non-numeric value in either field makes int.Parse throw.
	/// </summary>
	public virtual void initTableGifts()
	{
		int pos;
		foreach (JsonData tableGift in initTableGift)
		{
			for (pos=0;pos<9;pos++)
			{
				// Seats whose name label still reads "Loading" are skipped, so a placeholder name
				// is never compared with a gift owner.
				if ((playerPanel[pos].transform.Find("pnlFrame/lblName").GetComponent(typeof(UILabel)) as UILabel).text == "Loading")
				continue;
				// The name must match and the gift must be unexpired. If the name matches but the
				// gift has expired, the scan goes on to the remaining seats.
				if (((playerPanel[pos].transform.Find("pnlFrame/lblName").GetComponent(typeof(UILabel)) as UILabel).text == tableGift["playerName"].ToString())&&(int.Parse(tableGift["giftExpire"].ToString()) > int.Parse(PlayerPrefs.GetString("gameNo"))))
				{
					(playerPanel[pos].transform.Find("lastGift").GetComponent(typeof(giftProperty)) as giftProperty).giftExpireGameNo = int.Parse(tableGift["giftExpire"].ToString());
					(playerPanel[pos].transform.Find("lastGift").GetComponent(typeof(giftProperty)) as giftProperty).id = tableGift["giftId"].ToString();
					setTexture(Application.persistentDataPath+"/gifts/"+tableGift["giftId"].ToString()+".png",playerPanel[pos].transform.Find("lastGift").gameObject);
					// Stops at the first seat that takes the gift, so a name shown at two seats
					// gets the icon only at the lower index.
					break;
				}
			}			
		}
	}
	
	/// <summary>
	/// Handles a single seat that has just been filled. It uses the same expiry rule as
	/// initTableGifts, but only for the seat at pos.
	/// </summary>
	public virtual void assignTableGiftForNewPlayer(int pos, string playerName)
	{
		
		foreach (JsonData tableGift in initTableGift)
		{
			if (playerName == tableGift["playerName"].ToString())
			{
				if (int.Parse(tableGift["giftExpire"].ToString()) > int.Parse(PlayerPrefs.GetString("gameNo")))
				{
					(playerPanel[pos].transform.Find("lastGift").GetComponent(typeof(giftProperty)) as giftProperty).giftExpireGameNo = int.Parse(tableGift["giftExpire"].ToString());
					(playerPanel[pos].transform.Find("lastGift").GetComponent(typeof(giftProperty)) as giftProperty).id = tableGift["giftId"].ToString();
					setTexture(Application.persistentDataPath+"/gifts/"+tableGift["giftId"].ToString()+".png",playerPanel[pos].transform.Find("lastGift").gameObject);
				}
				// The break sits outside the expiry check, so only the first entry with this name
				// is ever considered. If that entry has expired, no gift is shown, even when a
				// later entry for the same name is still current.
				break;
			}
		}			
	}
	
	/// <summary>
	/// When the purchase reply's msg is exactly the success string, nothing is shown. Any other msg
	/// text goes to showMSG.
	/// </summary>
	public virtual void gotGiftPurchase(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] gotGiftPurchase received: " + e.name + " " + e.data);
		JsonData jsonData = JsonMapper.ToObject( e.data.ToString() );
		if (jsonData["msg"].ToString() != "The gift purchase successful!")
			showMSG (jsonData["msg"].ToString());
	}
	
	/// <summary>
	/// Flies giftObj from the sender's seat to the receiver's seat. The receiver's lastGift gets
	/// the new expiry and id at once, and its texture and material are cleared, so the old icon
	/// disappears while the new gift is in flight.
	/// </summary>
	public virtual void AnimateGiftProcess(int fromPos, int toPos, GameObject giftObj, int expireGameNo, int giftId)
	{
		Vector3 targetPosition;
		
		(playerPanel[toPos].transform.Find("lastGift").GetComponent(typeof(giftProperty)) as giftProperty).giftExpireGameNo = expireGameNo;
		(playerPanel[toPos].transform.Find("lastGift").GetComponent(typeof(giftProperty)) as giftProperty).id = giftId.ToString();
		(playerPanel[toPos].transform.Find("lastGift").GetComponent(typeof(UITexture)) as UITexture).mainTexture = null;
		(playerPanel[toPos].transform.Find("lastGift").GetComponent(typeof(UITexture)) as UITexture).material = null;
		// Fades the flying gift in to full opacity over 0.8 seconds, the same length as the first
		// move.
		TweenAlpha.Begin(giftObj,0.8f,1,0);
		
		// The first waypoint is 70 units above the sender's gift anchor. Example: giftx 40 and
		// gifty 100 give a waypoint of (40, 170, 0).
		targetPosition = new Vector3((GameObject.Find("btnSit"+fromPos).GetComponent(typeof(tableObjPosController)) as tableObjPosController).giftx,
									(GameObject.Find("btnSit"+fromPos).GetComponent(typeof(tableObjPosController)) as tableObjPosController).gifty+70,
									0);
		// The final destination is the receiver's gift anchor, with no offset.
		var newPos = new Vector3((GameObject.Find("btnSit"+toPos).GetComponent(typeof(tableObjPosController)) as tableObjPosController).giftx,
									(GameObject.Find("btnSit"+toPos).GetComponent(typeof(tableObjPosController)) as tableObjPosController).gifty,
									0);
		// The second move is started from this tween's onFinished, so the two legs run one after
		// the other rather than at the same time.
		TweenPosition tween = TweenPosition.Begin(giftObj, 0.8f, targetPosition);
		EventDelegate.Add (tween.onFinished, delegate()
		{
			tween.delay = 1;
			TweenPosition tween2 = TweenPosition.Begin(giftObj, 1.5f, newPos);
			// When the gift lands, the properties are written again, the icon texture is loaded
			// from disk onto lastGift, and the flying object is destroyed. The seat therefore
			// shows the new icon only after the animation ends.
			EventDelegate.Add (tween2.onFinished, delegate()
			{
				(playerPanel[toPos].transform.Find("lastGift").GetComponent(typeof(giftProperty)) as giftProperty).giftExpireGameNo = expireGameNo;
				(playerPanel[toPos].transform.Find("lastGift").GetComponent(typeof(giftProperty)) as giftProperty).id = giftId.ToString();
				setTexture(Application.persistentDataPath+"/gifts/"+giftId+".png",playerPanel[toPos].transform.Find("lastGift").gameObject);
				NGUITools.Destroy(giftObj);
			});
		});
		
		
	}

	
	/// <summary>
	/// Start is a coroutine, so everything after the awaited ApplyLang runs only once the
	/// localisation has finished.
	/// </summary>
	public IEnumerator Start () 
	{		
		speed = PlayerPrefs.GetFloat("socketSpeed");
        // Relies on a scene object named "SocketIO" that carries a SocketIOComponent. Every later
        // socket.On, sid read and Emit uses this reference.
        socket = GameObject.Find ("SocketIO").GetComponent("SocketIOComponent") as SocketIOComponent;
		
		(GameObject.Find("pnlWinPot").GetComponent(typeof(UIPanel)) as UIPanel).alpha = 0;
		(GameObject.Find("pnlPlayer").GetComponent(typeof(UIPanel)) as UIPanel).alpha = 0;
		(GameObject.Find("pnlCheckAction").GetComponent(typeof(UIPanel)) as UIPanel).alpha = 0;
		(GameObject.Find("pnlCallAction").GetComponent(typeof(UIPanel)) as UIPanel).alpha = 0;
		(GameObject.Find("pnlBetAction").GetComponent(typeof(UIPanel)) as UIPanel).alpha = 0;
		(GameObject.Find("pnlAllinAction").GetComponent(typeof(UIPanel)) as UIPanel).alpha = 0;

		// loadVocab is a comma-separated list. Random.Range with int arguments excludes the upper
		// bound. For "a,b,c", the index is 0, 1 or 2.
		string loadVocab = PlayerPrefs.GetString("loadVocab");
		string[] loadVocabArray = loadVocab.Split(',');
		// This text load is started but not awaited, so it can finish after ApplyLang.
		StartCoroutine(poker.GetLang(loadVocabArray[UnityEngine.Random.Range(0,loadVocabArray.Length)],"pnlNotify/StaticText"));
		
		yield return StartCoroutine(poker.ApplyLang());
		
		latency = 0;
		// DateTime ticks are 100-nanosecond units, so later differences from timeNow must be
		// scaled to get seconds.
		timeNow = System.DateTime.Now.Ticks;
		
		gameRunning = true;
		// On devices whose model name contains "iPad", the table panel is clipped to a 1224×650
		// rect centred on x, starting at (-612, -250). It is then scaled to 0.8 by a zero-duration
		// tween, which applies the scale at once.
		if (SystemInfo.deviceModel.IndexOf("iPad") > -1)
		{
			(GameObject.Find("pnlTable").GetComponent(typeof(UIPanel)) as UIPanel).SetRect(-612,-250,1224,650);
			TweenScale.Begin(GameObject.Find("pnlTable"),0,new Vector3(0.8f,0.8f,0.8f));
		}
		
		UIEventListener.Get (GameObject.Find("btnCancel")).onClick = go => btnCancelBack();
		UIEventListener.Get (GameObject.Find("btnCancelBack")).onClick = go => btnCancelBack();
		UIEventListener.Get (GameObject.Find("btnBack")).onClick = go => btnBack();
		UIEventListener.Get (GameObject.Find("btnBackNow")).onClick = go => btnBackNow();
		UIEventListener.Get (GameObject.Find("btnStandUp")).onClick = go => btnStandUp();
		UIEventListener.Get (GameObject.Find("btnJump")).onClick = go => btnJump();
		
		// Several buttons share one handler: all three fold buttons call btnFold, two buttons call
		// btnCheck, and three call btnAllin.
		UIEventListener.Get (GameObject.Find("btnAllinFold")).onClick = go => btnFold();
		UIEventListener.Get (GameObject.Find("btnCheckFold")).onClick = go => btnFold();
		UIEventListener.Get (GameObject.Find("btnCallFold")).onClick = go => btnFold();
		
		UIEventListener.Get (GameObject.Find("btnCheck")).onClick = go => btnCheck();
		UIEventListener.Get (GameObject.Find("btnCallCheck")).onClick = go => btnCheck();
		
		UIEventListener.Get (GameObject.Find("btnAllin")).onClick = go => btnAllin();
		UIEventListener.Get (GameObject.Find("btnCallAllin")).onClick = go => btnAllin();
		UIEventListener.Get (GameObject.Find("btnBet")).onClick = go => btnBet();
		UIEventListener.Get (GameObject.Find("btnCheckAllin")).onClick = go => btnAllin();
		
		UIEventListener.Get (GameObject.Find("btnCall")).onClick = go => btnCall();
		UIEventListener.Get (GameObject.Find("btnRaise")).onClick = go => btnRaise();
		
		UIEventListener.Get (GameObject.Find("btnBetCancel")).onClick = go => btnBetCancel();
		UIEventListener.Get (GameObject.Find("btnBetConfirm")).onClick = go => btnBetConfirm();

		UIEventListener.Get (GameObject.Find("btnSit0")).onClick = go => btnSit0();
		UIEventListener.Get (GameObject.Find("btnSit1")).onClick = go => btnSit1();
		UIEventListener.Get (GameObject.Find("btnSit2")).onClick = go => btnSit2();
		UIEventListener.Get (GameObject.Find("btnSit3")).onClick = go => btnSit3();
		UIEventListener.Get (GameObject.Find("btnSit4")).onClick = go => btnSit4();
		UIEventListener.Get (GameObject.Find("btnSit5")).onClick = go => btnSit5();
		UIEventListener.Get (GameObject.Find("btnSit6")).onClick = go => btnSit6();
		UIEventListener.Get (GameObject.Find("btnSit7")).onClick = go => btnSit7();
		UIEventListener.Get (GameObject.Find("btnSit8")).onClick = go => btnSit8();
		
		UIEventListener.Get (GameObject.Find("btnLevelUp")).onClick = go => btnLevelUp();
		
		// These are NGUI onChange lists, so setVibrate and setBetAmount run whenever the toggle or
		// the slider changes.
		EventDelegate.Add((GameObject.Find("chkVibrate").GetComponent(typeof(UIToggle)) as UIToggle).onChange, setVibrate);
		EventDelegate.Add((GameObject.Find("sldBetAmount").GetComponent(typeof(UISlider)) as UISlider).onChange, setBetAmount);
		
		UIEventListener.Get (GameObject.Find("btnCloseChat")).onClick = go => btnCloseChat();
		UIEventListener.Get (GameObject.Find("btnChat")).onClick = go => btnChat();
		// The chat phrase buttons are given btnChatText itself, not a lambda. The handler receives
		// the clicked GameObject and can tell from it which phrase was pressed.
		UIEventListener.Get (GameObject.Find("btnText (0)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (1)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (2)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (3)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (4)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (5)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (6)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (7)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (8)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (9)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (10)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (11)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (12)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (13)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (14)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (15)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (16)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (17)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (18)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (19)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (20)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (21)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (22)")).onClick = btnChatText;
		UIEventListener.Get (GameObject.Find("btnText (22)")).onClick = btnChatText;

		// Auto-fold, auto-call and auto-call-any also receive the clicked GameObject.
		// Auto-check-fold is wrapped because its method takes no argument.
		UIEventListener.Get (GameObject.Find("pnlControls/pnlWaiting/btnAutoFold")).onClick = btnWaitFold;
		UIEventListener.Get (GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold")).onClick = go => btnWaitCheckFold();
		UIEventListener.Get (GameObject.Find("pnlControls/pnlWaiting/btnAutoCall")).onClick = btnWaitCall;
		UIEventListener.Get (GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny")).onClick = btnWaitCallAny;
		
		// Maps the stored language code to a locale for text-to-speech. Each check is independent,
		// so a code not listed here leaves EasyTTSUtil.Initialize uncalled.
		if (PlayerPrefs.GetString("playerLanguage") == "en") EasyTTSUtil.Initialize("en-US", null);
		if (PlayerPrefs.GetString("playerLanguage") == "ar") EasyTTSUtil.Initialize("ar-SA", null);
		if (PlayerPrefs.GetString("playerLanguage") == "cs") EasyTTSUtil.Initialize("cs-CZ", null);
		if (PlayerPrefs.GetString("playerLanguage") == "fr") EasyTTSUtil.Initialize("fr-FR", null);
		if (PlayerPrefs.GetString("playerLanguage") == "de") EasyTTSUtil.Initialize("de-DE", null);
		if (PlayerPrefs.GetString("playerLanguage") == "id") EasyTTSUtil.Initialize("id-ID", null);
		if (PlayerPrefs.GetString("playerLanguage") == "ze") EasyTTSUtil.Initialize("zh-CN", null);
		if (PlayerPrefs.GetString("playerLanguage") == "tr") EasyTTSUtil.Initialize("tr-TR", null);
		if (PlayerPrefs.GetString("playerLanguage") == "es") EasyTTSUtil.Initialize("es-ES", null);
		if (PlayerPrefs.GetString("playerLanguage") == "ko") EasyTTSUtil.Initialize("ko-KR", null);
		if (PlayerPrefs.GetString("playerLanguage") == "th") EasyTTSUtil.Initialize("th-TH", null);
		
		// Only the value 1 shows the "Play Money" label. Any other value blanks it.
		if (PlayerPrefs.GetInt("playMoney") == 1)
			(GameObject.Find("pnlTable/playMoney").GetComponent(typeof(UILabel)) as UILabel).text = "Play Money";
		else
			(GameObject.Find("pnlTable/playMoney").GetComponent(typeof(UILabel)) as UILabel).text = "";
		
		// A seat whose stored x and y are both 0 counts as not yet placed. It is moved to
		// pnlTable/pos<i>, and that position is saved, truncated to int. Example: a local x of
		// 312.7 is stored as 312. Every seat then gets setRelativePos, whether or not it was just
		// placed.
		for (var i=0;i<9;i++)
		{
			if ((GameObject.Find("btnSit"+i).GetComponent(typeof(tableObjPosController)) as tableObjPosController).x == 0 &&
				(GameObject.Find("btnSit"+i).GetComponent(typeof(tableObjPosController)) as tableObjPosController).y == 0)
			{
				// x and y are set in two separate steps, each keeping the button's other
				// coordinates and its z.
				float x = GameObject.Find("pnlTable/pos"+i).transform.localPosition.x;
				GameObject.Find("btnSit"+i).transform.localPosition = new Vector3(x, GameObject.Find("btnSit"+i).transform.localPosition.y, GameObject.Find("btnSit"+i).transform.localPosition.z);

				float y = GameObject.Find("pnlTable/pos"+i).transform.localPosition.y;
				GameObject.Find("btnSit"+i).transform.localPosition = new Vector3(GameObject.Find("btnSit"+i).transform.localPosition.x, y, GameObject.Find("btnSit"+i).transform.localPosition.z);
				
				(GameObject.Find("btnSit"+i).GetComponent(typeof(tableObjPosController)) as tableObjPosController).x = (int)GameObject.Find("pnlTable/pos"+i).transform.localPosition.x;
				(GameObject.Find("btnSit"+i).GetComponent(typeof(tableObjPosController)) as tableObjPosController).y = (int)GameObject.Find("pnlTable/pos"+i).transform.localPosition.y;
			}
			(GameObject.Find("btnSit"+i).GetComponent(typeof(tableObjPosController)) as tableObjPosController).setRelativePos();
		}
		
		// Handlers are registered before get_sync is sent, so the server's reply to it can be
		// handled.
		socket.On("open", TestOpen);
		socket.On("gotPoker", gotPoker);
		socket.On("gotSync", gotSync);
		socket.On("gotChat", gotChat);
		socket.On("gotRank", gotRank);
		socket.On("gotJoinGame", gotJoinGame);
		socket.On("error", TestError);
		socket.On("close", TestClose);
		socket.On("gotHeartbeat", gotHeartbeat);
		socket.On("sitoutRsp", sitoutRsp);
		socket.On("tableNotice", tableNotice);
		socket.On("gotTnmAddon", gotTnmAddon);
		socket.On("gotTableGifts", gotTableGifts);
		socket.On("gotGiftPurchase", gotGiftPurchase);
		socket.On("gotNewGameID", gotNewGameID);
		
        // Adds the socket's sid to usr as socketId before usr is logged and sent with get_sync.
        usr.SetField("socketId", socket.sid);
        Debug.Log(usr);
        socket.Emit("get_sync",usr);
		
        // Pauses for one frame, after which the coroutine ends.
        yield return null;
	}
}
