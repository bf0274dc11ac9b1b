/*
 * A Unity screen for a hi-lo card game that gets every card and outcome from a Socket.IO server.
 * Start wires the buttons and socket handlers, builds the usr payload from PlayerPrefs, then calls
 * reset and Draw. Each request writes a query string into usr's "data" field and emits "get_hilo";
 * gotHilo handles every reply and branches on its "response" fields. isLoading is set when a
 * request goes out and cleared by some reply branches, and the buttons ignore clicks while it is
 * set. A won guess carries the payout forward as the next stake, and checkWin starts DrawAgain
 * after every guess to begin the next round.
 */
using System;
using System.Collections;
using LitJson;
using SocketIO;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class sceneHilo : MonoBehaviour
{
	[NonSerialized]
	private object csNGUITools;

	/// <summary>
	/// Found in Start on the scene object named "SocketIO"; every request and reply goes through
	/// it.
	/// </summary>
	public SocketIOComponent socket;

	/// <summary>
	/// Sent with every emit. After Start, only its "data" and "socketId" fields change.
	/// </summary>
	public JSONObject usr;

	public Poker poker;

	[NonSerialized]
	public static object uid;

	public GameObject vBuyChips;

	public GameObject myCard1;

	public GameObject myCard2;

	public GameObject chipLo;

	public GameObject chipHi;

	public GameObject lblStake;

	public GameObject lblWin;

	/// <summary>
	/// Scales every stake amount. Start sets it to 100, so the stake moves in steps of 1000 between
	/// 1000 and 10000.
	/// </summary>
	public int multiplyer;

	/// <summary>
	/// Stake the player chose. reset copies it back into betAmount, and the stake label shows it.
	/// </summary>
	public int initBet;

	public int winAmount;

	/// <summary>
	/// Stake sent as "ba" with each guess. After a win it holds the winnings, so the next guess
	/// risks the whole payout.
	/// </summary>
	public int betAmount;

	/// <summary>
	/// Counts Draw calls since the last reset or cashout unlock. checkWin compares it with
	/// kCashOutPoint.
	/// </summary>
	public int cashOutLock;

	public int kCashOutPoint;

	/// <summary>
	/// True while a request is outstanding. btnLo, btnHi and btnCashout return early while it is
	/// set.
	/// </summary>
	public bool isLoading;

	public bool youWin;

	/// <summary>
	/// Sprite name of the first card from the draw reply. It is also sent back as "a" with the
	/// guess.
	/// </summary>
	public string cA;

	public string cB;

	/// <summary>
	/// Outcome code from the guess reply. checkWin treats "a" as a loss and any other value as a
	/// win.
	/// </summary>
	public string cW;

	public sceneHilo()
	{
		kCashOutPoint = 5;
		cA = string.Empty;
		cB = string.Empty;
		cW = string.Empty;
	}

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		socket = (SocketIOComponent)GameObject.Find("SocketIO").GetComponent("SocketIOComponent");
		socket.On("open", TestOpen);
		socket.On("error", TestError);
		socket.On("close", TestClose);
		socket.On("gotHilo", gotHilo);
		multiplyer = 100;
		// With multiplyer 100 this gives 1000, the minimum stake.
		initBet = (int)(10f * multiplyer);
		poker = new Poker();
		poker.Init();
		StartCoroutine(poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
		StartCoroutine(poker.GetLang("Please wait...", "pnlNotify/StaticText"));
		UIEventListener.Get(GameObject.Find("btnBack")).onClick = go => btnBack();
		UIEventListener.Get(GameObject.Find("btnStakeLo")).onClick = go => btnStakeLo();
		UIEventListener.Get(GameObject.Find("btnStakeHi")).onClick = go => btnStakeHi();
		UIEventListener.Get(GameObject.Find("btnLo")).onClick = go => btnLo();
		UIEventListener.Get(GameObject.Find("btnHi")).onClick = go => btnHi();
		UIEventListener.Get(GameObject.Find("btnStore")).onClick = go => btnBuyChips();
		UIEventListener.Get(GameObject.Find("btnCashout")).onClick = go => btnCashout();
		((UISprite)GameObject.Find("btnCashout").GetComponent(typeof(UISprite))).alpha = 0;
		((UISprite)GameObject.Find("btnLocked").GetComponent(typeof(UISprite))).alpha = 0;
		UIEventListener.Get(GameObject.Find("btnBuyChips6")).onClick = go => btnBuyENG1();
		UIEventListener.Get(GameObject.Find("btnBuyChips5")).onClick = go => btnBuyENG2();
		UIEventListener.Get(GameObject.Find("btnBuyChips4")).onClick = go => btnBuyENG3();
		UIEventListener.Get(GameObject.Find("btnBuyChips3")).onClick = go => btnBuyENG4();
		UIEventListener.Get(GameObject.Find("btnBuyChips2")).onClick = go => btnBuyENG5();
		UIEventListener.Get(GameObject.Find("btnBuyChips1")).onClick = go => btnBuyENG6();
		UIEventListener.Get(GameObject.Find("btnCloseBuyChips")).onClick = go => btnCloseBuyChips();
		usr = new JSONObject(JSONObject.Type.OBJECT);
		usr.AddField("uid", PlayerPrefs.GetString("uid"));
		usr.AddField("key", PlayerPrefs.GetString("key"));
		usr.AddField("username", PlayerPrefs.GetString("playerName"));
		usr.AddField("playerMove", string.Empty);
		usr.AddField("joinGame", string.Empty);
		usr.AddField("msg", string.Empty);
		usr.AddField("data", string.Empty);
		usr.AddField("socketId", socket.sid);
		usr.AddField("language", PlayerPrefs.GetString("playerLanguage"));
		usr.AddField("gameID", string.Empty);
		TweenPosition.Begin(vBuyChips, 0, new Vector3(446, -517, 0));
		NGUITools.SetActive(vBuyChips, false);
		// reset must run before Draw so betAmount holds initBet before the first guess.
		reset();
		Draw();
	}
	public virtual void btnBuyENG1() => buyChips("eng1");

	public virtual void btnBuyENG2() => buyChips("eng2");

	public virtual void btnBuyENG3() => buyChips("eng3");

	public virtual void btnBuyENG4() => buyChips("eng4");

	public virtual void btnBuyENG5() => buyChips("eng5");

	public virtual void btnBuyENG6() => buyChips("eng6");

	/// <summary>
	/// Only shows a notice and fades in pnlNotify. gotHilo hides the panel again on the next server
	/// reply.
	/// </summary>
	public virtual void buyChips(string item)
	{
		StartCoroutine(poker.GetLang("Contacting store..", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1, 0);

	}

	public virtual void btnCloseBuyChips() => NGUITools.SetActive(vBuyChips, false);

	public virtual void btnBuyChips() => NGUITools.SetActive(vBuyChips, true);
	
	public virtual void btnCashout()
	{
		Debug.Log("Cashout");
		// The cashout button's alpha acts as its enabled flag: 0 means checkWin has not unlocked
		// it yet.
		if (isLoading || ((UISprite)GameObject.Find("btnCashout").GetComponent(typeof(UISprite))).alpha == 0)
		{
			return;
		}
		else
		{
			CashoutNow();
		}
	}

	public virtual void CashoutNow()
	{
		isLoading = true;
		// The server answers with action "cashout", which gotHilo handles.
		usr.SetField("data", "&action=cashout");
		socket.Emit("get_hilo", usr);
	}
	public virtual void btnStakeLo()
	{
		// Steps down from betAmount, not initBet, so after a win the new stake starts from the
		// winnings. Example: 5000 becomes 4000, and 1000 becomes 0, which is clamped back to 1000.
		betAmount = (int)(betAmount - 10f * multiplyer);
		if (!(betAmount >= 10f * multiplyer))
		{
			betAmount = (int)(10f * multiplyer);
		}

		initBet = betAmount;
		((UILabel)lblStake.GetComponent(typeof(UILabel))).text = CurrencyFormat(initBet);
	}

	public virtual void btnStakeHi()
	{
		// Example: 9500 + 1000 = 10500, which is clamped to 10000.
		betAmount = (int)(betAmount + 10f * multiplyer);
		if (!(betAmount <= 100f * multiplyer))
		{
			betAmount = (int)(100f * multiplyer);
		}

		initBet = betAmount;
		((UILabel)lblStake.GetComponent(typeof(UILabel))).text = CurrencyFormat(initBet);
	}

	public virtual void btnLo()
	{
		if (isLoading)
		{
			return;
		}

		// Set before the emit so a second click cannot send a second guess. The visible chip
		// records the pick, and checkWin reads chipLo's alpha to choose the particle effect.
		isLoading = true;
		((UISprite)chipLo.GetComponent(typeof(UISprite))).alpha = 1;
		PickHiLo("lo");
	}

	public virtual void btnHi()
	{
		if (isLoading)
		{
			return;
		}

		isLoading = true;
		((UISprite)chipHi.GetComponent(typeof(UISprite))).alpha = 1;
		PickHiLo("hi");
	}

	public virtual void PickHiLo(object action)
	{
		((UISprite)GameObject.Find("btnLocked").GetComponent(typeof(UISprite))).alpha = 1;
		((UISprite)GameObject.Find("btnCashout").GetComponent(typeof(UISprite))).alpha = 0;
		// Example payload: "&action=hi&a=<cA>&ba=1000". The server needs the first card and the
		// stake to settle the guess.
		usr.SetField("data", "&action=" + action + "&a=" + cA + "&ba=" + betAmount);
		socket.Emit("get_hilo", usr);
	}

	public virtual void Draw()
	{
		// Runs once per round. With kCashOutPoint 5, the fifth Draw after a reset can unlock
		// cashout.
		cashOutLock++;
		((UILabel)lblWin.GetComponent(typeof(UILabel))).text = "SHUFFLING";
		PlaySoundFile("shuffle");
		isLoading = true;
		((UISprite)myCard1.transform.Find("win").GetComponent(typeof(UISprite))).spriteName =
			string.Empty;
		((UISprite)myCard2.transform.Find("win").GetComponent(typeof(UISprite))).spriteName =
			string.Empty;
		((UISprite)myCard1.GetComponent(typeof(UISprite))).spriteName = "facedown";
		((UISprite)myCard2.GetComponent(typeof(UISprite))).spriteName = "facedown";
		poker = new Poker();
		usr.SetField("data", "&action=draw");
		// isLoading stays set until the "draw" reply clears it.
		socket.Emit("get_hilo", usr);
	}

	/// <summary>
	/// Waits 1 s, fades both chips out over 1 s while their effects stop, waits 1 s more, then
	/// deals the next round.
	/// </summary>
	public virtual IEnumerator DrawAgain()
	{
		yield return new WaitForSeconds(1);
		TweenAlpha.Begin(chipLo, 1, 0, 0);
		TweenAlpha.Begin(chipHi, 1, 0, 0);
		chipLo.transform.Find("WinnerEffectChips").GetComponent<ParticleSystem>().Stop();
		chipHi.transform.Find("WinnerEffectChips").GetComponent<ParticleSystem>().Stop();
		yield return new WaitForSeconds(1);
		Draw();
	}

	public virtual IEnumerator resetNow()
	{
		yield return new WaitForSeconds(2);
		reset();
	}

	/// <summary>
	/// Clears the round state and counters and shows initBet as the stake again. It does not touch
	/// the card faces or isLoading.
	/// </summary>
	public virtual void reset()
	{
		cashOutLock = 0;
		winAmount = 0;
		betAmount = initBet;
		((UISprite)myCard1.transform.Find("win").GetComponent(typeof(UISprite))).spriteName =
			string.Empty;
		((UISprite)myCard2.transform.Find("win").GetComponent(typeof(UISprite))).spriteName =
			string.Empty;
		((UISprite)chipLo.GetComponent(typeof(UISprite))).alpha = 0;
		((UISprite)chipHi.GetComponent(typeof(UISprite))).alpha = 0;
		chipLo.transform.Find("WinnerEffectChips").GetComponent<ParticleSystem>().Stop();
		chipHi.transform.Find("WinnerEffectChips").GetComponent<ParticleSystem>().Stop();
		((UISprite)GameObject.Find("btnCashout").GetComponent(typeof(UISprite))).alpha = 0;
		((UISprite)GameObject.Find("btnLocked").GetComponent(typeof(UISprite))).alpha = 0;
		((UILabel)lblStake.GetComponent(typeof(UILabel))).text = CurrencyFormat(initBet);
	}

	public virtual void btnBack() => Application.LoadLevel(PlayerPrefs.GetString("lastlevel"));

	public virtual string CurrencyFormat(float number) =>
		"$" + number.ToString("n0");

	public virtual void gotHilo(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] gotHilo received: " + e.name + " " + e.data);
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 0;
		if (e != null)
		{
			JsonData jsonData = JsonMapper.ToObject(e.data.ToString());
			try
			{
				// The branches are checked in order. An empty action means the server has no
				// round, so the screen resets and deals again.
				if (jsonData["response"]["action"].ToString() == string.Empty)
				{
					Debug.Log("Rest");
					reset();
					StartCoroutine(DrawAgain());
				}
				else if (jsonData["response"]["w"].ToString() == "n")
				{
					Debug.Log("No money honey");
					isLoading = false;
					((UILabel)lblWin.GetComponent(typeof(UILabel))).text = "BUY CHIPS";
					reset();
				}
				else if (jsonData["response"]["action"].ToString() == "buygame")
				{
					Debug.Log("Buy Gold");
					isLoading = false;
					((UILabel)lblWin.GetComponent(typeof(UILabel))).text = "BUY GAME";
					reset();
				}
				else if (jsonData["response"]["action"].ToString() == "draw")
				{
					Debug.Log("Draw");
					PlaySoundFile("deal2");
					// Stored so PickHiLo can send the first card back with the guess.
					cA = jsonData["response"]["a"].ToString();
					((UISprite)myCard1.GetComponent(typeof(UISprite))).spriteName =
						cA;
					((UILabel)lblWin.GetComponent(typeof(UILabel))).text =
						CurrencyFormat(winAmount);
					isLoading = false;
				}
				else if (jsonData["response"]["action"].ToString() == "cashout")
				{
					Debug.Log("cashout");
					PlaySoundFile("collectchips");
					winAmount = 0;
					betAmount = initBet;
					((UILabel)lblWin.GetComponent(typeof(UILabel))).text =
						CurrencyFormat(winAmount);
					((UISprite)GameObject.Find("btnCashout").GetComponent(typeof(UISprite))).alpha =
						0;
					isLoading = false;
				}
				else
				{
					cB = jsonData["response"]["b"].ToString();
					cW = jsonData["response"]["w"].ToString();
					((UISprite)myCard2.GetComponent(typeof(UISprite))).spriteName =
						cB;
					PlaySoundFile("deal2");
					// The payout arrives as text and is truncated to an int. For example, "2500.0"
					// gives 2500.
					winAmount = (int)UnityBuiltins.parseFloat(
						jsonData["response"]["ba"].ToString());
					StartCoroutine(checkWin());
				}
			}
			catch (Exception ex)
			{
				Debug.Log("Err " + ex.Message);
				Debug.Log(e.data.ToString());
			}
		}
		else
		{
			Debug.Log("No data");
		}
	}

	public virtual IEnumerator checkWin()
	{
		// The delay lets the second card show before the result does.
		yield return new WaitForSeconds(0.5f);
		if (cW == "d")
		{
			((UISprite)myCard2.transform.Find("win").GetComponent(typeof(UISprite))).spriteName =
				"wincard";
			youWin = true;
			((UILabel)lblWin.GetComponent(typeof(UILabel))).text = "YOU WIN!";
		}
		else if (cW == "a")
		{
			((UISprite)myCard2.transform.Find("win").GetComponent(typeof(UISprite))).spriteName =
				"wrongcard";
			youWin = false;
			((UILabel)lblWin.GetComponent(typeof(UILabel))).text = "YOU LOSE";
		}
		else
		{
			((UISprite)myCard2.transform.Find("win").GetComponent(typeof(UISprite))).spriteName =
				"wincard";
			youWin = true;
			((UILabel)lblWin.GetComponent(typeof(UILabel))).text = "YOU WIN!";
		}

		if (youWin)
		{
			PlaySoundFile("collectchips");
			// Winnings become the next stake. The server returns them in "ba" for the next guess.
			betAmount = winAmount;
			if (((UISprite)chipLo.GetComponent(typeof(UISprite))).alpha == 1)
			{
				chipLo.transform.Find("WinnerEffectChips").GetComponent<ParticleSystem>()
					.Play(true);
			}
			else
			{
				chipHi.transform.Find("WinnerEffectChips").GetComponent<ParticleSystem>()
					.Play(true);
			}

			// Exact equality: cashout unlocks only on the round whose Draw count equals 5. The
			// counter then restarts at 0.
			if (cashOutLock == kCashOutPoint)
			{
				((UISprite)GameObject.Find("btnLocked").GetComponent(typeof(UISprite))).alpha = 0;
				((UISprite)GameObject.Find("btnCashout").GetComponent(typeof(UISprite))).alpha = 1;
				cashOutLock = 0;
			}
		}
		else
		{
			PlaySoundFile("crowd-groan");
			// The reset waits 2 s and runs alongside DrawAgain's own 2 s wait.
			StartCoroutine(resetNow());
		}

		StartCoroutine(DrawAgain());
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Loads the clip from Resources/Sounds by name. Any exception is logged, so a sound failure
	/// does not break the game flow.
	/// </summary>
	public virtual void PlaySoundFile(string file)
	{
		try
		{
			Debug.Log("Playing Sound " + file);
			AudioClip clip =
				(AudioClip)Resources.Load("Sounds/" + file,
					typeof(AudioClip));
			NGUITools.PlaySound(clip, 1f, 1f);
		}
		catch (Exception ex)
		{
			Debug.Log("Playing Sound Error: " + ex);
		}
	}

	public virtual void TestOpen(SocketIOEvent e)
	{
		// Copies the socket's current sid into usr when the connection opens, so later emits carry
		// it, then asks the server to sync.
		usr.SetField("socketId", socket.sid);
		socket.Emit("get_sync", usr);
		Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
	}

	public virtual void TestError(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
		Debug.Log(e);
	}

	public virtual void TestClose(SocketIOEvent e) => Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
}
