/*
 * Drives a season lobby screen built on NGUI: it wires buttons, sends requests over a Socket.IO
 * connection and fills labels, sliders and a ranking grid from the JSON replies. Awake finds the
 * message and chip-store views, binds click handlers and the three reply events, and builds the
 * shared usr request object. Start then asks for the player's season info and, through
 * rankBtnClick, for the rank list. Every request goes out as a "get_season" emit whose "data"
 * field is overwritten just before sending, and leaving through the return button unbinds the
 * reply handlers before the Home scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SocketIO;
using LitJson;

[System.Serializable]
public class sceneSeason : MonoBehaviour {

	public Poker poker;

	/// <summary>
	/// Request payload reused by every emit. uid, key, username and socketId are set once in Awake,
	/// while "data" holds a query string such as "&amp;action=ranklist&amp;dealerId=..." that each
	/// caller replaces before emitting.
	/// </summary>
	public JSONObject usr;
	public SocketIOComponent socket;
	public object csNGUITools;

	public GameObject returnBtn;
	public GameObject leagueRuleBtn;
	public GameObject playBtn;
	public GameObject rankBtn;
	public GameObject rewardBtn;
	public GameObject rankPnl;
	public GameObject rewardPnl;
	/// <summary>
	/// True while the rank tab is visible. rankBtnClick and rewardBtnClick swap panels and tab
	/// sprites only when this flag says the other tab is showing, so repeated clicks on the same
	/// tab just request the data again.
	/// </summary>
	public bool rankShow;

	public GameObject topTable;
	
    public GameObject vMSG;
	public GameObject vMatch;

	public GameObject vBuyChips;

	/// <summary>
	/// Runs before Start, so the views, socket and usr exist by the time Start sends its first
	/// request. The socket has to be found before usr is built because its sid goes into the
	/// payload.
	/// </summary>
	public void Awake () {

		vMSG=GameObject.Find("viewMSG");
		vBuyChips=GameObject.Find("viewBuyChips");
		UIEventListener.Get(returnBtn).onClick=go=>returnBtnClick();
		UIEventListener.Get(leagueRuleBtn).onClick=go=>seasonRuleBtnClick();
		UIEventListener.Get(playBtn).onClick=go=>playBtnClick();
		UIEventListener.Get(rankBtn).onClick=go=>rankBtnClick();
		UIEventListener.Get(rewardBtn).onClick=go=>rewardBtnClick();
        UIEventListener.Get(GameObject.Find("viewMSG/btnCloseMSG")).onClick=go=>btnCloseMSG();
        UIEventListener.Get(GameObject.Find("viewMSG/btnMSGOK")).onClick=go=>btnCloseMSG();
		UIEventListener.Get(GameObject.Find("selfProfile/btnInfo")).onClick=go=>btnInfo();

		socket = GameObject.Find("SocketIO").GetComponent("SocketIOComponent") as SocketIOComponent;
        socket.On("gotSeasonPlayer", gotSeasonPlayer);
        socket.On("gotSeasonList", gotSeasonList);
		socket.On("gotSeasonInfo", gotSeasonInfo);

		poker=new Poker();

		// Records this screen as the last one visited; Start also stores "season" as "1", and
		// returnBtnClick sets it back to "0".
		PlayerPrefs.SetString("lastlevel","Season");

		usr = new JSONObject(JSONObject.Type.OBJECT);
		usr.AddField("uid",PlayerPrefs.GetString("uid"));
		usr.AddField("key",PlayerPrefs.GetString("key"));
		usr.AddField("username",PlayerPrefs.GetString("playerName"));
		usr.AddField("data",string.Empty);	
		usr.AddField("socketId",socket.sid);

		UIEventListener.Get(GameObject.Find("btnBuyChips6")).onClick=go=>btnBuyENG1();
		UIEventListener.Get(GameObject.Find("btnBuyChips5")).onClick=go=>btnBuyENG2();
		UIEventListener.Get(GameObject.Find("btnBuyChips4")).onClick=go=>btnBuyENG3();
		UIEventListener.Get(GameObject.Find("btnBuyChips3")).onClick=go=>btnBuyENG4();
		UIEventListener.Get(GameObject.Find("btnBuyChips2")).onClick=go=>btnBuyENG5();
		UIEventListener.Get(GameObject.Find("btnBuyChips1")).onClick=go=>btnBuyENG6();
		UIEventListener.Get(GameObject.Find("btnStore")).onClick=go=>btnBuyChips();
		UIEventListener.Get(GameObject.Find("btnCloseBuyChips")).onClick=go=>btnCloseBuyChips();

        // A zero-duration TweenPosition moves the view at once. Both popups are placed and then
        // hidden until showMSG or btnBuyChips opens them.
        TweenPosition.Begin(vMSG, 0f, new Vector3(452f, -506, 0f));
		NGUITools.SetActive(vMSG.gameObject,false);

		TweenPosition.Begin(vBuyChips, 0f, new Vector3(446, -517, 0f));
		NGUITools.SetActive(vBuyChips.gameObject,false);
	}

	public void Start () {

		// vMatch is parked off-screen and hidden until playBtnClick moves it to (-580, 270).
		TweenPosition.Begin(vMatch, 0f, new Vector3(-580, 1780, 0f));
        NGUITools.SetActive(vMatch.gameObject,false);

		rankShow=false;
		PlayerPrefs.SetString("season","1");
		//Show Name and Avatar
		((UILabel)GameObject.Find("UI Root/pnlSeasonLobby/selfProfile/playerProfile/lblName").GetComponent(typeof(UILabel))).text=PlayerPrefs.GetString("playerName");
		StartCoroutine(loadAvatar(GameObject.Find("UI Root/pnlSeasonLobby/selfProfile/playerProfile/imgPlayerAvatar"),PlayerPrefs.GetString("playerAvatar")));

		usr.SetField("data","&action=playerInfo&dealerId="+PlayerPrefs.GetString("playerDealerId")+"&playerId="+PlayerPrefs.GetString("playerId"));
		socket.Emit("get_season", usr);

		// Opens the rank tab as the default view, which clears the grid and sends the ranklist
		// request right after the playerInfo one.
		rankBtnClick();

		// A stored "seasonPlay" of 1 opens the match view at once and is reset to 0, so the next
		// entry lands on the lobby unless the value is set to 1 again.
		if(PlayerPrefs.GetInt("seasonPlay")==1){
			playBtnClick();
			PlayerPrefs.SetInt("seasonPlay",0);
		}
	}

	/// <summary>
	/// Coroutine that downloads an avatar into the given frame's UITexture. A name containing
	/// ".jpg" past its first character is fetched from the stored server's avatars folder, and any
	/// other name is used as an id for a large remote profile picture. A failed download leaves tex
	/// null, which the material branch replaces with the "fail_pic" resource.
	/// </summary>
	public IEnumerator loadAvatar(GameObject frame,string avatar){
      	Texture2D tex=null;
      	string url=string.Empty;
      	
      	if(avatar.IndexOf(".jpg")>0)
      		url=PlayerPrefs.GetString("server")+"avatars/"+avatar;
      	else
      		url="https://graph.facebook.com/"+avatar+"/picture?type=large";
     
      	WWW www = new WWW(url);
      
      	yield return www;
      
      	try{
      		if(string.IsNullOrEmpty(www.error))
      			tex=www.texture;
      	}catch(Exception){
      		Debug.Log("Failed to load image");
      	}
      	www.Dispose();
		
		((UITexture)frame.GetComponent(typeof(UITexture))).mainTexture=tex;

		Texture2D mask=Resources.Load("avatar_mask", typeof(Texture2D)) as Texture2D;
		Shader shader =  ((UITexture)frame.GetComponent(typeof(UITexture))).shader;
		// With a shader, a new material combines the picture as _MainTex with the "avatar_mask"
		// texture as _Mask. An empty avatar name gets "fail_pic" even when a download succeeded.
		// Without a shader, only mainTexture is set.
		if(shader!=null){
			var material = new Material(shader);
			if(tex!=null)
				material.SetTexture ("_MainTex", tex);
			else
				material.SetTexture ("_MainTex", Resources.Load("fail_pic", typeof(Texture2D)) as Texture2D);
			if(avatar==string.Empty)
				material.SetTexture ("_MainTex", Resources.Load("fail_pic", typeof(Texture2D)) as Texture2D);
			material.SetTexture ("_Mask", mask);
			((UITexture)frame.GetComponent(typeof(UITexture))).material = material;
		}else
			((UITexture)frame.GetComponent(typeof(UITexture))).mainTexture=tex;
	}

	/// <summary>
	/// Each store button passes its own item code, and the mapping runs in reverse: btnBuyChips6
	/// sends "eng1" and btnBuyChips1 sends "eng6".
	/// </summary>
	public void btnBuyENG1(){ buyChips("eng1"); }
  	public void btnBuyENG2(){ buyChips("eng2"); }
  	public void btnBuyENG3(){ buyChips("eng3"); }
  	public void btnBuyENG4(){ buyChips("eng4"); }
  	public void btnBuyENG5(){ buyChips("eng5"); }
  	public void btnBuyENG6(){ buyChips("eng6"); }

	/// <summary>
	/// Shows the "Contacting store.." text in pnlNotify through poker.GetLang and tweens that
	/// panel's alpha to 1 over 0.3 seconds.
	/// </summary>
	public void buyChips(string item){
        StartCoroutine(poker.GetLang("Contacting store..","pnlNotify/StaticText"));
      	TweenAlpha.Begin(GameObject.Find("pnlNotify"),0.3f,1,0);
  	}

  	public void btnCloseBuyChips(){
      	NGUITools.SetActive(vBuyChips,false);
  	}

  	public void btnBuyChips(){
      	NGUITools.SetActive(vBuyChips,true);
  	}

	/// <summary>
	/// The reply handlers registered in Awake are removed first, so they are not left bound to this
	/// component after the scene is replaced.
	/// </summary>
	public void returnBtnClick(){
		unbindSocket();
		PlayerPrefs.SetString("season","0");
		Application.LoadLevel("Home");
	}

	public void seasonRuleBtnClick(){
		showMSG("Seasons run for a period of time. The highest ranking players at the end of a Season win the Season Reward. A new Season will start within 4 hours of a Season finishing. The more Season games you win in, the more Season points you earn.");
	}

	/// <summary>
	/// Clears the grid before every ranklist request so old rows are not shown beside the new list.
	/// gotSeasonList clears it again when the reply arrives.
	/// </summary>
	public void rankBtnClick(){
		foreach (Transform itemObj in ((UIGrid)topTable.GetComponent(typeof(UIGrid))).GetChildList())
		{
			// The avatar's material and downloaded texture go with their row.
			UITexture avatar=(UITexture)itemObj.Find("playerProfile/imgPlayerAvatar").GetComponent(typeof(UITexture));
			Destroy(avatar.material);
			Destroy(avatar.mainTexture);
			NGUITools.Destroy(itemObj.gameObject);
		}

		if(!rankShow){
			rankShow=true;
			NGUITools.SetActive(rewardPnl,false);
			NGUITools.SetActive(rankPnl,true);
			((UIPanel)rankPnl.GetComponent(typeof(UIPanel))).alpha=1;
			((UISprite)rewardBtn.GetComponent(typeof(UISprite))).spriteName="btnTabOff";
			((UISprite)rankBtn.GetComponent(typeof(UISprite))).spriteName="btnTabOn";
		}

		usr.SetField("data","&action=ranklist&dealerId="+PlayerPrefs.GetString("playerDealerId"));
		socket.Emit("get_season", usr);
	}

	public void rewardBtnClick(){

		if(rankShow){
			rankShow=false;
			NGUITools.SetActive(rewardPnl,true);
			NGUITools.SetActive(rankPnl,false);
			((UIPanel)rewardPnl.GetComponent(typeof(UIPanel))).alpha=1;
			((UISprite)rankBtn.GetComponent(typeof(UISprite))).spriteName="btnTabOff";
			((UISprite)rewardBtn.GetComponent(typeof(UISprite))).spriteName="btnTabOn";
		}

		usr.SetField("data","&action=gotSeasonInfo&dealerId="+PlayerPrefs.GetString("playerDealerId"));
		socket.Emit("get_season", usr);
	}

	/// <summary>
	/// Turns the player's season points into a level and a progress bar. The level is 1 plus
	/// points/100 using integer division, and the progress is the remainder as a fraction. For 250
	/// points that gives "Season Lvl. 3" and a slider value of 0.5. A missing field or non-numeric
	/// points value is caught and logged, and the labels keep their old values.
	/// </summary>
	public void gotSeasonPlayer(SocketIOEvent e){
		Debug.Log("[SocketIO] gotSeasonPlayer received: " + e.name + " " + e.data);

		JsonData itemData = JsonMapper.ToObject(e.data.ToString());

		try
		{
			((UILabel)GameObject.Find("UI Root/pnlSeasonLobby/selfProfile/lblLevel").GetComponent(typeof(UILabel))).text="Season Lvl. "+(1+(int.Parse(itemData["response"]["points"].ToString())/100));
            // The remainder is taken as an int and only then divided as a float, so 199 points
            // gives 0.99 rather than 0.
            float levelProgress=(int.Parse(itemData["response"]["points"].ToString())%100);
            levelProgress=levelProgress/100;
			((UISlider)GameObject.Find("UI Root/pnlSeasonLobby/selfProfile/prgBar").GetComponent(typeof(UISlider))).value=levelProgress;
		} // This catch block will handle any errors that may arise
		catch (Exception) {
			// just log that an error occured this time, but execution will continue
			Debug.Log("Error in TRY");
		} // the TryCatch block is now complete

	}

	/// <summary>
	/// Rebuilds the ranking grid from the "response" array, one row per entry in the order
	/// received, each cloned from the scene object named "seasonRow". Indexes 0 to 2 get gold,
	/// silver and bronze backgrounds with a rank image and an empty rank label. From index 3 on,
	/// the image is hidden and the label shows poker.ranking(i+1), so the fourth entry passes 4. If
	/// an entry fails to parse, the rows already added stay and Reposition is skipped.
	/// </summary>
	public void gotSeasonList(SocketIOEvent e){
		
		Debug.Log("[SocketIO] gotSeasonList received: " + e.name + " " + e.data);
		
		foreach (Transform itemObj in ((UIGrid)topTable.GetComponent(typeof(UIGrid))).GetChildList())
		{
			// The avatar's material and downloaded texture go with their row.
			UITexture avatar=(UITexture)itemObj.Find("playerProfile/imgPlayerAvatar").GetComponent(typeof(UITexture));
			Destroy(avatar.material);
			Destroy(avatar.mainTexture);
			NGUITools.Destroy(itemObj.gameObject);
		}

		JsonData itemData = JsonMapper.ToObject(e.data.ToString());

		try
		{
			for(int i=0;i<itemData["response"].Count;i++){
				GameObject btn=NGUITools.AddChild(topTable, GameObject.Find("seasonRow"));
				btn.transform.localScale=new Vector3(0.95f,0.95f);

				//Change BG
				if(i==0){
					((UISprite)btn.transform.GetComponent(typeof(UISprite))).spriteName="league_gold";
					((UISprite)btn.transform.Find("imgRank").GetComponent(typeof(UISprite))).alpha=1;
					((UISprite)btn.transform.Find("imgRank").GetComponent(typeof(UISprite))).spriteName="rank1";
					((UILabel)btn.transform.Find("lblRank").GetComponent(typeof(UILabel))).text=string.Empty;
				}
				else if(i==1){
					((UISprite)btn.transform.GetComponent(typeof(UISprite))).spriteName="league_silver";
					((UISprite)btn.transform.Find("imgRank").GetComponent(typeof(UISprite))).alpha=1;
					((UISprite)btn.transform.Find("imgRank").GetComponent(typeof(UISprite))).spriteName="rank2";
					((UILabel)btn.transform.Find("lblRank").GetComponent(typeof(UILabel))).text=string.Empty;
				}
				else if(i==2){
					((UISprite)btn.transform.GetComponent(typeof(UISprite))).spriteName="league_bronze";
					((UISprite)btn.transform.Find("imgRank").GetComponent(typeof(UISprite))).alpha=1;
					((UISprite)btn.transform.Find("imgRank").GetComponent(typeof(UISprite))).spriteName="rank3";
					((UILabel)btn.transform.Find("lblRank").GetComponent(typeof(UILabel))).text=string.Empty;
				}
				else{
					((UISprite)btn.transform.GetComponent(typeof(UISprite))).spriteName="league_normal";
					((UISprite)btn.transform.Find("imgRank").GetComponent(typeof(UISprite))).alpha=0;
					((UILabel)btn.transform.Find("lblRank").GetComponent(typeof(UILabel))).text=poker.ranking(i+1);
				}
				
				//Get Avatar
				StartCoroutine(loadAvatar(btn.transform.Find("playerProfile/imgPlayerAvatar").gameObject,itemData["response"][i]["playerAvatar"].ToString()));
				
				((UILabel)btn.transform.Find("playerProfile/lblName").GetComponent(typeof(UILabel))).text=itemData["response"][i]["playerName"].ToString();
                ((UILabel)btn.transform.Find("lblLevel").GetComponent(typeof(UILabel))).text="Season Lvl. "+(1+(int.Parse(itemData["response"][i]["seasonPoints"].ToString())/100));
                // Uses the same level rule as the player header: 1234 season points give level 13
                // and a slider at 0.34.
                float levelProgress=(int.Parse(itemData["response"][i]["seasonPoints"].ToString())%100);
                levelProgress=levelProgress/100;
                ((UISlider)btn.transform.Find("prgBar").GetComponent(typeof(UISlider))).value=levelProgress;
			}
			
			((UIGrid)topTable.GetComponent(typeof(UIGrid))).Reposition();
			
		} // This catch block will handle any errors that may arise
		catch (Exception) {
			// just log that an error occured this time, but execution will continue
			Debug.Log("err in data received");
		} // the TryCatch block is now complete

	}

	/// <summary>
	/// An empty "msg" means a season is running. The title gets the season number appended as "(S
	/// n)", and the label lists the entry fee, the dates and one reward line per "info" entry. A
	/// non-empty msg is shown in the label instead, and the title is left unchanged.
	/// </summary>
	public void gotSeasonInfo(SocketIOEvent e){
		Debug.Log("[SocketIO] gotSeasonInfo received: " + e.name + " " + e.data);

		JsonData itemData = JsonMapper.ToObject(e.data.ToString());

		try
		{
			if(itemData["response"]["msg"].ToString()==string.Empty){

			((UILabel)GameObject.Find("UI Root/pnlSeasonLobby/rewardsInfo/Title").GetComponent(typeof(UILabel))).text=itemData["response"]["title"].ToString()+" (S"+itemData["response"]["seasonNo"].ToString()+")";

			string infoText="Entry Fee: "+itemData["response"]["entryFee"].ToString()+" chips\n\n\tStart from "+itemData["response"]["startDate"].ToString()+" and finish at "+itemData["response"]["finishDate"].ToString()+"\n\n";
			infoText+="Win a season game and earn season points. The highest ranking players in the season win the following payout at the end of the season.\n\n";

			foreach(JsonData i in itemData["response"]["info"]){
				// A single-place bracket prints as "Rank 1 Rewards: ...", while a range such as 4
				// to 10 prints as "Rank 4-10 Rewards: ...".
				if(i["positionFrom"].ToString()==i["positionTo"].ToString()){
					infoText+="Rank "+i["positionFrom"].ToString()+" Rewards: "+i["winpotReward"].ToString()+" chips + "+i["diamondReward"].ToString()+" gold.\n";
				}else
					infoText+="Rank "+i["positionFrom"].ToString()+"-"+i["positionTo"].ToString()+" Rewards: "+i["winpotReward"].ToString()+" chips + "+i["diamondReward"].ToString()+" gold.\n";
			}

			((UILabel)GameObject.Find("UI Root/pnlSeasonLobby/rewardsInfo/Label").GetComponent(typeof(UILabel))).text=infoText;
			}else
				((UILabel)GameObject.Find("UI Root/pnlSeasonLobby/rewardsInfo/Label").GetComponent(typeof(UILabel))).text=itemData["response"]["msg"].ToString();
		} // This catch block will handle any errors that may arise
		catch (Exception) {
			// just log that an error occured this time, but execution will continue
			Debug.Log("err in data received");
		} // the TryCatch block is now complete

	}

	/// <summary>
	/// Moves the match view on-screen, sets its panel fully visible, and hands control to its
	/// seasonMatch component through showUp.
	/// </summary>
	public void playBtnClick(){
		TweenPosition.Begin(vMatch, 0f, new Vector3(-580, 270, 0f));
        NGUITools.SetActive(vMatch.gameObject,true);
		((UIPanel)vMatch.GetComponent(typeof(UIPanel))).alpha=1;
		((seasonMatch)vMatch.GetComponent(typeof(seasonMatch))).showUp();
	}
	
	public void unbindSocket(){
		socket.Off("gotSeasonPlayer",gotSeasonPlayer);
		socket.Off("gotSeasonList",gotSeasonList);
		socket.Off("gotSeasonInfo",gotSeasonInfo);
	}

	public void btnInfo(){
		showMSG("Season games are a Heads-Up format where you challange another player to win season points. If you rank in a season you will be notified of any winnings when the season has finished. Seasons run all year round so be sure to take part to have a chance to win the rewards.");
	}

	/// <summary>
	/// Places the message view on-screen and fills viewMSG/lblInfo by running poker.GetLang as a
	/// coroutine.
	/// </summary>
	public void showMSG(string msg){
		TweenPosition.Begin(vMSG, 0f, new Vector3(460, -550, 0f));
        NGUITools.SetActive(vMSG.gameObject,true);
		StartCoroutine(poker.GetLang(msg,"viewMSG/lblInfo"));
	}

	/// <summary>
	/// Moves the view off-screen and blanks its text before hiding it, so the next showMSG does not
	/// display the old message.
	/// </summary>
	public void btnCloseMSG(){
		TweenPosition.Begin(vMSG, 0f, new Vector3(2300, 1000, 0f));
		((UILabel)GameObject.Find("viewMSG/lblInfo").GetComponent(typeof(UILabel))).text=string.Empty;
        NGUITools.SetActive(vMSG.gameObject,false);
	}
}
