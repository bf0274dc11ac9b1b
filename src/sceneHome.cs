/*
 * Drives the home menu of a poker client: it binds NGUI buttons, shows the cached player profile,
 * and talks to a Socket.IO server to refresh that profile, the unread-mail count and notices, and
 * to request a table. Player data moves through PlayerPrefs. Socket replies write PlayerPrefs,
 * then labels are refilled from there, and other scenes read the same keys. The shared usr JSON
 * object goes with every emit, and its "data" field is overwritten just before each Emit call.
 * Awake must register the socket handlers before Start emits anything. Every path that loads
 * another scene calls unbindSocket first.
 */
using UnityEngine;
using System.Collections;
using SocketIO;
using LitJson;
using UnityScript.Lang;

 [System.Serializable]
public class sceneHome : MonoBehaviour {


    object csNGUITools;
    /// <summary>
    /// Found by GameObject name in Awake. The same component gets each emit and each handler
    /// registration made here.
    /// </summary>
    public SocketIOComponent socket;

    public JSONObject usr;

    /// <summary>
    /// Built and initialised in Awake. Its GetLang coroutine writes localised text into the label
    /// at the given path, and its strToFloat parses the stored bank amount in btnCash.
    /// </summary>
    public Poker poker;

    public GameObject vBuyChips;
    public GameObject vSeason;
    public GameObject vCashGame;
    
    public GameObject vMsgBoard;

    public GameObject vMSG;

    /// <summary>
    /// PlayNow sends these as the budget for the cash-game and sit-and-go requests. Nothing in this
    /// class assigns them, so they hold whatever the inspector sets.
    /// </summary>
    public float budgetCashGameAmount;
    public float budgetSitNGoAmount;

    /// <summary>
    /// Each flag mirrors one toggle button. True means 9 seats or fast speed, and PlayNow reads the
    /// flags to choose players and speed.
    /// </summary>
    public bool chkCashGameSeats = false;
    public bool chkCashGameSpeed = false;
    public bool chkSitNGoSeats = false;
    public bool chkSitNGoSpeed = false;

    public bool firstUpdate = true;

    /// <summary>
    /// Queue of "id^title" strings split from the stored notices. showNotices takes the head and
    /// removes it.
    /// </summary>
    public Array NoticeItem;

    public GameObject vCashOut;


    /// <summary>
    /// Awake only wires handlers and puts panels into their first state. Profile data and the usr
    /// object are not ready until Start runs.
    /// </summary>
    public virtual void Awake ()
    {
        // Throws if no object named "SocketIO" exists or it lacks a SocketIOComponent, so the
        // socket object must exist in the scene when this one loads.
        socket = GameObject.Find("SocketIO").GetComponent<SocketIOComponent>();
        // Registers seven handlers: open, error, close, gotPlay, gotProfile, gotMailNum and
        // gotNotification. unbindSocket removes exactly these seven, so a new handler must be
        // added in both places.
        socket.On("open",TestOpen);
        socket.On("error",TestError);
        socket.On("close",TestClose);
        socket.On("gotPlay",gotPlay);
        socket.On("gotProfile",gotProfile);
        socket.On("gotMailNum",gotMailNum);
        socket.On("gotNotification",gotNotification);

        // Init runs here, before any GetLang call below or in Start uses the poker object.
        poker = new Poker();
        poker.Init();

        StartCoroutine(poker.GetLang("CANCEL","btnNotifyBack/StaticText"));

        // The cash-out amount follows the popup selection. setCashOutAmount reads
        // UIPopupList.current, which is only meaningful inside this onChange callback.
        EventDelegate.Add(((UIPopupList)GameObject.Find("cashout_combo").GetComponent(typeof(UIPopupList))).onChange, setCashOutAmount);
        UIEventListener.Get(GameObject.Find("viewMSG/btnCloseMSG")).onClick = delegate { btnCloseMSG(); };
        UIEventListener.Get(GameObject.Find("viewMSG/btnMSGOK")).onClick = delegate { btnCloseMSG(); };
        UIEventListener.Get(GameObject.Find("cashout_button")).onClick = delegate { btnCash(); };
        UIEventListener.Get(GameObject.Find("pnlCashOut/btnCashoutClose")).onClick = delegate { btnCashoutClose(); };
        vBuyChips = GameObject.Find("viewBuyChips");
        vSeason = GameObject.Find("viewSeason");
        vCashGame = GameObject.Find("viewCashGame");
        vMsgBoard = GameObject.Find("pnlMsgBoard");
        vMSG = GameObject.Find("viewMSG");
        // A zero-duration tween places the panel at its rest position at once. The panel is then
        // deactivated, so it is already in place when it is shown later.
        TweenPosition.Begin(vMsgBoard,0,new Vector3(0,0,0));
        NGUITools.SetActive(vMsgBoard,false);
        // The message view is parked at a fixed offset and hidden. showMSG only reactivates it and
        // does not move it.
        TweenPosition.Begin(vMSG,0,new Vector3(446f,-517f,0));
        NGUITools.SetActive(vMSG,false);
        ((UIPanel)GameObject.Find("pnlSpecial").GetComponent(typeof(UIPanel))).alpha = 0;
        ((UIPanel)GameObject.Find("pnlMiniGames").GetComponent(typeof(UIPanel))).alpha = 0;

    }

    /// <summary>
    /// Runs after Awake. It builds usr, restores the saved bet toggles, fills the labels from
    /// cached PlayerPrefs, binds the buttons, and then asks the server for fresh profile, notice
    /// and mail data.
    /// </summary>
    public virtual void Start ()
    {
        SetBetSettings();
        StartCoroutine(Check());
        // Created here and not in Awake. TestOpen writes into usr, and each emit below sends it.
        usr = new JSONObject(JSONObject.Type.OBJECT);
        usr.AddField("uid", PlayerPrefs.GetString("uid"));
        usr.AddField("key",PlayerPrefs.GetString("key"));
        usr.AddField("username",PlayerPrefs.GetString("playerName"));
        usr.AddField("playerMove",string.Empty);
        usr.AddField("joinGame",string.Empty);
        usr.AddField("msg",string.Empty);
        usr.AddField("data",string.Empty);
        // This is the socket id at Start time. TestOpen overwrites it when the connection opens,
        // so a reconnect updates it.
        usr.AddField("socketId",socket.sid);
        usr.AddField("language",PlayerPrefs.GetString("playerLanguage"));
        usr.AddField("gameID",string.Empty);

        // btnBack loads whatever level this key names, so after a cash-out it reloads Home.
        PlayerPrefs.SetString("lastlevel", "Home");
        Debug.Log("Home A");

        ((UILabel)GameObject.Find("StaticPlayerName").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerName");
        ((UILabel)GameObject.Find("lblPlayerRank").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerRank");
        ((UILabel)GameObject.Find("lblBuyChips").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerBank") + " chips";

        // Runs as a coroutine. The avatar shows up later, after its download finishes.
        StartCoroutine(loadAvatar(PlayerPrefs.GetString("playerAvatar")));

        if(Application.internetReachability == NetworkReachability.NotReachable) 
            Debug.Log("No internet");

        // The "Play" button for cash games starts matchmaking. The button named btnCashGame opens
        // only the settings panel (see the next bindings).
        UIEventListener.Get(GameObject.Find("btnCashGamePlay")).onClick = delegate { btnCashGame(); };
        UIEventListener.Get(GameObject.Find("btnSeasonPlay")).onClick = delegate { btnSeason(); };
        UIEventListener.Get(GameObject.Find("btnCashGame")).onClick = delegate { btnCashGameSettings(); };
        UIEventListener.Get(GameObject.Find("btnSeason")).onClick = delegate { btnSeasonInfos(); };
        UIEventListener.Get(GameObject.Find("btnBuyChips")).onClick = delegate { btnBuyChips(); };
        UIEventListener.Get(GameObject.Find("btnLogout")).onClick = delegate { btnLogout(); };
        UIEventListener.Get(GameObject.Find("btnHilo")).onClick = delegate { btnHilo(); };
        UIEventListener.Get(GameObject.Find("btnHelp")).onClick = delegate { btnHelp(); };
        UIEventListener.Get(GameObject.Find("btnCashGamePlayers")).onClick = delegate { setCashGameSeats(); };
        UIEventListener.Get(GameObject.Find("btnCashGameSpeed")).onClick = delegate { setCashGameSpeed(); };
        UIEventListener.Get(GameObject.Find("btnCashGameSettings")).onClick = delegate { btnCashGameLobby(); };
        UIEventListener.Get(GameObject.Find("btnSeasonSettings")).onClick = delegate { btnSeasonSettings(); };

        UIEventListener.Get(GameObject.Find("pnlControls/btnNotices")).onClick = delegate { btnMsgboard(); };

        // The numbering is reversed: btnBuyChips6 buys "eng1" and btnBuyChips1 buys "eng6".
        UIEventListener.Get(GameObject.Find("btnBuyChips6")).onClick = delegate { btnBuyENG1(); };
        UIEventListener.Get(GameObject.Find("btnBuyChips5")).onClick = delegate { btnBuyENG2(); };
        UIEventListener.Get(GameObject.Find("btnBuyChips4")).onClick = delegate { btnBuyENG3(); };
        UIEventListener.Get(GameObject.Find("btnBuyChips3")).onClick = delegate { btnBuyENG4(); };
        UIEventListener.Get(GameObject.Find("btnBuyChips2")).onClick = delegate { btnBuyENG5(); };
        UIEventListener.Get(GameObject.Find("btnBuyChips1")).onClick = delegate { btnBuyENG6(); };

        UIEventListener.Get(GameObject.Find("btnSpecial")).onClick = delegate { btnSpecial(); };
        UIEventListener.Get(GameObject.Find("btnProfile")).onClick = delegate { btnProfile(); };

        
        // pnlMiniGames starts at alpha 0 from Awake. It fades to full over 0.3 s after a 3.5 s
        // delay.
        TweenAlpha tweenp = TweenAlpha.Begin(GameObject.Find("pnlMiniGames"), 0.3f, 1f,0f);
        tweenp.delay = 3.5f; 
        tweenp.duration = 0.3f;
        tweenp.Play(true);

        // The notify panel shows a wait message right away. gotProfile later replaces the panel
        // contents through ApplyLang and showInfoPanel.
        StartCoroutine(poker.GetLang("Please wait...", "pnlNotify/StaticText"));
        ((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 1;
        
        vCashOut = GameObject.Find("pnlCashOut");
        // Same zero-time placement and hide as the panels in Awake. btnCashOut only reactivates
        // the panel.
        TweenPosition.Begin(vCashOut,0,new Vector3(-260,-120,-50));
        NGUITools.SetActive(vCashOut,false);

        // Sends get_profile and get_notification. The answers arrive in gotProfile and
        // gotNotification and overwrite the cached values shown above.
        getInfo();

        refresh_unread_mail_num();

        // Passing null hides all three info panels. The buy-chips panel comes back only when
        // gotProfile succeeds.
        showInfoPanel(null);
        Debug.Log("Home End");
    }

    public virtual void Update ()
    {
    }

    /// <summary>
    /// Loads a text file and copies its contents into the deposit-info label. On a network error it
    /// only logs, and the label keeps its previous text.
    /// </summary>
    public virtual IEnumerator Check ()
    {
        WWW www = new WWW("https://cardroom.example/data/home.txt");
        yield return www;

        if (www.error != null) { 
            Debug.Log("Error .. " + www.error); 
        }else { 
            Debug.Log("Found ... ==>" + www.text + "<=="); 
            ((UILabel)GameObject.Find("pnlMenu/lblDepositInfo").GetComponent(typeof(UILabel))).text = www.text;
        }
    }

    public virtual void btnMsgboard ()
    {
        NGUITools.SetActive(vMsgBoard,true);
        ((sceneMsgBoard)vMsgBoard.GetComponent(typeof(sceneMsgBoard))).showUp();
    }

    /// <summary>
    /// Downloads the avatar image and shows it through a masked material. It falls back to the
    /// "fail_pic" resource when there is no usable texture or the avatar name is empty.
    /// </summary>
    public virtual IEnumerator loadAvatar (string  avatar)
    {
        Texture2D tex = null;
        string  url = string.Empty;
        // Only names that contain ".jpg" after position 0 get a server URL. Any other name, empty
        // included, leaves url empty, and the download that follows yields no texture for this
        // path.
        if(avatar.IndexOf(".jpg") > 0)
            url = PlayerPrefs.GetString("server")+"avatars/"+avatar;
        // start a download of the given URL
        WWW www = new WWW(url);
        yield return www;
            // Reading texture on a bad response can throw. The catch keeps tex null so the
            // fallback branch below handles it.
            try
            {
                if(string.IsNullOrEmpty(www.error))
                    tex = www.texture;
            }
            catch (System.Exception) 
            { 
                Debug.Log("Failed to load image");
            }
            www.Dispose();
        
        ((UITexture)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = tex;

        // The "_Mask" texture only has an effect when the MaskedTexture shader is found. Without
        // the shader, the raw texture (or null) stays on the UITexture and no fallback image is
        // set.
        Texture2D mask = Resources.Load<Texture2D>("avatar_mask");

        Shader shader = Shader.Find("MaskedTexture");
        // The material is still created and assigned when tex is null. It then carries only the
        // mask, while the fail_pic texture set on the widget supplies the image.
        if(shader != null) {
            Material material = new Material(shader);
            if(tex != null)
                material.mainTexture = tex;
            else 
                ((UITexture)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = Resources.Load<Texture2D> ("fail_pic");
            
            // An empty avatar name forces fail_pic even if some texture was loaded.
            if(avatar == string.Empty)
                ((UITexture)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = Resources.Load<Texture2D> ("fail_pic");

            material.SetTexture("_Mask", mask);

            ((UITexture)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).material = material;
        }

    }

     public virtual void btnCashOut ()
    {
       NGUITools.SetActive(vCashOut,true);
    }
    public virtual void btnCashoutClose ()
    {
        NGUITools.SetActive(vCashOut,false);
    }

    /// <summary>
    /// Maps the popup text to a chip amount, for example "30K" gives 30000. Any other text leaves
    /// cashAmount at its previous value, which is 0 until something is chosen.
    /// </summary>
    public virtual void  setCashOutAmount()
    {
        Debug.Log("Selection: " + UIPopupList.current.value);
       string str = UIPopupList.current.value;
           if(str == "10K"){
                cashAmount = 10000;
            }
            else if(str == "20K"){
                cashAmount = 20000;
            }
            else if(str == "30K"){
                cashAmount = 30000;
            }
            else if(str == "40K"){
                cashAmount = 40000;
            }
            else if(str == "50K"){
                cashAmount = 50000;
            }
            else if(str == "60K"){
                cashAmount = 60000;
            }
            else if(str == "70K"){
                cashAmount = 70000;
            }
            else if(str == "80K"){
                cashAmount = 80000;
            }
    }

    /// <summary>
    /// Set only by setCashOutAmount. btnCash checks it and passes it on to sendCashOut.
    /// </summary>
    public int cashAmount;
    /// <summary>
    /// Validates the cash-out form and starts sendCashOut only when all three checks pass.
    /// Otherwise nothing happens and nothing is shown to the player.
    /// </summary>
    public virtual void btnCash ()
    {
        Debug.Log("My cash button clicked ... ");
        Debug.Log("playerName ===== >>>"+PlayerPrefs.GetString("playerName"));
        Debug.Log("account number ===== >>>"+((UIInput)vCashOut.transform.Find("cashout_number").GetComponent(typeof(UIInput))).value);
        Debug.Log("account name ===== >>>"+((UIInput)vCashOut.transform.Find("cashout_name").GetComponent(typeof(UIInput))).value);
        Debug.Log("cashAmount == "+cashAmount);
        string  pName = PlayerPrefs.GetString("playerName");
        string  cNumber = ((UIInput) vCashOut.transform.Find("cashout_number").GetComponent(typeof(UIInput))).value;
        string  cName = ((UIInput)vCashOut.transform.Find("cashout_name").GetComponent(typeof(UIInput))).value;
        // The account number must be exactly 10 characters. Its content is not checked for digits.
        int  len = cNumber.Length;
        Debug.Log("khanbank dansnii urt == "+len);
        float  pBankamount = poker.strToFloat(PlayerPrefs.GetString("playerBankAmount"));
        Debug.Log("player bank amount == "+pBankamount);
        
        // The bank must be strictly greater than the amount. With playerBankAmount "25000" and
        // "20K" selected, 25000 > 20000 and the request is sent. With "20000" it is not sent.
        if(len == 10 && pBankamount > cashAmount && cashAmount > 0)
            StartCoroutine(sendCashOut(cNumber,cName,pName,cashAmount));
    }


    /// <summary>
    /// Hides the form, sends one GET request carrying the cash-out parameters and a hash, and then
    /// leaves through btnBack. This happens whether the request failed or succeeded.
    /// </summary>
    public virtual IEnumerator sendCashOut (object cNumber,object cName,object pName, object cashAmount)
    {
        NGUITools.SetActive(vCashOut,false);
        string  userName = pName as string;
        Debug.Log("pName  ====== >>>>>> "+pName);
        // Random.Range with ints excludes the upper bound, so the nonce is always two digits from
        // 11 to 98.
        int  nonce = UnityEngine.Random.Range(11,99);
        Debug.Log("************************************* --------------- *************************************");
        // The k parameter is the Md5Sum of the first three characters of the username, the amount,
        // the nonce and a fixed string, with the nonce appended after the hash. userName must be
        // at least three characters long, or Substring throws and the coroutine stops before
        // sending.
        WWW www = new WWW("https://api.cardroom.example/v1/cash/?"+"&username="+WWW.EscapeURL(userName)+"&amount="+cashAmount+"&k="+md5functions.Md5Sum(userName.Substring(0,3)+cashAmount+nonce+"CASHOUT_SALT_PLACEHOLDER")+nonce+"&bank="+1+"&bc="+cNumber+"&name="+WWW.EscapeURL(cName as string));
        Debug.Log("md5 value ============= >>>>>>>>>>> "+md5functions.Md5Sum(userName.Substring(0,3)+cashAmount+nonce+"CASHOUT_SALT_PLACEHOLDER")+nonce);
        Debug.Log("www ======= >>>>>>>"+www);
        yield return www;

        // Both branches only log. The server's reply text is not parsed.
        if (!string.IsNullOrEmpty(www.error)) 
        {
            Debug.Log("There was an error getting the position : "+ www.error);
        } 
        else 
        {
            Debug.Log(www.text);

        }
        // Reached after either outcome, so the scene always reloads once the request completes.
        btnBack();
    }

    /// <summary>
    /// Clears playerProfile, drops the socket handlers, and loads the level stored in "lastlevel".
    /// Start sets that key to "Home".
    /// </summary>
    public virtual void btnBack ()
    {
        PlayerPrefs.SetString("playerProfile", string.Empty);
        Debug.Log("profile "+PlayerPrefs.GetString("playerName"));
        unbindSocket();
        // The level is loaded only after unbindSocket, so handlers of this instance are not left
        // on the shared socket.
        Application.LoadLevel(PlayerPrefs.GetString("lastlevel"));
    }

    /// <summary>
    /// Opens the browser with the player name, device model and operating system as URL-escaped
    /// query parameters.
    /// </summary>
    public virtual void btnSpecial ()
    {
        Application.OpenURL("https://partner-offers.example/?&pl="+WWW.EscapeURL(PlayerPrefs.GetString("playerName"))+"&ref="+WWW.EscapeURL(SystemInfo.deviceModel)+"&op="+WWW.EscapeURL(SystemInfo.operatingSystem));
    }

     public virtual void btnBuyENG1 ()
    {
         buyChips("eng1");
    }

     public virtual void btnBuyENG2 ()
    {
        buyChips("eng2");
    }

     public virtual void btnBuyENG3 ()
    {
        buyChips("eng3");
    }

     public virtual void btnBuyENG4 ()
    {
        buyChips("eng4");
    }

     public virtual void btnBuyENG5 ()
    {
        buyChips("eng5");
    }

     public virtual void btnBuyENG6 ()
    {
        buyChips("eng6");
    }

    /// <summary>
    /// Only shows a localised "Contacting store.." notice and fades the notify panel in.
    /// </summary>
    public virtual void buyChips (string item)
    {
        StartCoroutine(poker.GetLang("Contacting store..", "pnlNotify/StaticText"));
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1f,0f);
    }

    /// <summary>
    /// Empties playerProfile before leaving for the Profile scene, the same way btnBack does.
    /// </summary>
    public virtual void btnProfile ()
    {
        PlayerPrefs.SetString("playerProfile","");
        unbindSocket();   
        Application.LoadLevel("Profile");
    }

    public virtual void btnHelp ()
    {
        unbindSocket();
        Application.LoadLevel("Help");
    }

    public virtual void btnHilo ()
    {
        unbindSocket();
        Application.LoadLevel("Hilo");
    }

    /// <summary>
    /// A guest value of 0 is treated as a registered account and goes through Logout. Any other
    /// value skips the server call and opens Register.
    /// </summary>
    public virtual void btnLogout ()
    {
         if(PlayerPrefs.GetInt("guest") == 0)
            Logout();
        else
        {
            unbindSocket();
            Application.LoadLevel("Register");
        }
    }

    /// <summary>
    /// get_loginOut is emitted while the handlers are still bound, then they are removed before the
    /// Login scene loads.
    /// </summary>
    public virtual void Logout ()
    {

        socket.Emit("get_loginOut", usr);
        unbindSocket();
        Application.LoadLevel("Login");
    }

    /// <summary>
    /// Plays the press effect on the settings button's child, then starts matchmaking with type
    /// "s".
    /// </summary>
    public virtual void btnCashGame ()
    {
        GameObject.Find("btnCashGame/ButtonPress").GetComponent<ParticleSystem>().Play(true);
        StartCoroutine(PlayNow("s"));
    }


    public virtual void btnSitNGo ()
    {
            GameObject.Find("btnSitNGo/ButtonPress").GetComponent<ParticleSystem>().Play(true);
            StartCoroutine(PlayNow("t"));
    }

    /// <summary>
    /// Sets the seasonPlay flag before the Season scene loads, so that scene can read it.
    /// </summary>
    public virtual void btnSeason ()
    {
        PlayerPrefs.SetInt("seasonPlay", 1);
        unbindSocket();
        Application.LoadLevel("Season");
    }

    /// <summary>
    /// Shows a random waiting phrase, then after half a second sends get_play with the type,
    /// budget, players and speed. The reply arrives in gotPlay.
    /// </summary>
    public virtual IEnumerator PlayNow (object gameType)//s == CashGame, t == tournament
    {
        // loadVocab is a comma list of phrases. If it is empty, Split gives one empty string and
        // Range(0,1) picks it.
        string  vocab = PlayerPrefs.GetString("loadVocab");
        string [] phrase =vocab.Split(new char[]{','});
        double  budgetAmount = 0;
        int  players = 5;
        int  speed = 25;
        // Any type other than "s" uses the sit-and-go settings. The defaults are 5 players and
        // speed 25, and the flags switch them to 9 players and speed 15.
        if(Equals(gameType, "s"))
        {
            budgetAmount = budgetCashGameAmount;
            if(chkCashGameSeats) players = 9;
            if(chkCashGameSpeed) speed = 15;
        }
        else
        {
            budgetAmount = budgetSitNGoAmount;
            if(chkSitNGoSeats) players = 9;
            if(chkSitNGoSpeed) speed = 15;
        }

        StartCoroutine(poker.GetLang( phrase[UnityEngine.Random.Range(0,phrase.Length)], "pnlNotify/StaticText") );
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1f,0f);
        yield return new WaitForSeconds(0.5f);
        Debug.Log("&action=process&type="+gameType+"&budget="+budgetAmount+"&players="+players+"&speed="+speed);
        // Example: cash game, seats on, speed off, budget 1000 gives
        // "&action=process&type=s&budget=1000&players=9&speed=25".
        usr.SetField("data","&action=process&type="+gameType+"&budget="+budgetAmount+"&players="+players+"&speed="+speed);
        socket.Emit("get_play", usr);
    }

    /// <summary>
    /// Handles the answer to get_play. A non-empty gameID stores the table details and moves to the
    /// Poker scene. Otherwise the server message is shown through Alert.
    /// </summary>
    public virtual void gotPlay (SocketIO.SocketIOEvent e)
    {
        Debug.Log("[SocketIO] gotPlay received: " + e.name + " " + e.data);

        if(e != null) {
            JsonData item = JsonMapper.ToObject(e.data.ToString());
            try
            {
                // A reply without response or gameID throws inside the try. It is caught below and
                // logged, and the player stays on this scene.
                if(item["response"]["gameID"].ToString() != string.Empty)
                {
                    PlayerPrefs.SetString("gameID", item["response"]["gameID"].ToString());
                    PlayerPrefs.SetString("tabletype", item["response"]["tabletype"].ToString());
                    PlayerPrefs.SetString("seats", item["response"]["seats"].ToString());
                    PlayerPrefs.SetString("storeId", item["response"]["storeId"].ToString());
                    // socketSpeed and playMoney are parsed with the same helpers used elsewhere.
                    // An empty socketSpeed becomes 0.
                    PlayerPrefs.SetFloat("socketSpeed", strToFloat(item["response"]["socketSpeed"].ToString()));
                    PlayerPrefs.SetInt("playMoney", UnityBuiltins.parseInt(item["response"]["playMoney"].ToString()));

                    // Handlers are removed before the Poker scene loads, in the same order as
                    // every other scene change here.
                    unbindSocket();
                    Application.LoadLevel("Poker");
                }
                else
                {
                    // The reply carries a message instead of a game. Alert shows it and then
                    // leaves for the profile screen.
                    StartCoroutine(Alert(item["response"]["message"].ToString()));
                }
                
            }
            catch (System.Exception ex) { 
                // The whole response is logged so a malformed reply can be inspected.
                Debug.Log("Err "+ ex.Message );
                Debug.Log(item["response"].ToString()); 
            }
        }else {
            ((UILabel)GameObject.Find("pnlNotify/StaticText").GetComponent(typeof(UILabel))).text = "hmm...";
            TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.5f, 0f,0f);
            Debug.Log("No data");
        }
    }

     /// <summary>
     /// Shows msg for three seconds, fades the notify panel out, then calls btnBuyChips. That call
     /// leads to btnProfile, so the player ends up on the Profile scene.
     /// </summary>
     public virtual IEnumerator Alert (string msg)
    {
        
        StartCoroutine(poker.GetLang( msg+"", "pnlNotify/StaticText") );
        yield return new WaitForSeconds(3);
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 0f,0f);
        btnBuyChips();
    }


    public virtual void btnLeagues ()
    {
        GameObject.Find("btnLeagues/ButtonPress").GetComponent<ParticleSystem>().Play(true);
        showInfoPanel(vBuyChips);
        
    }

    /// <summary>
    /// Does not open the buy-chips panel. It routes to btnProfile and so leaves this scene.
    /// </summary>
    public virtual void btnBuyChips ()
    {
        btnProfile();
    }

    public virtual void btnCashGameSettings ()
    {
        showInfoPanel(vCashGame);
    }

    public virtual void btnCashGameLobby ()
    {
        unbindSocket();
        Application.LoadLevel("Lobby");
    }

    public virtual void btnSeasonInfos ()
    {
        showInfoPanel(vSeason);
    }

    /// <summary>
    /// The season-settings button opens the cash-out form.
    /// </summary>
    public virtual void btnSeasonSettings ()
    {
        btnCashOut();
    }

    /// <summary>
    /// Exactly one of the three info panels ends up visible, or none when null is passed. Every
    /// panel is hidden first so two can never show together.
    /// </summary>
    public virtual void showInfoPanel (GameObject thePanelToShow)
    {
        NGUITools.SetActive(vBuyChips,false);
        NGUITools.SetActive(vCashGame,false);
        NGUITools.SetActive(vSeason,false);
        
        // Uses Unity's object-to-bool check, so a destroyed or missing panel is treated like null.
        if(thePanelToShow) {
            NGUITools.SetActive(thePanelToShow,true);
            ((UIPanel)thePanelToShow.GetComponent(typeof(UIPanel))).alpha = 1;
        }
    }


    /// <summary>
    /// Sends two requests with the one usr object. Each SetField comes right before its own Emit,
    /// so each request carries its own "data" string.
    /// </summary>
    public virtual void getInfo ()
    {
        
        // Example: the player name "Ann Lee" is URL-escaped into "&username=" plus that name,
        // escaped.
        usr.SetField("data","&username="+WWW.EscapeURL(PlayerPrefs.GetString("playerName")));
        socket.Emit("get_profile", usr);
        usr.SetField("data","&playerId="+PlayerPrefs.GetString("playerId"));
        socket.Emit("get_notification", usr);
    }

    /// <summary>
    /// Asks for the unread-mail count. The answer is handled in gotMailNum.
    /// </summary>
    public virtual void refresh_unread_mail_num ()
    {
        usr.SetField("data","&action=unreadNum&playerId="+PlayerPrefs.GetString("playerId"));
        socket.Emit("get_mail", usr);
    }


    /// <summary>
    /// Copies the profile reply into PlayerPrefs, refreshes the header labels, applies the language
    /// and shows the buy-chips panel. A missing key throws partway through, and the empty catch
    /// leaves the keys written before it updated and the rest unchanged.
    /// </summary>
    public virtual void gotProfile (SocketIO.SocketIOEvent e)
    {
        Debug.Log("[SocketIO] gotProfile received: " + e.name + " " + e.data);
        
        JsonData item = JsonMapper.ToObject(e.data.ToString());
        try
            {
                PlayerPrefs.SetString("playerName", item["response"]["playerName"].ToString());
                PlayerPrefs.SetString("playerBank", item["response"]["playerBank"].ToString());
                PlayerPrefs.SetString("playerBankAmount", item["response"]["playerBankAmount"].ToString());
                PlayerPrefs.SetString("playerRank", item["response"]["playerRank"].ToString());
                PlayerPrefs.SetString("playerAvatar", item["response"]["playerAvatar"].ToString());
                PlayerPrefs.SetString("playerLanguage", item["response"]["language"].ToString());
                PlayerPrefs.SetString("playerLevel", item["response"]["playerLevel"].ToString());
                PlayerPrefs.SetString("playerLevelPoints", item["response"]["playerLevelPoints"].ToString());
                PlayerPrefs.SetString("playerGold",  item["response"]["playerGold"].ToString());

                // Resets the tournament id to "0" on each profile refresh.
                PlayerPrefs.SetString("tournamentId","0");

                ((UILabel)GameObject.Find("StaticPlayerName").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerName");
                ((UILabel)GameObject.Find("lblPlayerRank").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerRank");
                ((UILabel)GameObject.Find("lblBuyChips").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerBank") + " chips";
                ((UILabel)GameObject.Find("StaticCashGame").GetComponent(typeof(UILabel))).text = CurrencyFormat(strToFloat(PlayerPrefs.GetString("playerBankAmount")));
                
                // The language is applied after "playerLanguage" has just been stored above.
                StartCoroutine(poker.ApplyLang());
                showInfoPanel(vBuyChips);
                
            }
            catch (System.Exception) { 
            }
    }

     /// <summary>
     /// Restores the cash-game controls from PlayerPrefs. It runs at the start of Start, before any
     /// button is bound.
     /// </summary>
     public virtual void SetBetSettings ()
    {
        // Without a saved value the slider defaults to 0.8.
        if(PlayerPrefs.HasKey("CashGameAmount"))
            ((UISlider)GameObject.Find("sldCashGameAmount").GetComponent(typeof(UISlider))).value = PlayerPrefs.GetFloat("CashGameAmount");
        else
            ((UISlider)GameObject.Find("sldCashGameAmount").GetComponent(typeof(UISlider))).value = 0.8f;
        
        ((UISprite)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn5Players";
        // A stored 0 means 9 seats, matching what setCashGameSeats writes. A missing key also
        // gives 9 seats, and only a stored non-zero value keeps the 5-seat sprite.
        if(PlayerPrefs.HasKey("CashGameSeats"))
        {
            if(PlayerPrefs.GetInt("CashGameSeats") == 0)
                ((UISprite)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
        }
        else
            ((UISprite)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
        // The flag is taken from the sprite that was just chosen, so flag and picture always
        // match.
        chkCashGameSeats = ((UISprite)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName == "btn9Players";


        ((UISprite)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
        // For speed, 1 means fast. A missing key or 0 leaves the slow sprite and keeps
        // chkCashGameSpeed at its field value.
        if(PlayerPrefs.HasKey("CashGameSpeed"))
            if(PlayerPrefs.GetInt("CashGameSpeed") == 0){
                ((UISprite)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";}else{
                    ((UISprite)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedFast";
                    chkCashGameSpeed = true;
            }
    }

    /// <summary>
    /// Empty input returns 0 instead of being parsed, for example "" gives 0 and "1500" gives 1500.
    /// </summary>
    public virtual float strToFloat (string  val)
    {
        return (val == string.Empty) ? 0 : UnityBuiltins.parseFloat(val);
    }

    /// <summary>
    /// "n0" adds group separators and no decimals, rounding the value. For example, 1234567.6
    /// becomes "$1,234,568", with the separator depending on the current culture.
    /// </summary>
    public virtual string CurrencyFormat (float number)
    {
        return "$"+number.ToString("n0");
    }

    /// <summary>
    /// Toggles between 5 and 9 seats. It writes 0 for 9 seats and 1 for 5, the encoding
    /// SetBetSettings reads back.
    /// </summary>
    public virtual void setCashGameSeats ()
    {
        if(chkCashGameSeats == false)
        {
            PlayerPrefs.SetInt("CashGameSeats",0);
            chkCashGameSeats = true;
            ((UISprite)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
        }
        else
        {
            PlayerPrefs.SetInt("CashGameSeats",1);
            chkCashGameSeats = false;
            ((UISprite)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn5Players";
        }
    }

    /// <summary>
    /// Toggles speed. It writes 1 for fast and 0 for slow, the encoding SetBetSettings reads back.
    /// </summary>
    public virtual void setCashGameSpeed ()
    {
        if(chkCashGameSpeed == false)
        {
            PlayerPrefs.SetInt("CashGameSpeed",1);
            chkCashGameSpeed = true;
            ((UISprite)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedFast";
        }
        else
        {
            PlayerPrefs.SetInt("CashGameSpeed",0);
            chkCashGameSpeed = false;
            ((UISprite)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
        }

        Debug.Log("chkCashGameSpeed "+chkCashGameSpeed);
    }

    /// <summary>
    /// Same encoding as the cash-game seats: 0 means 9 seats and 1 means 5.
    /// </summary>
    public virtual void setSitNGoSeats ()
    {
        if(chkSitNGoSeats == false)
        {
            PlayerPrefs.SetInt("SitNGoSeats",0);
            chkSitNGoSeats = true;
            ((UISprite)GameObject.Find("btnSitNGoPlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
        }
        else
        {
            PlayerPrefs.SetInt("SitNGoSeats",1);
            chkSitNGoSeats = false;
            ((UISprite)GameObject.Find("btnSitNGoPlayers").GetComponent(typeof(UISprite))).spriteName = "btn5Players";
        }
    }

    /// <summary>
    /// For SitNGoSpeed, 0 means fast and 1 means slow, which is the reverse of the CashGameSpeed
    /// key.
    /// </summary>
    public virtual void setSitNGoSpeed ()
    {
        
        if(chkSitNGoSpeed == false)
        {
            PlayerPrefs.SetInt("SitNGoSpeed",0);
            chkSitNGoSpeed = true;
            ((UISprite)GameObject.Find("btnSitNGoSpeed").GetComponent(typeof(UISprite))).spriteName = "speedFast";
        }
        else
        {
            PlayerPrefs.SetInt("SitNGoSpeed",1);
            chkSitNGoSpeed = false;
            ((UISprite)GameObject.Find("btnSitNGoSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
        }
        Debug.Log("Speed "+PlayerPrefs.GetInt("SitNGoSpeed"));
    }

    /// <summary>
    /// Runs on each socket open. It stores the current socket id in usr and sends get_sync with it.
    /// </summary>
    public virtual void TestOpen (SocketIO.SocketIOEvent e)
    {
       usr.SetField("socketId",socket.sid);
        socket.Emit("get_sync", usr);
        Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
    }

    public virtual void TestError (SocketIO.SocketIOEvent e)
    {
        Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
        Debug.Log(e);
    }

    public virtual void TestClose (SocketIO.SocketIOEvent e)
    {
        Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
    }

    /// <summary>
    /// Each Off pairs with an On in Awake. Missing one would leave a handler of this object bound
    /// after the scene unloads.
    /// </summary>
    public virtual void unbindSocket ()
    {
        // Anytime we Application.LoadLevel(...) we need to make sure that we Off() every socket handler.
        socket.Off("open",TestOpen);
        socket.Off("gotProfile",gotProfile);
        socket.Off("error",TestError);
        socket.Off("close",TestClose);
        socket.Off("gotPlay",gotPlay);
        socket.Off("gotMailNum",gotMailNum);
        socket.Off("gotNotification",gotNotification);
    }

    /// <summary>
    /// Shows or hides the unread-mail badge from the reply's "Num" value. A reply without Num
    /// throws, is ignored, and leaves the badge as it was.
    /// </summary>
    public virtual void gotMailNum (SocketIO.SocketIOEvent e)
    {
        Debug.Log("[SocketIO] gotMailNum received: " + e.name + " " + e.data);
        JsonData item = JsonMapper.ToObject(e.data.ToString());
        try
            {
                // An empty count clears the label and hides the sprite. Any other text, "0"
                // included, is shown with the sprite visible.
                if(item["Num"].ToString() == string.Empty)
                {
                   ((UILabel)GameObject.Find("pnlControls/btnNotices/Label").GetComponent(typeof(UILabel))).text = string.Empty;
                   ((UISprite)GameObject.Find("pnlControls/btnNotices/Sprite").GetComponent(typeof(UISprite))).alpha = 0;
                }
                else
                {
                    ((UILabel)GameObject.Find("pnlControls/btnNotices/Label").GetComponent(typeof(UILabel))).text = item["Num"].ToString();
                    ((UISprite)GameObject.Find("pnlControls/btnNotices/Sprite").GetComponent(typeof(UISprite))).alpha = 1;
                }
            }
            catch (System.Exception) { }
    }

    /// <summary>
    /// Turns the notice list into one stored string, then calls handleNotices to show it. A
    /// malformed reply is ignored, and earlier stored notices stay as they were.
    /// </summary>
    public virtual void gotNotification (SocketIO.SocketIOEvent e)
    {
        Debug.Log("[SocketIO] gotNotification received: " + e.name + " " + e.data);
        JsonData item = JsonMapper.ToObject(e.data.ToString());
        try
            {
            string  noteString = string.Empty;
             for ( int i = 0 ; i < item["response"].Count ; i++ )
             {
                // Entries are "id^title" joined by "|" with no trailing separator. For example,
                // ids 3 and 7 with titles A and B give "3^A|7^B". A title containing "^" or "|"
                // would split wrongly later.
                noteString+=item["response"][i]["id"]+"^"+item["response"][i]["title"]+(i != (item["response"].Count-1) ? "|" : string.Empty);
             }
            
              PlayerPrefs.SetInt("NoticeNum",item["response"].Count);
              PlayerPrefs.SetString("Notices",noteString);
              handleNotices();

            }
            catch (System.Exception) { }
            
        
    }

    /// <summary>
    /// Loads the stored notices into NoticeItem, shows the first one, and then clears both stored
    /// keys. A later call with nothing stored returns at once.
    /// </summary>
    public virtual void handleNotices ()
    {
        if(PlayerPrefs.GetString("Notices") == string.Empty) return;

        // An empty response list stores "", which the check above stops. So the split always
        // yields at least one entry.
        NoticeItem = new Array((IEnumerable)PlayerPrefs.GetString("Notices").Split(new char[]{'|'}));
        showNotices();
        PlayerPrefs.SetString("Notices",string.Empty);
        PlayerPrefs.SetInt("NoticeNum",0);
    }

    /// <summary>
    /// Shows only the head of the queue as a new pnlEvent child of "UI Root". The other entries
    /// stay in NoticeItem for later calls.
    /// </summary>
    public virtual void showNotices ()
    {
        
        if(NoticeItem == null || NoticeItem.length == 0) return;
        // item[0] is the id and item[1] the title. An entry with no "^" has no item[1] and throws
        // on the title line.
        string [] item = NoticeItem[0].ToString().Split(new char[]{'^'});
        GameObject pnlEvent = Resources.Load("pnlEvent",typeof(GameObject)) as GameObject;
        // This renames the loaded resource object itself, before it is instantiated.
        pnlEvent.name = "pnlEvent"+item[0];
        GameObject newEvent = NGUITools.AddChild(GameObject.Find("UI Root"), pnlEvent);
        ((sceneEvent)newEvent.GetComponent(typeof(sceneEvent))).noticeId = UnityBuiltins.parseInt(item[0]);
        ((sceneEvent)newEvent.GetComponent(typeof(sceneEvent))).title = item[1];
        ((sceneEvent)newEvent.GetComponent(typeof(sceneEvent))).showUp();

        // The head is removed only after the panel is set up, so an exception above leaves it
        // queued.
        NoticeItem.RemoveAt(0);
    }

  


     /// <summary>
     /// Activates the message view and writes the localised msg into its label through GetLang.
     /// </summary>
     public virtual void showMSG (string  msg)
    {
        NGUITools.SetActive(vMSG,true);
        StartCoroutine(poker.GetLang(msg, "viewMSG/lblInfo"));
    }

    /// <summary>
    /// Empties the label before hiding, so the next showMSG does not flash old text.
    /// </summary>
    public virtual void btnCloseMSG ()
    {
        ((UILabel)GameObject.Find("viewMSG/lblInfo").GetComponent(typeof(UILabel))).text = string.Empty;
        NGUITools.SetActive(vMSG,false);
    }

    public virtual void Main ()
    {
    }
}
