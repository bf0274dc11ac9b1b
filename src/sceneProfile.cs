/*
 * Drives a player profile screen. Awake finds the SocketIO component, subscribes to its events and
 * wires the cash-out slider. Start builds the usr JSON payload that every later emit reuses, binds
 * the buttons, parks and hides the history, hand and cash-out panels, and asks for the profile.
 * Server replies arrive in gotProfile and gotHistory, which fill labels and rebuild the history
 * table; the shared group and playMoney flags decide which request is sent and which row template
 * is cloned. Every scene change first calls unbindSocket, which removes the handlers that Awake
 * added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityScript.Lang;
using SocketIO;

/// <summary>
/// A scene component whose fields hold the panels, the socket payload and the cash-out state shared
/// by all the handlers below.
/// </summary>
[System.Serializable]
public class sceneProfile : MonoBehaviour
{
	/// <summary>
	/// Created and initialised in Awake, then used for localisation and for string-to-float
	/// parsing.
	/// </summary>
	public Poker poker;
	
	public SocketIOComponent socket;
	
	/// <summary>
	/// A payload object sent with every socket emit; only its "data" field changes per request,
	/// holding a query string for the server.
	/// </summary>
	public JSONObject usr;
	
	/// <summary>
	/// Selects real-money (false) or play-money (true) history; it goes into each history query and
	/// picks the balance formula in day rows.
	/// </summary>
	public bool playMoney;
	
	public GameObject vHistory;
	
	/// <summary>
	/// True means the history grid shows per-day summary rows; false means it shows the individual
	/// hands of one chosen day.
	/// </summary>
	public bool group = true;
	
	public GameObject vHand;
	
	public GameObject vCashOut;
	
	/// <summary>
	/// Set only by setCashOutAmount; btnCash refuses to send while it is 0.
	/// </summary>
	public int cashAmount = 0;
	
	/// <summary>
	/// When playerProfile is set, the screen shows another player's profile, so logout is disabled.
	/// </summary>
	public virtual void  Awake()
	{
		if (PlayerPrefs.GetString("playerProfile") != string.Empty)
		{
			((UIButton) GameObject.Find("btnLogout").GetComponent(typeof(UIButton))).isEnabled = false;
		}
		
		// The scene shows the slider's value in its Percent label, which setCashOutAmount reads.
		EventDelegate.Add(((UISlider) GameObject.Find("pnlCashOut/cashout_scroll").GetComponent(typeof(UISlider))).onChange, ((UILabel) GameObject.Find("pnlCashOut/cashout_scroll/Thumb/Percent").GetComponent(typeof(UILabel))).SetCurrentProgress);
		// This is added after the label updater, so when onChange runs its delegates in order, the
		// label already shows the new value by the time it is read.
		EventDelegate.Add(((UISlider) GameObject.Find("cashout_scroll").GetComponent(typeof(UISlider))).onChange, this.setCashOutAmount);
		// Handlers are subscribed here, before Start emits get_profile, so the reply cannot arrive
		// unhandled.
		socket = (SocketIOComponent) GameObject.Find("SocketIO").GetComponent("SocketIOComponent");
		socket.On("open", this.TestOpen);
		socket.On("error", this.TestError);
		socket.On("close", this.TestClose);
		socket.On("gotProfile", this.gotProfile);
		socket.On("gotHistory", this.gotHistory);
		// Init must run before GetLang and before the later ApplyLang and strToFloat calls.
		poker = new Poker();
		poker.Init();
		StartCoroutine(poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
		// The vocabulary is a comma-separated list saved by gotProfile; one random entry fills the
		// notify text. An empty pref splits to a single empty string, so the label becomes blank
		// rather than failing.
		string loadVocab = PlayerPrefs.GetString("loadVocab");
		string[] vocabArray = loadVocab.Split(new char[] {','});
		string strText = string.Empty;
		strText = vocabArray[UnityEngine.Random.Range(0, vocabArray.Length)];
		((UILabel) GameObject.Find("pnlNotify/StaticText").GetComponent(typeof(UILabel))).text = vocabArray[UnityEngine.Random.Range(0, vocabArray.Length)];
	}
	
	/// <summary>
	/// This runs after Awake, so socket is already assigned when its sid is copied into the
	/// payload.
	/// </summary>
	public virtual void  Start()
	{
		usr = new JSONObject(JSONObject.Type.OBJECT);
		usr.AddField("uid", PlayerPrefs.GetString("uid"));
		usr.AddField("key", PlayerPrefs.GetString("key"));
		usr.AddField("username", PlayerPrefs.GetString("playerName"));
		usr.AddField("playerMove", string.Empty);
		usr.AddField("joinGame", string.Empty);
		usr.AddField("msg", string.Empty);
		usr.AddField("data", string.Empty);
		// The sid may not be final yet; TestOpen writes it again each time the socket opens.
		usr.AddField("socketId", socket.sid);
		usr.AddField("language", PlayerPrefs.GetString("playerLanguage"));
		usr.AddField("gameID", string.Empty);
		UIEventListener.Get(GameObject.Find("btnBack")).onClick = go => this.btnBack();
		UIEventListener.Get(GameObject.Find("btnLanguage")).onClick = go => this.btnLanguage();
		UIEventListener.Get(GameObject.Find("btnSend")).onClick = go => this.btnSend();
		UIEventListener.Get(GameObject.Find("btnCashOut")).onClick = go => this.btnCashOut();
		UIEventListener.Get(GameObject.Find("btnLogout")).onClick = go => this.btnLogout();
		UIEventListener.Get(GameObject.Find("btnHandHistory")).onClick = go => this.btnHandHistory();
		// These two tab handlers receive the clicked GameObject so they can switch its sprite
		// directly.
		UIEventListener.Get(GameObject.Find("btnRealMoney")).onClick = this.btnRealMoney;
		UIEventListener.Get(GameObject.Find("btnPlayMoney")).onClick = this.btnPlayMoney;
		UIEventListener.Get(GameObject.Find("pnlHistory/BG")).onClick = go => this.btnCloseHistory();
		UIEventListener.Get(GameObject.Find("viewHand/btnClose")).onClick = go => this.btnCloseHand();
		UIEventListener.Get(GameObject.Find("cashout_button")).onClick = go => this.btnCash();
		UIEventListener.Get(GameObject.Find("pnlCashOut/btnCashoutClose")).onClick = go => this.btnCashoutClose();
		// English or an unset language keeps the default button look; any other language shows the
		// stored icon and title.
		if (PlayerPrefs.GetString("playerLanguage") != "en" && PlayerPrefs.GetString("playerLanguage") != string.Empty)
		{
			((UISprite) GameObject.Find("btnLanguage").GetComponent(typeof(UISprite))).spriteName = PlayerPrefs.GetString("playerLanguageIcon");
			((UILabel) GameObject.Find("btnLanguage/Static").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerLanguageTitle");
		}
		
		vHistory = GameObject.Find("pnlHistory");
		// Each panel is moved to its position instantly (duration 0) and then hidden, so the open
		// handlers only need to toggle it active.
		TweenPosition.Begin(vHistory, 0, new Vector3(-19, -17, 0));
		NGUITools.SetActive(vHistory, false);
		vHand = GameObject.Find("viewHand");
		TweenPosition.Begin(vHand, 0, new Vector3(456, -524, 0));
		NGUITools.SetActive(vHand, false);
		vCashOut = GameObject.Find("pnlCashOut");
		TweenPosition.Begin(vCashOut, 0, new Vector3(-260, -120, 0));
		NGUITools.SetActive(vCashOut, false);
		// This is called last because it needs the completed usr payload.
		getUser();
	}
	
	/// <summary>
	/// Maps the Percent label text to a fixed amount; for example "0.30" becomes the label "30,000"
	/// and cashAmount 30000. "0.00" and "0.10" both give 0, which btnCash rejects. Text that
	/// matches no case leaves the label and cashAmount as they were.
	/// </summary>
	public virtual void  setCashOutAmount()
	{
		string cPercent = ((UILabel) vCashOut.transform.Find("cashout_scroll/Thumb/Percent").GetComponent(typeof(UILabel))).text;
		if (cPercent == "0.10")
		{
			((UILabel) vCashOut.transform.Find("cashout_scroll/Thumb/Percent").GetComponent(typeof(UILabel))).text = "bolomjgui !!!";
			cashAmount = 0;
		}
		else if (cPercent == "0.20")
		{
			((UILabel) vCashOut.transform.Find("cashout_scroll/Thumb/Percent").GetComponent(typeof(UILabel))).text = "20,000";
			cashAmount = 20000;
		}
		else if (cPercent == "0.30")
		{
			((UILabel) vCashOut.transform.Find("cashout_scroll/Thumb/Percent").GetComponent(typeof(UILabel))).text = "30,000";
			cashAmount = 30000;
		}
		else if (cPercent == "0.40")
		{
			((UILabel) vCashOut.transform.Find("cashout_scroll/Thumb/Percent").GetComponent(typeof(UILabel))).text = "40,000";
			cashAmount = 40000;
		}
		else if (cPercent == "0.50")
		{
			((UILabel) vCashOut.transform.Find("cashout_scroll/Thumb/Percent").GetComponent(typeof(UILabel))).text = "50,000";
			cashAmount = 50000;
		}
		else if (cPercent == "0.60")
		{
			((UILabel) vCashOut.transform.Find("cashout_scroll/Thumb/Percent").GetComponent(typeof(UILabel))).text = "60,000";
			cashAmount = 60000;
		}
		else if (cPercent == "0.70")
		{
			((UILabel) vCashOut.transform.Find("cashout_scroll/Thumb/Percent").GetComponent(typeof(UILabel))).text = "70,000";
			cashAmount = 70000;
		}
		else if (cPercent == "0.80")
		{
			((UILabel) vCashOut.transform.Find("cashout_scroll/Thumb/Percent").GetComponent(typeof(UILabel))).text = "80,000";
			cashAmount = 80000;
		}
		else if (cPercent == "0.90")
		{
			((UILabel) vCashOut.transform.Find("cashout_scroll/Thumb/Percent").GetComponent(typeof(UILabel))).text = "90,000";
			cashAmount = 90000;
		}
		else if (cPercent == "1.00")
		{
			((UILabel) vCashOut.transform.Find("cashout_scroll/Thumb/Percent").GetComponent(typeof(UILabel))).text = "100,000";
			cashAmount = 100000;
		}
		else if (cPercent == "0.00")
		{
			((UILabel) vCashOut.transform.Find("cashout_scroll/Thumb/Percent").GetComponent(typeof(UILabel))).text = "bolomjgui !!!";
			cashAmount = 0;
		}
		
	}
	
	public virtual void  btnCashOut()
	{
		NGUITools.SetActive(vCashOut, true);
	}
	
	public virtual void  btnCashoutClose()
	{
		NGUITools.SetActive(vCashOut, false);
	}
	
	/// <summary>
	/// Collects the bank account input and the player name and checks them before starting the
	/// request. A failed check does nothing visible, and the panel stays open.
	/// </summary>
	public virtual void  btnCash()
	{
		Debug.Log("My cash button clicked ... ");
		Debug.Log("playerName ===== >>>" + PlayerPrefs.GetString("playerName"));
		Debug.Log("account number ===== >>>" + ((UIInput) vCashOut.transform.Find("cashout_number").GetComponent(typeof(UIInput))).value);
		Debug.Log("account name ===== >>>" + ((UIInput) vCashOut.transform.Find("cashout_name").GetComponent(typeof(UIInput))).value);
		Debug.Log("cashAmount == " + cashAmount);
		string pName = PlayerPrefs.GetString("playerName");
		string cNumber = ((UIInput) vCashOut.transform.Find("cashout_number").GetComponent(typeof(UIInput))).value;
		string cName = ((UIInput) vCashOut.transform.Find("cashout_name").GetComponent(typeof(UIInput))).value;
		cName = md5functions.Md5Sum("CASHOUT_SECRET_PLACEHOLDER");
		int len = cNumber.Length;
		Debug.Log("khanbank dansnii urt == " + len);
		// The balance comes from a stored string, not from the profile label.
		float pAmount = poker.strToFloat(PlayerPrefs.GetString("playerBankAmount"));
		Debug.Log("player bank amount == " + pAmount);
		// The account number must be exactly 10 characters and the amount must be positive and
		// strictly below the balance. For example, with a balance of 50000, an amount of 50000 is
		// rejected and 40000 is sent.
		if (len == 10 && !(pAmount <= cashAmount) && 0 < cashAmount)
		{
			StartCoroutine(sendCashOut(cNumber, cName, pName, cashAmount));
		}
		
	}
	
	/// <summary>
	/// The parameters are objects converted with Convert.ToString and then URL-escaped. The
	/// cashAmount parameter hides the field of the same name.
	/// </summary>
	public virtual IEnumerator sendCashOut(object cNumber, object cName, object pName, object cashAmount)
	{
		// The panel is hidden before the request starts, so the user cannot send twice from it.
		NGUITools.SetActive(vCashOut, false);
		Debug.Log("************************************* --------------- *************************************");
		string accountParam = WWW.EscapeURL(Convert.ToString(cNumber));
		string bankNameParam = WWW.EscapeURL(Convert.ToString(cName));
		string nameParam = WWW.EscapeURL(Convert.ToString(pName));
		string amountParam = WWW.EscapeURL(Convert.ToString(cashAmount));
		// Builds a GET query in which the bank value is fixed at 1 and the other four values are
		// escaped.
		var www = new WWW("https://www.cardroom.example/account/cash_out_add.php?bank=" + 1 + "&bank_account=" + accountParam + "&bank_name=" + bankNameParam + "&name=" + nameParam + "&amount=" + amountParam);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("There was an error getting the position : " + www.error);
		}
		else
		{
			Debug.Log(www.text);
		}
		
		// The screen is left whether the request failed or succeeded; the result only reaches the
		// log.
		btnBack();
	}
	
	/// <summary>
	/// Asks for the viewed player's profile if playerProfile is set, otherwise for the player's
	/// own; the answer comes back in gotProfile.
	/// </summary>
	public virtual void  getUser()
	{
		if (PlayerPrefs.GetString("playerProfile") != string.Empty)
		{
			usr.SetField("data", "&username=" + WWW.EscapeURL(PlayerPrefs.GetString("playerProfile")));
		}
		else
		{
			usr.SetField("data", "&username=" + WWW.EscapeURL(PlayerPrefs.GetString("playerName")));
		}
		
		socket.Emit("get_profile", usr);
	}
	
	/// <summary>
	/// Parses the reply and copies the fields under "response" into labels. Everything is inside
	/// one try block, so a missing key stops the remaining updates and is only logged.
	/// </summary>
	public virtual void  gotProfile(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] gotProfile received: " + e.name + " " + e.data);
		if (e != null)
		{
			JsonData profile = JsonMapper.ToObject(e.data.ToString());
			try
			{
				((UILabel) GameObject.Find("lblPlayerHandsPlayed").GetComponent(typeof(UILabel))).text = profile["response"]["handsplayed"].ToString();
				((UILabel) GameObject.Find("lblPlayerHandsWon").GetComponent(typeof(UILabel))).text = profile["response"]["handsperc"].ToString();
				((UILabel) GameObject.Find("StaticPlayerName").GetComponent(typeof(UILabel))).text = profile["response"]["playerName"].ToString();
				((UILabel) GameObject.Find("lblPlayerBank").GetComponent(typeof(UILabel))).text = profile["response"]["playerBank"].ToString();
				((UILabel) GameObject.Find("lblPlayerRank").GetComponent(typeof(UILabel))).text = profile["response"]["playerRank"].ToString();
				((UILabel) GameObject.Find("lblPlayerTPlayed").GetComponent(typeof(UILabel))).text = profile["response"]["tournamentsplayed"].ToString();
				((UILabel) GameObject.Find("lblPlayerTWon").GetComponent(typeof(UILabel))).text = profile["response"]["tournamentswon"].ToString();
				((UILabel) GameObject.Find("lblPlayerGold").GetComponent(typeof(UILabel))).text = profile["response"]["playerGold"].ToString();
				((UILabel) GameObject.Find("lblCountry").GetComponent(typeof(UILabel))).text = profile["response"]["countryName"].ToString();
				// With no country in the reply, the flag sprite falls back to the language code.
				if (profile["response"]["country"].ToString() == string.Empty)
				{
					((UISprite) GameObject.Find("imgFlag").GetComponent(typeof(UISprite))).spriteName = PlayerPrefs.GetString("playerLanguage");
				}
				else
				{
					((UISprite) GameObject.Find("imgFlag").GetComponent(typeof(UISprite))).spriteName = profile["response"]["country"].ToString();
				}
				
				// Saved for the random notify text that the next Awake shows.
				PlayerPrefs.SetString("loadVocab", profile["response"]["loadVocab"].ToString());
				((UILabel) GameObject.Find("lblLevel").GetComponent(typeof(UILabel))).text = profile["response"]["playerLevel"].ToString();
				((UISlider) GameObject.Find("prgLevel").GetComponent(typeof(UISlider))).value = poker.strToFloat(profile["response"]["playerLevelPrg"].ToString());
				PlayerPrefs.SetString("playerAvatar", profile["response"]["playerAvatar"].ToString());
				// The avatar loads asynchronously; the labels above are already filled before it
				// finishes.
				StartCoroutine(loadAvatar(profile["response"]["playerAvatar"].ToString()));
				// Localisation is applied after the labels are set.
				StartCoroutine(poker.ApplyLang());
				Debug.Log("profile2 " + PlayerPrefs.GetString("playerName"));
			}
			catch (Exception err)
			{
				Debug.Log("Err " + err.Message);
			}
		}
		
	}
	
	/// <summary>
	/// Rebuilds the history grid from the reply; the current value of group decides which row
	/// template is cloned and which fields are read.
	/// </summary>
	public virtual void  gotHistory(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] gotHistory received: " + e.name + " " + e.data);
		if (e != null)
		{
			JsonData history = JsonMapper.ToObject(e.data.ToString());
			GameObject gridHistory = GameObject.Find("pnlHistory/pnlHistoryGrid/historyList/gridHistory");
			// Old rows are destroyed first, so every reply replaces the list instead of adding to
			// it.
			foreach (Transform child in ((UITable) gridHistory.GetComponent(typeof(UITable))).GetChildList())
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
			
			try
			{
				foreach (JsonData row in history["response"])
				{
					Debug.Log(row.ToString());
					GameObject from = null;
					GameObject to = null;
					// Summary row: its daykey is stored on genericRow so that btnOpenDay can ask
					// for that day.
					if (group)
					{
						Debug.Log(row["daykey"].ToString());
						from = GameObject.Find("pnlHistory/btnHistoryGroupRow");
						to = NGUITools.AddChild(gridHistory, from);
						((genericRow) to.transform.GetComponent(typeof(genericRow))).key = row["daykey"].ToString();
						((UILabel) to.transform.Find("Day").GetComponent(typeof(UILabel))).text = row["day"].ToString();
						((UILabel) to.transform.Find("Hands").GetComponent(typeof(UILabel))).text = CurrencyFormat(UnityBuiltins.parseFloat(row["hands"].ToString()));
						((UILabel) to.transform.Find("Bet").GetComponent(typeof(UILabel))).text = CurrencyFormat(UnityBuiltins.parseFloat(row["totalBet"].ToString()));
						((UILabel) to.transform.Find("Win").GetComponent(typeof(UILabel))).text = CurrencyFormat(UnityBuiltins.parseFloat(row["totalWinAmount"].ToString()));
						((UILabel) to.transform.Find("Total").GetComponent(typeof(UILabel))).text = CurrencyFormat(UnityBuiltins.parseFloat(row["totalWin"].ToString()));
						((UILabel) to.transform.Find("BankBalance").GetComponent(typeof(UILabel))).text = CurrencyFormat(UnityBuiltins.parseFloat(row["bank"].ToString()));
						UIEventListener.Get(to).onClick = this.btnOpenDay;
					}
					else
					{
						// Hand row: the whole JSON row is kept on genericRow so that btnOpenHand
						// can show its details without another request.
						from = GameObject.Find("pnlHistory/btnHistoryDayRow");
						to = NGUITools.AddChild(gridHistory, from);
						((genericRow) to.transform.GetComponent(typeof(genericRow))).data = row;
						((UILabel) GameObject.Find("dayBarTitile/Day").GetComponent(typeof(UILabel))).text = row["day"].ToString();
						((UILabel) to.transform.Find("Day").GetComponent(typeof(UILabel))).text = row["dayTime"].ToString();
						((UILabel) to.transform.Find("Table").GetComponent(typeof(UILabel))).text = row["tablename"].ToString();
						((UILabel) to.transform.Find("Bet").GetComponent(typeof(UILabel))).text = CurrencyFormat(UnityBuiltins.parseFloat(row["bet"].ToString()));
						((UILabel) to.transform.Find("Jackpot").GetComponent(typeof(UILabel))).text = CurrencyFormat(UnityBuiltins.parseFloat(row["jackpotBuy"].ToString()));
						((UILabel) to.transform.Find("Status").GetComponent(typeof(UILabel))).text = row["status"].ToString();
						((UILabel) to.transform.Find("Win").GetComponent(typeof(UILabel))).text = CurrencyFormat(UnityBuiltins.parseFloat(row["winAmount"].ToString()));
						// Balance is playMoneyChips + pot + winAmount in play money, and winpot +
						// pot + winAmount otherwise; for example, winpot 1000, pot 200 and
						// winAmount 0 show "1,200".
						if (playMoney)
						{
							((UILabel) to.transform.Find("BankBalance").GetComponent(typeof(UILabel))).text = CurrencyFormat(UnityBuiltins.parseFloat(row["playMoneyChips"].ToString()) + UnityBuiltins.parseFloat(row["pot"].ToString()) + UnityBuiltins.parseFloat(row["winAmount"].ToString()));
						}
						else
						{
							((UILabel) to.transform.Find("BankBalance").GetComponent(typeof(UILabel))).text = CurrencyFormat(UnityBuiltins.parseFloat(row["winpot"].ToString()) + UnityBuiltins.parseFloat(row["pot"].ToString()) + UnityBuiltins.parseFloat(row["winAmount"].ToString()));
						}
						
						UIEventListener.Get(to).onClick = this.btnOpenHand;
					}
					
				}
			}
			catch (Exception err)
			{
				// Rows built before the error stay in the grid, and the table is still
				// repositioned below.
				Debug.Log("Err " + err.Message);
			}
			
			((UITable) gridHistory.GetComponent(typeof(UITable))).Reposition();
		}
		
	}
	
	/// <summary>
	/// Drills into one day: it clears the grid, swaps the header highlight and sets group to false,
	/// so the reply is drawn as hand rows.
	/// </summary>
	public virtual void  btnOpenDay(GameObject go)
	{
		GameObject gridHistory = GameObject.Find("pnlHistory/pnlHistoryGrid/historyList/gridHistory");
		foreach (Transform child in ((UITable) gridHistory.GetComponent(typeof(UITable))).GetChildList())
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		
		((UISprite) GameObject.Find("groupBarTitile").GetComponent(typeof(UISprite))).color = Color.clear;
		((UISprite) GameObject.Find("dayBarTitile").GetComponent(typeof(UISprite))).color = Color.white;
		group = false;
		if (playMoney)
		{
			// The date key comes from the clicked summary row; byday is sent empty in this
			// request, unlike the summary request in btnHandHistory.
			usr.SetField("data", "&byday=&datekey=" + ((genericRow) go.GetComponent(typeof(genericRow))).key + "&playMoney=1");
		}
		else
		{
			usr.SetField("data", "&byday=&datekey=" + ((genericRow) go.GetComponent(typeof(genericRow))).key + "&playMoney=0");
		}
		
		socket.Emit("get_history", usr);
	}
	
	/// <summary>
	/// Fills the hand panel from the JSON row stored on the clicked row; no server call is made.
	/// </summary>
	public virtual void  btnOpenHand(GameObject go)
	{
		JsonData row = ((genericRow) go.GetComponent(typeof(genericRow))).data;
		NGUITools.SetActive(vHand, true);
		((UILabel) GameObject.Find("lblTableName").GetComponent(typeof(UILabel))).text = row["tablename"].ToString();
		((UILabel) GameObject.Find("lblTime").GetComponent(typeof(UILabel))).text = row["dayTime"].ToString();
		((UILabel) GameObject.Find("lblGameNo").GetComponent(typeof(UILabel))).text = row["gameId"].ToString() + "-" + row["gameNo"].ToString();
		if (row["isPlayMoney"].ToString() == "1")
		{
			((UILabel) GameObject.Find("lblIsPlayMoney").GetComponent(typeof(UILabel))).text = "Play Money";
		}
		else
		{
			((UILabel) GameObject.Find("lblIsPlayMoney").GetComponent(typeof(UILabel))).text = "Real Money";
		}
		
		((UILabel) GameObject.Find("lblTableCards").GetComponent(typeof(UILabel))).text = row["tablecards"].ToString();
		((UILabel) GameObject.Find("lblMyCards").GetComponent(typeof(UILabel))).text = row["cards"].ToString();
		((UILabel) GameObject.Find("lblStatus").GetComponent(typeof(UILabel))).text = row["status"].ToString();
		((UILabel) GameObject.Find("lblBet").GetComponent(typeof(UILabel))).text = CurrencyFormat(UnityBuiltins.parseFloat(row["bet"].ToString()));
		((UILabel) GameObject.Find("lblJackpot").GetComponent(typeof(UILabel))).text = CurrencyFormat(UnityBuiltins.parseFloat(row["jackpotBuy"].ToString()));
		// A zero win shows the bet negated by prefixing "-" (bet "500" shows "-500"). Otherwise it
		// shows winAmount minus bet (1500 - 500 shows "1,000").
		if (UnityBuiltins.parseFloat(row["winAmount"].ToString()) == 0)
		{
			((UILabel) GameObject.Find("lblWin").GetComponent(typeof(UILabel))).text = CurrencyFormat(UnityBuiltins.parseFloat("-" + row["bet"].ToString()));
		}
		else
		{
			((UILabel) GameObject.Find("lblWin").GetComponent(typeof(UILabel))).text = CurrencyFormat(UnityBuiltins.parseFloat(row["winAmount"].ToString()) - UnityBuiltins.parseFloat(row["bet"].ToString()));
		}
		
	}
	
	public virtual void  btnCloseHand()
	{
		NGUITools.SetActive(vHand, false);
	}
	
	/// <summary>
	/// Switching tabs sets the mode first, then reloads the summary, so the new request carries the
	/// new playMoney value.
	/// </summary>
	public virtual void  btnRealMoney(GameObject go)
	{
		playMoney = false;
		((UISprite) go.GetComponent(typeof(UISprite))).spriteName = "btnTabOn";
		((UISprite) GameObject.Find("btnPlayMoney").GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
		btnHandHistory();
	}
	
	public virtual void  btnPlayMoney(GameObject go)
	{
		playMoney = true;
		((UISprite) go.GetComponent(typeof(UISprite))).spriteName = "btnTabOn";
		((UISprite) GameObject.Find("btnRealMoney").GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
		btnHandHistory();
	}
	
	/// <summary>
	/// Always returns to summary mode: it resets group, restores the header highlight, clears the
	/// grid and requests per-day totals.
	/// </summary>
	public virtual void  btnHandHistory()
	{
		group = true;
		NGUITools.SetActive(vHistory, true);
		((UISprite) GameObject.Find("groupBarTitile").GetComponent(typeof(UISprite))).color = Color.white;
		((UISprite) GameObject.Find("dayBarTitile").GetComponent(typeof(UISprite))).color = Color.clear;
		GameObject gridHistory = GameObject.Find("pnlHistory/pnlHistoryGrid/historyList/gridHistory");
		foreach (Transform child in ((UITable) gridHistory.GetComponent(typeof(UITable))).GetChildList())
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		
		if (playMoney)
		{
			usr.SetField("data", "&byday=true&playMoney=1");
		}
		else
		{
			usr.SetField("data", "&byday=true&playMoney=0");
		}
		
		socket.Emit("get_history", usr);
	}
	
	public virtual void  btnCloseHistory()
	{
		NGUITools.SetActive(vHistory, false);
	}
	
	public virtual void  btnSend()
	{
		unbindSocket();
		Application.LoadLevel("TransferChips");
	}
	
	/// <summary>
	/// Clearing playerProfile means the next visit shows the player's own profile and an enabled
	/// logout button.
	/// </summary>
	public virtual void  btnBack()
	{
		PlayerPrefs.SetString("playerProfile", string.Empty);
		Debug.Log("profile " + PlayerPrefs.GetString("playerName"));
		unbindSocket();
		Application.LoadLevel(PlayerPrefs.GetString("lastlevel"));
	}
	
	public virtual void  btnLogout()
	{
		// A guest value of 0 takes the account logout path; any other value goes to registration
		// without a server call.
		if (PlayerPrefs.GetInt("guest") == 0)
		{
			Logout();
		}
		else
		{
			unbindSocket();
			Application.LoadLevel("Register");
		}
		
	}
	
	/// <summary>
	/// The logout emit is sent, and the scene changes at once without waiting for a reply.
	/// </summary>
	public virtual void  Logout()
	{
		usr.SetField("data", "&action=logout&usr=" + WWW.EscapeURL(PlayerPrefs.GetString("playerName")));
		socket.Emit("get_login", usr);
		unbindSocket();
		Application.LoadLevel("Login");
	}
	
	public virtual void  btnLanguage()
	{
		unbindSocket();
		Application.LoadLevel("Language");
	}
	
	/// <summary>
	/// A name containing ".jpg" after its first character is loaded from the server's avatars
	/// folder; anything else is treated as an id for a remote profile picture.
	/// </summary>
	public virtual IEnumerator loadAvatar(string avatar)
	{
		Texture2D tex = null;
		string url = string.Empty;
		if (avatar.IndexOf(".jpg") > 0)
		{
			url = PlayerPrefs.GetString("server") + "avatars/" + avatar;
		}
		else
		{
			url = "https://graph.facebook.com/" + avatar + "/picture?type=large";
		}
		
		var www = new WWW(url);
		yield return www;
		try
		{
			// If reading the texture throws, tex stays null and the fail image is used below.
			tex = www.texture;
		}
		catch (Exception )
		{
			Debug.Log("Failed to load image");
		}
		
		((UITexture) GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = tex;
		Texture2D mask = Resources.Load<Texture2D>("avatar_mask");
		Shader shader = Shader.Find("MaskedTexture");
		// Without the MaskedTexture shader, the unmasked texture set above stays in place and no
		// material is applied.
		if (shader != null)
		{
			Material material = new Material(shader);
			if (tex != null)
			{
				material.mainTexture = tex;
			}
			else
			{
				((UITexture) GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = Resources.Load<Texture2D>("fail_pic");
			}
			
			// An empty avatar name always ends with the fail image, even when a texture was
			// loaded.
			if (avatar == string.Empty)
			{
				((UITexture) GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = Resources.Load<Texture2D>("fail_pic");
			}
			
			material.SetTexture("_Mask", mask);
			((UITexture) GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).material = material;
		}
		
	}
	
	/// <summary>
	/// Runs on every open, including reconnects, so the payload carries the current sid before
	/// get_sync is sent.
	/// </summary>
	public virtual void  TestOpen(SocketIOEvent e)
	{
		usr.SetField("socketId", socket.sid);
		socket.Emit("get_sync", usr);
		Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
	}
	
	public virtual void  TestError(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
		Debug.Log(e);
	}
	
	public virtual void  TestClose(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
	}
	
	/// <summary>
	/// Removes exactly the five handlers that Awake subscribed; when a subscription is added, a
	/// matching Off belongs here.
	/// </summary>
	public virtual void  unbindSocket()
	{
		socket.Off("open", this.TestOpen);
		socket.Off("gotProfile", this.gotProfile);
		socket.Off("gotHistory", this.gotHistory);
		socket.Off("error", this.TestError);
		socket.Off("close", this.TestClose);
	}
	
	/// <summary>
	/// "n0" groups thousands and rounds away decimals, so 1234.6 becomes "1,235" under a culture
	/// that uses commas.
	/// </summary>
	public virtual string CurrencyFormat(float number)
	{
		return number.ToString("n0");
	}
	
	public virtual void  Main()
	{
	}
}
