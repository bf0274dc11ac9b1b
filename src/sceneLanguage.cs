/*
 * Lets the player pick the interface language. Awake finds the socket component and hides the
 * notification panel. Start builds a user JSON payload from PlayerPrefs and wires every language
 * button. Each button calls setLanguage, which saves the code, icon and title, shows a random
 * phrase from "loadVocab", emits "get_profile" with the username and language, and loads the
 * Profile scene. Unity runs Awake before Start, so socket is already set when Start reads
 * socket.sid.
 */
using UnityEngine;
using System.Collections;
using SocketIO;

[System.Serializable]
public class sceneLanguage : MonoBehaviour 
{	
	public Poker poker;
	public string language = string.Empty;
	public string languageIcon = string.Empty;
	public string languageTitle = string.Empty;
	public SocketIOComponent socket;
	public JSONObject usr;

	public virtual IEnumerator Start ()
	{
		// usr is the payload sent on the socket later. PlayerPrefs.GetString returns an empty
		// string for keys that were never saved, so a new player gets empty fields.
		usr = new JSONObject(JSONObject.Type.OBJECT);
		usr.AddField("uid",PlayerPrefs.GetString("uid"));
		usr.AddField("key",PlayerPrefs.GetString("key"));
		usr.AddField("username", PlayerPrefs.GetString("playerName"));
		usr.AddField("playerMove", string.Empty);
		usr.AddField("joinGame", string.Empty);
		usr.AddField("msg", string.Empty);
		usr.AddField("data", string.Empty);
		// This depends on Awake having assigned socket, and Awake runs before this Start.
		usr.AddField("socketId", socket.sid);
		usr.AddField("language", PlayerPrefs.GetString("playerLanguage"));
		usr.AddField("gameID",string.Empty);

		// Each name passed to GameObject.Find must match an object in the scene.
		UIEventListener.Get(GameObject.Find("btnBack")).onClick = delegate { btnBack(); };
		UIEventListener.Get(GameObject.Find("btnEN")).onClick = delegate { setEN(); };
		UIEventListener.Get(GameObject.Find("btnTR")).onClick = delegate { setTR(); };
		UIEventListener.Get(GameObject.Find("btnRU")).onClick = delegate { setRU(); };
		UIEventListener.Get(GameObject.Find("btnDE")).onClick = delegate { setDE(); };
		UIEventListener.Get(GameObject.Find("btnNL")).onClick = delegate { setNL(); };
		UIEventListener.Get(GameObject.Find("btnDA")).onClick = delegate { setDA(); };
		UIEventListener.Get(GameObject.Find("btnKO")).onClick = delegate { setKO(); };
		UIEventListener.Get(GameObject.Find("btnTH")).onClick = delegate { setTH(); };
		UIEventListener.Get(GameObject.Find("btnCS")).onClick = delegate { setCS(); };
		UIEventListener.Get(GameObject.Find("btnHR")).onClick = delegate { setHR(); };
		UIEventListener.Get(GameObject.Find("btnLB")).onClick = delegate { setLB(); };
		UIEventListener.Get(GameObject.Find("btnID")).onClick = delegate { setID(); };
		UIEventListener.Get(GameObject.Find("btnFR")).onClick = delegate { setFR(); };
		UIEventListener.Get(GameObject.Find("btnSE")).onClick = delegate { setSE(); };
		UIEventListener.Get(GameObject.Find("btnES")).onClick = delegate { setES(); };
		UIEventListener.Get(GameObject.Find("btnNO")).onClick = delegate { setNO(); };
		UIEventListener.Get(GameObject.Find("btnHI")).onClick = delegate { setHI(); };
		UIEventListener.Get(GameObject.Find("btnZH")).onClick = delegate { setZH(); };

		// If no language has been saved yet, the back button is made fully transparent. This
		// nudges a first-time player to choose a language.
		if (!PlayerPrefs.HasKey("playerLanguage")) {
			(GameObject.Find("btnBack").GetComponent(typeof(UISprite)) as UISprite).alpha = 0f;
		}

		// Start does not finish until the ApplyLang coroutine has completed.
		yield return StartCoroutine(poker.ApplyLang());
	}

	public virtual void Awake ()
	{
		// The component is looked up by its type name as a string, then cast.
		socket = GameObject.Find("SocketIO").GetComponent("SocketIOComponent") as SocketIOComponent;
		poker = new Poker();

		(GameObject.Find ("pnlNotify").GetComponent (typeof(UIPanel)) as UIPanel).alpha = 0;
		// With a duration of 0, pnlNotify jumps straight to this position while it is still
		// invisible.
		TweenPosition.Begin (GameObject.Find ("pnlNotify"), 0, new Vector3 (-582.9998f, 285.9998f, 0));
	}
	

	public virtual void Update ()
	{
		
	}

	public virtual void setEN()
	{
		// Each setter passes a language code, an icon name and a display title. The code and icon
		// can differ, for example setDA passes "da" and "dk".
		setLanguage("en", "gb", "English");
	}
	public virtual void setTR()
	{
		setLanguage("tr", "tr", "Türk");
	}
	public virtual void setRU()
	{
		setLanguage("ru", "ru", "русский");
	}
	public virtual void setDE()
	{
		setLanguage("de", "de", "Deutsch");
	}
	public virtual void setNL()
	{
		setLanguage("nl", "nl", "Nederlands");
	}
	public virtual void setDA()
	{
		setLanguage("da", "dk", "Dansk");
	}
	public virtual void setKO()
	{
		setLanguage("ko", "kr", "한국의");
	}
	public virtual void setTH()
	{
		setLanguage("th", "th", "ไทย");
	}
	public virtual void setCS()
	{
		setLanguage("cs", "cz", "Czeck");
	}
	public virtual void setHR()
	{
		setLanguage("hr", "hr", "Hrvatski");
	}
	public virtual void setLB()
	{
		setLanguage("ar", "lb", "العربية");
	}
	public virtual void setID()
	{
		setLanguage("id", "id", "Indonesia");
	}
	public virtual void setFR()
	{
		setLanguage("fr", "fr", "Français");
	}
	public virtual void setSE()
	{
		setLanguage("sv", "se", "Svenska");
	}
	public virtual void setES()
	{
		setLanguage("es", "es", "Español");
	}
	public virtual void setNO()
	{
		setLanguage("no", "no", "Norsk");
	}
	public virtual void setHI()
	{
		setLanguage("hi", "in", "हिन्दी");
	}
	public virtual void setZH()
	{
		setLanguage("zh", "cn", "中国");
	}
	
	public virtual void setLanguage(string lang, string langIcon, string langTitle)
	{
		language 		= lang;
		languageIcon 	= langIcon;
		languageTitle 	= langTitle;
		
		// Start reads "playerLanguage" on later visits to decide whether to show the back button.
		PlayerPrefs.SetString("playerLanguage", language);
		PlayerPrefs.SetString("playerLanguageIcon", languageIcon);
		PlayerPrefs.SetString("playerLanguageTitle", languageTitle);
		
		if (PlayerPrefs.HasKey("playerLanguage")) {
			string vocab = PlayerPrefs.GetString("loadVocab");
			// The separator ","[0] is the char ','. Random.Range with ints excludes its maximum.
			// For "A,B,C", the index falls in 0..2. An empty "loadVocab" still splits into one
			// empty element.
			string[] vocabArray = vocab.Split(","[0]);
			StartCoroutine(poker.GetLang(vocabArray[Random.Range(0,vocabArray.Length)], "pnlNotify/StaticText"));

			// Fades pnlNotify up to full alpha over 0.3 seconds so the phrase becomes visible.
			TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1, 0);
			// "data" carries a query-string fragment such as "&username=Bob&language=de". Only the
			// username is URL-escaped.
			usr.SetField("data", "&username="+WWW.EscapeURL(PlayerPrefs.GetString("playerName"))+"&language="+lang);
			socket.Emit("get_profile",usr);
			// The scene changes right after the emit, without waiting for any reply.
			btnBack();
		} else {
			Application.LoadLevel("Login");
		}
	}
	
	public virtual void btnBack()
	{
		Application.LoadLevel("Profile");
	}
	
	
	public virtual void Main ()
	{
	}
}
