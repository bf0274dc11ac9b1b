/*
 * Lists leagues fetched from the server and starts a game from a chosen row. Start wires the
 * buttons, hides the chip-store view, shows "Please wait..." and requests "venues.php?t=1".
 * OnRequestFinished then adds one table row per league. btnPlay requests "play.php" for the
 * clicked row's gameId. OnRequestLobbyFinished then either stores the game settings in PlayerPrefs
 * and loads the Poker scene, or shows the server's message and opens the store. After each yield
 * on poker.api, the code reads poker.data as that request's response.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class sceneLeagues : MonoBehaviour 
{
	private object csNGUITools;
	
	public Poker poker;
	public GameObject uiTable;
	public GameObject uiRow;
	public GameObject vBuyChips;
	public GameObject[] tableRows;
	public bool isReady;
	
	public virtual IEnumerator Start ()
	{
		tableRows = new GameObject[100];
		vBuyChips = GameObject.Find("viewBuyChips");
		// Records this scene under "lastlevel".
		PlayerPrefs.SetString("lastlevel", "Leagues");

		UIEventListener.Get(GameObject.Find("btnBack")).onClick = delegate { btnBack(); };
		UIEventListener.Get(GameObject.Find("btnStore")).onClick = delegate { btnBuyChips(); };
		// The store buttons are wired in reverse order: btnBuyChips6 buys "eng1", and btnBuyChips1
		// buys "eng6".
		UIEventListener.Get(GameObject.Find("btnBuyChips6")).onClick = delegate { btnBuyENG1(); };
		UIEventListener.Get(GameObject.Find("btnBuyChips5")).onClick = delegate { btnBuyENG2(); };
		UIEventListener.Get(GameObject.Find("btnBuyChips4")).onClick = delegate { btnBuyENG3(); };
		UIEventListener.Get(GameObject.Find("btnBuyChips3")).onClick = delegate { btnBuyENG4(); };
		UIEventListener.Get(GameObject.Find("btnBuyChips2")).onClick = delegate { btnBuyENG5(); };
		UIEventListener.Get(GameObject.Find("btnBuyChips1")).onClick = delegate { btnBuyENG6(); };
		UIEventListener.Get(GameObject.Find("btnCloseBuyChips")).onClick = delegate { btnCloseBuyChips(); };
		
		// The store view is placed instantly and then deactivated, so btnBuyChips later shows it
		// at this position.
		TweenPosition.Begin(vBuyChips, 0, new Vector3 (446, -517, 0));
		
		NGUITools.SetActive(vBuyChips, false);

		poker = new Poker();
		// poker is created and initialised before any GetLang or api call in this class.
		poker.Init();
		
		StartCoroutine(poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
		StartCoroutine(poker.GetLang("Please wait...", "pnlNotify/StaticText"));
		(GameObject.Find ("pnlNotify").GetComponent (typeof(UIPanel)) as UIPanel).alpha = 1;
		
		// Execution resumes only after the request finishes, so poker.data holds its response.
		yield return StartCoroutine(poker.api("venues.php?t=1"));
		OnRequestFinished(poker.data);
	}
	
	public virtual void Update ()
	{
		
	}

	public virtual void btnBuyENG1()
	{
		buyChips("eng1");
	}
	public virtual void btnBuyENG2()
	{
		buyChips("eng2");
	}
	public virtual void btnBuyENG3()
	{
		buyChips("eng3");
	}
	public virtual void btnBuyENG4()
	{
		buyChips("eng4");
	}
	public virtual void btnBuyENG5()
	{
		buyChips("eng5");
	}
	public virtual void btnBuyENG6()
	{
		buyChips("eng6");
	}
	public virtual void buyChips(string item)
	{
		// Only shows and fades in the "Contacting store.." notice.
		StartCoroutine(poker.GetLang("Contacting store..", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1, 0);
	}
	public virtual void btnCloseBuyChips()
	{
		NGUITools.SetActive(vBuyChips, false);
	}
	public virtual void btnBuyChips()
	{
		NGUITools.SetActive(vBuyChips, true);
	}
	
	public virtual void btnBack()
	{
		Application.LoadLevel("Home");
	}
	
	public virtual IEnumerator loadLobby(object table)
	{
		// isReady stays false while the request is pending, until OnRequestFinished sets it true.
		isReady = false;
		
		yield return StartCoroutine(poker.api("lobby.php?table=" + table));
		OnRequestFinished(poker.data);
	}
	
	/// <summary>
	/// Whatever is parsed, isReady ends true, the table is repositioned and the wait notice is
	/// hidden. A null response throws on the Debug.Log above before reaching the string check.
	/// </summary>
	public virtual void OnRequestFinished(object response)
	{
		Debug.Log("Response: "+response.ToString());
		
		// A response that is not a string skips parsing but still runs the steps below.
		if (response is string) {
			LitJson.JsonData parseData = LitJson.JsonMapper.ToObject(response.ToString());
			
			// Any exception inside the loop stops it silently, such as a missing field or a failed
			// int.Parse. Rows added before the failure stay on the table.
			try {
				foreach (LitJson.JsonData data in parseData["response"]) {
					
					Debug.Log(data.ToString());
					
					// NGUITools.AddChild creates a row from the uiRow prefab under uiTable. New
					// rows are added after any rows already there.
					GameObject row = NGUITools.AddChild(uiTable, uiRow);

					(row.transform.GetComponent(typeof(lobbyRow))as lobbyRow).leagueId = int.Parse(data["leagueId"].ToString());
					
					(row.transform.Find("League").GetComponent(typeof(UILabel)) as UILabel).text = data["title"].ToString();
					(row.transform.Find("Points").GetComponent(typeof(UILabel)) as UILabel).text = data["points"].ToString();
					(row.transform.Find("Members").GetComponent(typeof(UILabel)) as UILabel).text = data["players"].ToString();
					(row.transform.Find("MinLevel").GetComponent(typeof(UILabel)) as UILabel).text = data["minLevel"].ToString();
					(row.transform.Find("JoiningFees").GetComponent(typeof(UILabel)) as UILabel).text = data["simpleFee"].ToString();
				}
			} catch (System.Exception) {
			}
		}
		isReady = true;
		
		(uiTable.GetComponent(typeof(UITable))as UITable).Reposition();

		(GameObject.Find ("pnlNotify").GetComponent (typeof(UIPanel)) as UIPanel).alpha = 0;
	}
	
	public virtual void btnPlay(GameObject go)
	{
		StartCoroutine(poker.GetLang("Please wait...", "pnlNotify/StaticText"));
		(GameObject.Find ("pnlNotify").GetComponent (typeof(UIPanel)) as UIPanel).alpha = 1;
		// The gameId is read from the lobbyRow component on the clicked row.
		StartCoroutine(btnPlayNow((go.GetComponent(typeof(lobbyRow))as lobbyRow).gameId));
	}
	public virtual IEnumerator btnPlayNow(object gameId)
	{
		yield return StartCoroutine(poker.api("play.php?action=process&gameId=" + gameId));
		
		Debug.Log("play.php?action=process&gameId=" + gameId);
		OnRequestLobbyFinished(poker.data);		
	}
	public virtual void OnRequestLobbyFinished(object response)
	{
		if (response is string) {
			Debug.Log(response.ToString());
			LitJson.JsonData parseData = LitJson.JsonMapper.ToObject(response.ToString());
			
			try {
				// An empty gameID means no game was assigned, so the server's message is shown
				// instead.
				if (parseData["response"]["gameID"].ToString() != string.Empty) {
					PlayerPrefs.SetString("gameID", parseData["response"]["gameID"].ToString());
					PlayerPrefs.SetString("tabletype", parseData["response"]["tabletype"].ToString());
					PlayerPrefs.SetString("seats", parseData["response"]["seats"].ToString());
					PlayerPrefs.SetString("storeId", parseData["response"]["storeId"].ToString());
					PlayerPrefs.SetFloat("socketSpeed", strToFloat(parseData["response"]["socketSpeed"].ToString()));
					// The game settings are saved before the scene load so the Poker scene can
					// read them.
					Application.LoadLevel("Poker");
				} else {
					StartCoroutine(Alert(parseData["response"]["message"].ToString()));
				}
			} catch (System.Exception ex) {
				Debug.Log("Err "+ex.Message);
				Debug.Log(response.ToString());
			}
		} else {
			(GameObject.Find ("pnlNotify/StaticText").GetComponent (typeof(UILabel)) as UILabel).text = "hmm...";
			TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.5f, 0, 0);
			Debug.Log("No data");
		}
	}
	
	public virtual float strToFloat(string val)
	{
		// An empty value maps to 0. The invariant culture makes "1.5" parse as 1.5 whatever the
		// device locale. Any other non-numeric text throws, and the caller's catch logs it.
		if (val == string.Empty) {
			return 0;
		} else {
			return float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
	
	public virtual IEnumerator Alert(string msg)
	{
		StartCoroutine(poker.GetLang(msg, "pnlNotify/StaticText"));
		// The message stays visible for 3 seconds, then fades out, and the store view opens.
		yield return new WaitForSeconds(3f);
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 0, 0);
		btnBuyChips();
	}
	
	public virtual void Main ()
	{
	}
}
