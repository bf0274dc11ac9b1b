/*
 * Runs the Ceme table scene. Awake builds the user payload from PlayerPrefs. Start copies one
 * hidden player panel template under each of eight seat buttons, wires the seat clicks, registers
 * socket handlers and asks the server for a sync. Server "gotPoker" payloads go through
 * pollServerResponse, which picks a case from the "hand" field, redraws the seat panels in
 * checkGameState and shows or hides the controls. Seat clicks go to btnSit, which switches an
 * occupied panel between its avatar and its profile buttons, and uses clickPos to switch the panel
 * clicked before back.
 */
using SocketIO;
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class sceneCeme : MonoBehaviour
{
  public bool useSockets = true;
  private object csNGUITools;
  private object csNGUIMath;
  private EasyTTSUtil csEasyTTSUtil;
  public Poker poker;
  public SocketIOComponent socket;
  /// <summary>
  /// Payload sent with every emit. Awake builds it before Start runs, and Start and TestOpen
  /// overwrite its socketId.
  /// </summary>
  public JSONObject usr;
  public float speed = 0.05f;
  public int gameID;
  public JSONObject gameData;
  /// <summary>
  /// -1 means this client holds no seat. btnSit reads it, and no code in this class assigns it.
  /// </summary>
  public int myPos = -1;
  /// <summary>
  /// Seat of the last occupied panel switched by btnSit, or -1 before any. btnSit uses it to
  /// restore that panel when another seat is clicked.
  /// </summary>
  public int clickPos = -1;
  /// <summary>
  /// Seats use indices 1 to 8. Index 0 is never filled and stays null.
  /// </summary>
  public GameObject[] playerPanel;
  public GameObject vBuyChips;
  public GameObject vBuyIn;
  public GameObject vAddon;
  public GameObject vResult;
  public GameObject vMSG;
  public GameObject vGift;
  public GameObject vJackpotPayTable;
  public GameObject vJackpot;

  public virtual void Awake()
  {
    // The empty fields are placeholders, so that later SetField calls such as socketId replace an
    // existing key.
    this.usr = new JSONObject(JSONObject.Type.OBJECT);
    this.usr.AddField("uid", PlayerPrefs.GetString("uid"));
    this.usr.AddField("key", PlayerPrefs.GetString("key"));
    this.usr.AddField("username", PlayerPrefs.GetString("playerName"));
    this.usr.AddField("playerMove", string.Empty);
    this.usr.AddField("joinGame", string.Empty);
    this.usr.AddField("msg", string.Empty);
    this.usr.AddField("data", string.Empty);
    this.usr.AddField("socketId", string.Empty);
    this.usr.AddField("level", PlayerPrefs.GetString("playerLevelPoints"));
    this.usr.AddField("language", PlayerPrefs.GetString("playerLanguage"));
    // gameID is an int, so AddField stores its current value. Changing gameID later does not
    // change the "gameID" already in usr.
    this.gameID = 1;
    this.usr.AddField("gameID", this.gameID);
    this.usr.AddField("game", "ceme");
  }

  public virtual void Start()
  {
    this.poker = new Poker();
    // The template is hidden and reset before it is copied, so every seat clone starts with alpha
    // 0 and hidden overlays. A clone appears only when checkGameState sets its alpha to 1.
    GameObject ceme = GameObject.Find("pnlPlayerCeme");
    this.playerPanel = new GameObject[9];
    ceme.GetComponent<UIPanel>().alpha = 0.0f;
    this.resetPlayer(ceme);
    this.playerPanel[1] = NGUITools.AddChild(GameObject.Find("btnSit1"), ceme);
    this.playerPanel[2] = NGUITools.AddChild(GameObject.Find("btnSit2"), ceme);
    this.playerPanel[3] = NGUITools.AddChild(GameObject.Find("btnSit3"), ceme);
    this.playerPanel[4] = NGUITools.AddChild(GameObject.Find("btnSit4"), ceme);
    this.playerPanel[5] = NGUITools.AddChild(GameObject.Find("btnSit5"), ceme);
    this.playerPanel[6] = NGUITools.AddChild(GameObject.Find("btnSit6"), ceme);
    this.playerPanel[7] = NGUITools.AddChild(GameObject.Find("btnSit7"), ceme);
    this.playerPanel[8] = NGUITools.AddChild(GameObject.Find("btnSit8"), ceme);
    // btnSit builds GameObject.Find paths such as "pnlPlayer3/pnlFrame/lblName" from these names,
    // so renaming them breaks those lookups.
    this.playerPanel[1].name = "pnlPlayer1";
    this.playerPanel[2].name = "pnlPlayer2";
    this.playerPanel[3].name = "pnlPlayer3";
    this.playerPanel[4].name = "pnlPlayer4";
    this.playerPanel[5].name = "pnlPlayer5";
    this.playerPanel[6].name = "pnlPlayer6";
    this.playerPanel[7].name = "pnlPlayer7";
    this.playerPanel[8].name = "pnlPlayer8";
    // Moves each clone 0.2 right and 0.1 down in world units from where AddChild placed it.
    // Vector3 is a struct, so each axis is changed on a copy that is then written back.
    for (int index = 1; index < 9; ++index)
    {
      Vector3 position1 = this.playerPanel[index].GetComponent<UIPanel>().transform.position;
      position1.x = this.playerPanel[index].GetComponent<UIPanel>().transform.position.x + 0.2f;
      this.playerPanel[index].GetComponent<UIPanel>().transform.position = position1;
      Vector3 position2 = this.playerPanel[index].GetComponent<UIPanel>().transform.position;
      position2.y = this.playerPanel[index].GetComponent<UIPanel>().transform.position.y - 0.1f;
      this.playerPanel[index].GetComponent<UIPanel>().transform.position = position2;
    }
    // Each button forwards its fixed seat number (1 to 8) through btnSitN to btnSit.
    UIEventListener.Get(GameObject.Find("btnSit1")).onClick = go => this.btnSit1();
    UIEventListener.Get(GameObject.Find("btnSit2")).onClick = go => this.btnSit2();
    UIEventListener.Get(GameObject.Find("btnSit3")).onClick = go => this.btnSit3();
    UIEventListener.Get(GameObject.Find("btnSit4")).onClick = go => this.btnSit4();
    UIEventListener.Get(GameObject.Find("btnSit5")).onClick = go => this.btnSit5();
    UIEventListener.Get(GameObject.Find("btnSit6")).onClick = go => this.btnSit6();
    UIEventListener.Get(GameObject.Find("btnSit7")).onClick = go => this.btnSit7();
    UIEventListener.Get(GameObject.Find("btnSit8")).onClick = go => this.btnSit8();
    this.socket = (SocketIOComponent) GameObject.Find("SocketIO").GetComponent("SocketIOComponent");
    this.socket.On("open", this.TestOpen);
    this.socket.On("gotPoker", this.gotPoker);
    this.socket.On("gotChat", this.gotChat);
    this.socket.On("gotRank", this.gotRank);
    this.socket.On("gotJoinGame", this.gotJoinGame);
    this.socket.On("error", this.TestError);
    this.socket.On("close", this.TestClose);
    // A sync is requested here with the id known now, and again from TestOpen whenever an open
    // event arrives.
    this.usr.SetField("socketId", this.socket.sid);
    this.socket.Emit("get_sync", this.usr);
  }

  public virtual void TestOpen(SocketIO.SocketIOEvent e)
  {
    this.usr.SetField("socketId", this.socket.sid);
    this.socket.Emit("get_sync", this.usr);
    Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
  }

  public virtual void gotPoker(SocketIO.SocketIOEvent e)
  {
    this.pollServerResponse(e.data);
  }

  public virtual void sitoutRsp(SocketIO.SocketIOEvent e) => Debug.Log("[SocketIO] sitoutRsp received: " + e.name + " " + e.data);

  public virtual void gotChat(SocketIO.SocketIOEvent e)
  {
    Debug.Log("[SocketIO] gotChat received: " + e.name + " " + e.data);
  }

  public virtual void tableNotice(SocketIO.SocketIOEvent e) => Debug.Log("[SocketIO] tableNotice received: " + e.name + " " + e.data);

  public virtual void gotRank(SocketIO.SocketIOEvent e)
  {
  }

  public virtual void gotJoinGame(SocketIO.SocketIOEvent e)
  {
    Debug.Log("[SocketIO] gotJoinGame received: " + e.name + " " + e.data);
  }

  public virtual void gotPlayerMove(SocketIO.SocketIOEvent e)
  {
    Debug.Log("[SocketIO] Move received: " + e.name + " " + e.data);
  }

  public virtual void gotHeartbeat(SocketIO.SocketIOEvent e)
  {
    Debug.Log("[SocketIO] gotHeartbeat: " + e.name + " " + e.data);
    // Each call starts one coroutine that sends a single get_heartbeat after 45 seconds.
    this.StartCoroutine(HeartBeat(45));
  }

  public virtual IEnumerator HeartBeat(int waitTime)
  {
    yield return new WaitForSeconds(waitTime);
    this.socket.Emit("get_heartbeat", this.usr);
  }

  public virtual void TestError(SocketIO.SocketIOEvent e)
  {
    Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
    Debug.Log(e);
  }

  public virtual void TestClose(SocketIO.SocketIOEvent e) => Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);

  public virtual void pollServerResponse(JSONObject data)
  {
    // A missing payload returns before anything is logged or changed.
    if (!data)
      return;
    Debug.Log(data);
    try
    {
      // Any exception here or in checkGameState is only logged by the catch below. Panel changes
      // already made before the throw stay on screen.
      Debug.Log("Hand => " + data["hand"].str);
      string hand = data["hand"].str;
      // "5" redraws the seats and shows the controls. "", "1", "2", "3" and "4" redraw the seats
      // and hide them. Any other value changes nothing. Example: hand "3" leads to checkGameState
      // and then showControls(0).
      switch (hand)
      {
        case "5":
          Debug.Log("Hand 5");
          this.checkGameState(data);
          this.showControls(1f);
          break;
        default:
          if (hand != string.Empty && hand != "1" && hand != "2" && hand != "3" && hand != "4")
            break;
          this.checkGameState(data);
          this.showControls(0.0f);
          break;
      }
    }
    catch (Exception ex)
    {
      Debug.Log("ERROR: " + ex);
    }
  }

  /// <summary>
  /// The panel is looked up by name on every call.
  /// </summary>
  public virtual void showControls(float alpha) => GameObject.Find("pnlControls").GetComponent<UIPanel>().alpha = alpha;

  /// <summary>
  /// For seats n = 1 to 8, reads the fields "p{n}name", "p{n}pot" and "p{n}avatar" plus "dealer",
  /// and writes each seat to one of the panels 1 to 8.
  /// </summary>
  public virtual void checkGameState(JSONObject data)
  {
    int panel = 1;
    for (int seat = 1; seat <= 8; ++seat)
    {
      // If "dealer" is not empty and not a number, int.Parse below throws on seat 1. The exception
      // ends the loop and is logged in pollServerResponse.
      Debug.Log("Player " + seat + " => " + data["p" + seat + "name"].str);
      // The seat whose number equals "dealer" is drawn on panel 1 and seat 1 on the dealer's panel;
      // every other seat uses its own panel. Example: with dealer "3", seat 3 writes to panel 1.
      panel = data["dealer"].str != seat.ToString() ? (seat == 1 && data["dealer"].str != string.Empty ? int.Parse(data["dealer"].str) : seat) : 1;
      // An empty name clears the panel only if it still shows a name, so already empty seats are
      // left alone.
      if (data["p" + seat + "name"].str != string.Empty)
      {
        // A panel is rewritten only when the name differs from the label. While the same player
        // stays, the pot label and the avatar are not refreshed.
        if (data["p" + seat + "name"].str != this.playerPanel[panel].transform.Find("pnlFrame/lblName").GetComponent<UILabel>().text)
        {
          this.playerPanel[panel].transform.Find("pnlFrame/lblName").GetComponent<UILabel>().text = data["p" + seat + "name"].str;
          this.playerPanel[panel].transform.Find("lblBank").GetComponent<UILabel>().text = this.poker.CurrencyFormatString(data["p" + seat + "pot"].str);
          this.StartCoroutine(this.poker.loadAvatar(this.playerPanel[panel], data["p" + seat + "avatar"].str));
          this.playerPanel[panel].GetComponent<UIPanel>().alpha = 1f;
        }
      }
      else if (this.playerPanel[panel].transform.Find("pnlFrame/lblName").GetComponent<UILabel>().text != string.Empty)
      {
        // Clearing the label means the next non-empty name differs from it, so the panel is drawn
        // again in full.
        this.playerPanel[panel].GetComponent<UIPanel>().alpha = 0.0f;
        this.playerPanel[panel].transform.Find("pnlFrame/lblName").GetComponent<UILabel>().text = string.Empty;
      }
    }
  }

  /// <summary>
  /// Stops the three halo particle systems, disables the profile button and sets the alpha of the
  /// dealer, card, winner, talking, mute, gift, blurb and fold overlays to 0.
  /// </summary>
  public virtual void resetPlayer(GameObject pnlPlayer)
  {
    pnlPlayer.transform.Find("WinnerEffectHalo").GetComponent<ParticleSystem>().Stop();
    pnlPlayer.transform.Find("SideEffectHalo").GetComponent<ParticleSystem>().Stop();
    pnlPlayer.transform.Find("SplitEffectHalo").GetComponent<ParticleSystem>().Stop();
    pnlPlayer.transform.Find("imgDealer").GetComponent<UISprite>().alpha = 0.0f;
    pnlPlayer.transform.Find("btnProfile").GetComponent<UIButton>().isEnabled = false;
    pnlPlayer.transform.Find("pnlCards").GetComponent<UIPanel>().alpha = 0.0f;
    pnlPlayer.transform.Find("pnlCards/cardA/win").GetComponent<UISprite>().alpha = 0.0f;
    pnlPlayer.transform.Find("pnlCards/cardB/win").GetComponent<UISprite>().alpha = 0.0f;
    pnlPlayer.transform.Find("imgWinner").GetComponent<UISprite>().alpha = 0.0f;
    pnlPlayer.transform.Find("talking").GetComponent<UISprite>().alpha = 0.0f;
    pnlPlayer.transform.Find("btnMute").GetComponent<UISprite>().alpha = 0.0f;
    pnlPlayer.transform.Find("btnGift").GetComponent<UISprite>().alpha = 0.0f;
    pnlPlayer.transform.Find("pnlBlerb").GetComponent<UIPanel>().alpha = 0.0f;
    pnlPlayer.transform.Find("pnlFrame/imgFold").GetComponent<UISprite>().alpha = 0.0f;
  }

  public virtual void btnSit1() => this.btnSit(1);

  public virtual void btnSit2() => this.btnSit(2);

  public virtual void btnSit3() => this.btnSit(3);

  public virtual void btnSit4() => this.btnSit(4);

  public virtual void btnSit5() => this.btnSit(5);

  public virtual void btnSit6() => this.btnSit(6);

  public virtual void btnSit7() => this.btnSit(7);

  public virtual void btnSit8() => this.btnSit(8);

  /// <summary>
  /// pos must hold a boxed int from 1 to 8, because it is cast with (int) to index playerPanel.
  /// </summary>
  public virtual void btnSit(object pos)
  {
    // object.Equals compares the boxed values, so clicking the same seat again skips this. When a
    // different seat is clicked and the earlier one is still occupied, the earlier panel goes back
    // to showing its avatar.
    if (this.clickPos > -1 && !object.Equals(pos, this.clickPos) && GameObject.Find(this.playerPanel[this.clickPos].name + "/pnlFrame/lblName").GetComponent<UILabel>().text != string.Empty)
    {
      GameObject.Find(this.playerPanel[this.clickPos].name + "/pnlFrame/imgAvatar").GetComponent<UITexture>().alpha = 1f;
      GameObject.Find(this.playerPanel[this.clickPos].name + "/btnProfile").GetComponent<UIButton>().isEnabled = false;
      GameObject.Find(this.playerPanel[this.clickPos].name + "/btnMute").GetComponent<UISprite>().alpha = 0.0f;
      GameObject.Find(this.playerPanel[this.clickPos].name + "/btnGift").GetComponent<UISprite>().alpha = 0.0f;
    }
    // For an empty seat only the buy-in title can change, and clickPos stays as it was.
    if (GameObject.Find(this.playerPanel[(int) pos].name + "/pnlFrame/lblName").GetComponent<UILabel>().text == string.Empty)
    {
      if (this.myPos != -1)
        return;
      this.vBuyIn.transform.Find("lblTitle").GetComponent<UILabel>().text = "BUY IN";
    }
    else
    {
      GameObject.Find(this.playerPanel[(int) pos].name + "/pnlFrame/lblName").GetComponent<UILabel>().alpha = 1f;
      GameObject.Find(this.playerPanel[(int) pos].name + "/pnlFrame/lblLevel").GetComponent<UILabel>().alpha = 1f;
      // Clicking your own name clears "playerProfile". Any other name is stored there.
      if (GameObject.Find(this.playerPanel[(int) pos].name + "/pnlFrame/lblName").GetComponent<UILabel>().text == PlayerPrefs.GetString("playerName"))
        PlayerPrefs.SetString("playerProfile", string.Empty);
      else
        PlayerPrefs.SetString("playerProfile", GameObject.Find(this.playerPanel[(int) pos].name + "/pnlFrame/lblName").GetComponent<UILabel>().text);
      // The panel switches on each click. A visible avatar is swapped for the profile controls,
      // and otherwise the avatar comes back with the controls hidden.
      if (GameObject.Find(this.playerPanel[(int) pos].name + "/pnlFrame/imgAvatar").GetComponent<UITexture>().alpha == 1f)
      {
        GameObject.Find(this.playerPanel[(int) pos].name + "/pnlFrame/imgAvatar").GetComponent<UITexture>().alpha = 0.0f;
        GameObject.Find(this.playerPanel[(int) pos].name + "/btnProfile").GetComponent<UIButton>().isEnabled = true;
        // pos is compared with myPos - 1. Example: with myPos 4, clicking seat 3 hides the mute
        // and gift buttons.
        if (object.Equals(pos, this.myPos - 1))
        {
          GameObject.Find(this.playerPanel[(int) pos].name + "/btnMute").GetComponent<UISprite>().alpha = 0.0f;
          GameObject.Find(this.playerPanel[(int) pos].name + "/btnGift").GetComponent<UISprite>().alpha = 0.0f;
        }
        else
        {
          // Mute appears only when "playerVoiceFeature" is "On". Gift appears only while myPos is
          // above -1.
          if (PlayerPrefs.GetString("playerVoiceFeature") == "On")
            GameObject.Find(this.playerPanel[(int) pos].name + "/btnMute").GetComponent<UISprite>().alpha = 1f;
          if (this.myPos > -1)
            GameObject.Find(this.playerPanel[(int) pos].name + "/btnGift").GetComponent<UISprite>().alpha = 1f;
          else
            GameObject.Find(this.playerPanel[(int) pos].name + "/btnGift").GetComponent<UISprite>().alpha = 0.0f;
        }
      }
      else
      {
        GameObject.Find(this.playerPanel[(int) pos].name + "/pnlFrame/imgAvatar").GetComponent<UITexture>().alpha = 1f;
        GameObject.Find(this.playerPanel[(int) pos].name + "/btnProfile").GetComponent<UIButton>().isEnabled = false;
        GameObject.Find(this.playerPanel[(int) pos].name + "/btnMute").GetComponent<UISprite>().alpha = 0.0f;
        GameObject.Find(this.playerPanel[(int) pos].name + "/btnGift").GetComponent<UISprite>().alpha = 0.0f;
      }
      // Only occupied seats are recorded, so clickPos always points at a panel that had a name.
      this.clickPos = (int) pos;
    }
  }
}
