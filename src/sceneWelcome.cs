/*
 * Runs at startup: prepares local storage and default settings, then tries to log the player in
 * automatically over the shared Socket.IO connection. Start writes defaults into PlayerPrefs,
 * gives the device a persistent generated uid, binds socket event handlers and builds the request
 * envelope. Nothing is sent until the socket's open event, whose handler records the socket id and
 * calls Connect to emit auto_login. autologinRsp goes to the Login scene when the server reports
 * no user, or stores the returned profile in PlayerPrefs and opens Home. A failed reply leaves the
 * player here with the Retry button enabled, which sends the same request again.
 */
using System;
using System.Net.NetworkInformation;
using System.IO;
using UnityEngine;
using SocketIO;
using LitJson;

[System.Serializable]
public class sceneWelcome : MonoBehaviour
{
    public Poker poker;
    [System.NonSerialized]
    public static object uid;
    public SocketIOComponent socket;
    public JSONObject usr;
    public bool fetchAssets;
    public int imageNum;
    public int processedImage;

    public virtual void Awake()
    {
        // Retry stays disabled until a login reply fails; Start disables it again after wiring its
        // click handler.
        GameObject.Find("btnRetry").GetComponent<UIButton>().isEnabled = false;
    }

    public virtual void Start()
    {
        // -1 is Unity's SleepTimeout.NeverSleep, so the screen stays on while this scene waits for
        // the server.
        Screen.sleepTimeout = -1;
        // Add Folder
        DirectoryInfo folder = new DirectoryInfo(Application.persistentDataPath + "/" + "gifts");
        // The gifts folder under persistentDataPath is created on the first launch; later launches
        // find it and skip this.
        if (folder.Exists == false)
        {
            Debug.Log("create folder");
            folder.Create();
        }

        UIEventListener.Get(GameObject.Find("btnRetry")).onClick = go => btnRetry();

        // Default settings
        PlayerPrefs.SetString("server", "https://poker-server.example/api2.5/");
        PlayerPrefs.SetString("key", "YOUR_API_KEY");
        PlayerPrefs.SetString("facebookEnabled", "false");
        PlayerPrefs.SetString("tableLevelLockEnabled", "false");
        PlayerPrefs.SetString("playerLevelEnabled", "false");
        if (!PlayerPrefs.HasKey("playerLanguage"))
            PlayerPrefs.SetString("playerLanguage", "en");
        PlayerPrefs.SetString("lastlevel", "Lobby");
        PlayerPrefs.SetString("playerVoiceFeature", "On");
        PlayerPrefs.SetString("JumpTableFeature", "Off");

        if (Application.internetReachability == NetworkReachability.NotReachable)
            Debug.Log("No internet");

        // prgBar
        GameObject.Find("prgBar").GetComponent<UIProgressBar>().value = 0;
        GameObject.Find("prgBar").GetComponent<UISprite>().alpha = 0;

        // unique id for guest login
        string localId = PlayerPrefs.GetString("uid");
        // GetString returns an empty string for a missing key, so the first launch generates a
        // GUID and stores it, and every later launch reuses it as the device's uid.
        if (localId == string.Empty)
        {
            localId = System.Guid.NewGuid().ToString();
            PlayerPrefs.SetString("uid", localId);
        }

        socket = GameObject.Find("SocketIO").GetComponent("SocketIOComponent") as SocketIOComponent;
        // Auto-login does not start here; it begins when the socket's "open" event arrives and
        // calls connectBralavia.
        socket.On("autologinRsp", autologinRsp);
        socket.On("open", TestOpen);
        socket.On("error", TestError);
        socket.On("close", TestClose);

        usr = new JSONObject(JSONObject.Type.OBJECT);
        usr.AddField("uid", PlayerPrefs.GetString("uid"));
        usr.AddField("key", PlayerPrefs.GetString("key"));
        usr.AddField("username", string.Empty);
        usr.AddField("playerMove", string.Empty);
        usr.AddField("joinGame", string.Empty);
        usr.AddField("msg", string.Empty);
        // for json data
        usr.AddField("data", string.Empty);

        usr.AddField("language", PlayerPrefs.GetString("playerLanguage"));
        usr.AddField("gameID", string.Empty);
        GameObject.Find("btnRetry").GetComponent<UIButton>().isEnabled = false;
    }

    public virtual void unbindSocket()
    {
        socket.Off("autologinRsp", autologinRsp);
        socket.Off("open", TestOpen);
        socket.Off("error", TestError);
        socket.Off("close", TestClose);
    }

    public virtual void TestOpen(SocketIOEvent e)
    {
        // The envelope built in Start has no socketId; it is filled in here from socket.sid once
        // the connection reports open.
        usr.SetField("socketId", socket.sid);
        Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
        connectBralavia();
    }

    public virtual void TestError(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
        Debug.Log(e);
    }

    public virtual void TestClose(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
    }

    public virtual void Connect()
    {
        // Marks the request as a login attempt; btnRetry also reaches here and resends the same
        // envelope.
        usr.SetField("data", "&action=process");
        socket.Emit("auto_login", usr);
    }

    public virtual void btnRetry()
    {
        Connect();
    }

    /// <summary>
    /// A null event, or a reply whose response lacks any field read below, leaves the player on
    /// this screen with Retry enabled instead of changing scene.
    /// </summary>
    public virtual void autologinRsp(SocketIOEvent e)
    {
        if (e != null)
        {
            Debug.Log("[SocketIO] autologinRsp received: " + e.name + " " + e.data);
            JsonData model = JsonMapper.ToObject(e.data.ToString());
            try
            {
                // NOUSER in playerName means the server found no player for this uid; the stored
                // name is cleared before leaving the scene.
                if (model["response"]["playerName"].ToString() == "NOUSER")
                {
                    PlayerPrefs.SetString("playerName", string.Empty);

                    // Start stores "playerLanguage" when none is stored, so in this flow this
                    // branch always goes to Login.
                    if (PlayerPrefs.HasKey("playerLanguage"))
                    {
                        unbindSocket();
                        Application.LoadLevel("Login");
                    }
                    else
                    {
                        unbindSocket();
                        Application.LoadLevel("Language");
                    }
                }
                else
                {
                    // Only a non-guest email resets the guest flag to 0; a guest email leaves
                    // whatever guest value was already stored.
                    if (!model["response"]["playerEmail"].ToString().Contains("guest.com"))
                        PlayerPrefs.SetInt("guest", 0);

                    // Each profile value is copied into PlayerPrefs as a string; if a key is
                    // missing the indexer throws, the catch enables Retry, and the values already
                    // written stay written.
                    PlayerPrefs.SetString("playerName", model["response"]["playerName"].ToString());
                    PlayerPrefs.SetString("playerBank", model["response"]["playerBank"].ToString());
                    PlayerPrefs.SetString("playerBankAmount", model["response"]["playerBankAmount"].ToString());
                    PlayerPrefs.SetString("playerRank", model["response"]["playerRank"].ToString());
                    PlayerPrefs.SetString("playerAvatar", model["response"]["playerAvatar"].ToString());
                    PlayerPrefs.SetString("playerLevel", model["response"]["playerLevel"].ToString());
                    PlayerPrefs.SetString("playerLevelPrg", model["response"]["playerLevelPrg"].ToString());
                    PlayerPrefs.SetString("playerLevelPoints", model["response"]["playerLevelPoints"].ToString());
                    PlayerPrefs.SetString("playerDealerId", model["response"]["playerDealerId"].ToString());
                    PlayerPrefs.SetString("playerId", model["response"]["playerId"].ToString());
                    PlayerPrefs.SetString("loadVocab", model["response"]["loadVocab"].ToString());
                    GameObject.Find("prgBar").GetComponent<UISprite>().alpha = 0;
                    // Handlers are removed before every scene change here because the SocketIO
                    // object outlives this scene.
                    unbindSocket();
                    Application.LoadLevel("Home");
                }
            }
            catch (Exception err)
            {
                GameObject.Find("btnRetry").GetComponent<UIButton>().isEnabled = true;
                Debug.Log("Err " + err.Message);
            }
        }
        else
        {
            GameObject.Find("btnRetry").GetComponent<UIButton>().isEnabled = true;
            // Zero-duration tween, so the notify panel's alpha drops to 0 at once.
            TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0f, 0f, 0f);
            Debug.Log("No data");
        }
    }

    /// <summary>
    /// Called from TestOpen, so each time the socket reports open, a login request is sent and a
    /// fresh Poker helper is created.
    /// </summary>
    public virtual void connectBralavia()
    {
        Connect();

        poker = new Poker();
        poker.Init();
        StartCoroutine(poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
    }

    public virtual void Main()
    {
    }
}
