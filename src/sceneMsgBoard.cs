/*
 * Runs a two-tab message board, one tab for mail and one for notices, over a Socket.IO connection
 * borrowed from sceneHome. showUp registers the socket handlers and builds the shared usr request
 * object, so it has to run before any tab click or mail action sends anything. Each request
 * rewrites only usr's "data" query string and emits it. Replies rebuild a grid in gotMail or
 * gotNoticeList. Opening a mail row fills vMailRead, and a close or delete reply in gotMailAction
 * hides that view and reloads the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[System.Serializable]
public class sceneMsgBoard : MonoBehaviour
{
    public GameObject returnBtn;
    public GameObject btnMail;
    public GameObject btnEvent;
    public GameObject mailPnl;
    public GameObject eventPnl;
    public GameObject mailGrid;
	public GameObject eventGrid;
	public GameObject mailRow;
	public GameObject eventRow;
    /// <summary>
    /// True while the mail tab is shown. The tab methods switch panels and sprites only when this
    /// differs from the wanted tab, but they request data every time.
    /// </summary>
    public bool mailshow = false;
	/// <summary>
	/// Payload for every emit. Only its "data" field changes between requests, and that field holds
	/// a query string such as "&amp;action=look&amp;playerId=…".
	/// </summary>
	private JSONObject usr;
	public SocketIO.SocketIOComponent socket;
	/// <summary>
	/// Id of the mail last opened by mailRead. btnCloseMSG and btnDeleteMail send it to the server.
	/// </summary>
	public int curMailId;
    public GameObject vMailRead;
	
	public virtual void Awake()
	{
		// Set in the scene's inspector in Unity: each grid sits in its panel.
		mailGrid = transform.Find("mailPnl/mailGrid").gameObject;
		eventGrid = transform.Find("eventPnl/eventGrid").gameObject;
	}
	
	public virtual void Start()
	{	
		vMailRead = GameObject.Find("vMailRead");
		UIEventListener.Get(GameObject.Find("vMailRead/btnCloseMSG")).onClick = delegate(GameObject go) { btnCloseMSG(); };
		UIEventListener.Get(GameObject.Find("vMailRead/btnDelete")).onClick = delegate(GameObject go) { btnDeleteMail(); };
		
		// A zero-length tween places vMailRead at once, before it is hidden until mailRead shows
		// it.
		TweenPosition.Begin(vMailRead, 0f, new Vector3(446f, -517f, 0f));
		NGUITools.SetActive(vMailRead, false);
		
		UIEventListener.Get(returnBtn).onClick = delegate(GameObject go) { returnBtnClick(); };
		UIEventListener.Get(btnMail).onClick = delegate(GameObject go) { mailBtnClick(); };
		UIEventListener.Get(btnEvent).onClick = delegate(GameObject go) { eventBtnClick(); };
		
	}
	
    public virtual void  returnBtnClick()
    {
		NGUITools.SetActive(gameObject, false);
		((sceneHome)GameObject.Find("UI Root").GetComponent(typeof(sceneHome))).refresh_unread_mail_num();
    }
	
	public virtual void  showUp()
	{
		// Handlers are attached only when no socket is set yet, so later showUp calls do not
		// register them a second time.
		if( !socket )
		{
			socket = ((sceneHome)GameObject.Find("UI Root").GetComponent(typeof(sceneHome))).socket;
        // dtbase touch socket events
			socket.On("gotMail", gotMail);
			socket.On("gotNoticeList", gotNoticeList);
			socket.On("gotMailAction", gotMailAction);
		}
		
		// Built once, so socketId keeps the sid that was current at that moment.
		if( !usr )
		{
			usr = new JSONObject(JSONObject.Type.OBJECT);
			usr.AddField("uid", PlayerPrefs.GetString("uid") );
			usr.AddField("key", PlayerPrefs.GetString("key") );
			usr.AddField("username", PlayerPrefs.GetString("playerName") );
			usr.AddField("data", "" );
			usr.AddField("socketId", socket.sid );
		}
		
		// Resetting the flag makes mailBtnClick reapply the mail tab visuals. It then emits
		// get_mail, and the get_notice below fills the hidden notice grid too.
		mailshow = false;
		mailBtnClick();
		usr.SetField("data", "&dealerId=" + PlayerPrefs.GetString("playerDealerId") );
		socket.Emit("get_notice", usr);
	}
	
	public virtual void  mailBtnClick()
	{
		if( !mailshow )
		{
			mailshow = true;
			NGUITools.SetActive(mailPnl, true);
			NGUITools.SetActive(eventPnl, false);
			((UISprite)btnMail.GetComponent(typeof(UISprite))).spriteName = "btnTabOn";
			((UISprite)btnEvent.GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
		}
		
		// A player id of 42 gives "&action=look&playerId=42". The reply arrives in gotMail.
		usr.SetField("data", "&action=look&playerId=" + PlayerPrefs.GetString("playerId") );
		socket.Emit("get_mail", usr);
	}
	
	public virtual void  eventBtnClick()
    {
		if( mailshow )
		{
			mailshow = false;
			NGUITools.SetActive(mailPnl, false);
			NGUITools.SetActive(eventPnl, true);
			((UISprite)btnEvent.GetComponent(typeof(UISprite))).spriteName = "btnTabOn";
			((UISprite)btnMail.GetComponent(typeof(UISprite))).spriteName = "btnTabOff";
			((UISprite)GameObject.Find("pnlMsgBoard/noResults").GetComponent(typeof(UISprite))).alpha = 0f;
		}
		
		usr.SetField("data", "&dealerId=" + PlayerPrefs.GetString("playerDealerId") );
		socket.Emit("get_notice", usr);
	}
	
	public virtual void  gotMail( SocketIO.SocketIOEvent e  )
    {
        Debug.Log("[SocketIO] gotMail received: " + e.name + " " + e.data);
		
		//Clear exist
		
		foreach (Transform go in ((UIGrid)mailGrid.GetComponent(typeof(UIGrid))).GetChildList())
		{
			// Old rows are removed first, so each reply fully replaces the list.
			NGUITools.Destroy(go.gameObject);
		}
		
		
		// Parsing sits outside the try, so only errors while reading rows are caught and logged.
		JsonData json =  JsonMapper.ToObject(e.data.ToString());
		try{
			// Each item needs title, body, mailId, mailY, mailM, mailD and mark. A missing key or
			// a non-numeric mailId jumps to the catch, which keeps rows already added and skips
			// Reposition.
			foreach( JsonData item  in json["response"] )
			{
				GameObject go = NGUITools.AddChild(mailGrid, mailRow);
				((msgRow)go.transform.GetComponent(typeof(msgRow))).mailTitle = item["title"].ToString();
				((msgRow)go.transform.GetComponent(typeof(msgRow))).mailBody = item["body"].ToString();
				((msgRow)go.transform.GetComponent(typeof(msgRow))).mailId = Int32.Parse(item["mailId"].ToString());
				((UILabel)go.transform.Find("title").GetComponent(typeof(UILabel))).text = item["title"].ToString();
				((UILabel)go.transform.Find("date").GetComponent(typeof(UILabel))).text = "20" + item["mailY"].ToString() + "/" + item["mailM"].ToString() + "/" + item["mailD"].ToString();
				// A mark of "0" tags the row NEW, and any other value leaves the tag empty.
				if( item["mark"].ToString() == "0" )
				{
					((UILabel)go.transform.Find("tag").GetComponent(typeof(UILabel))).text = "NEW";
				}
				else
				{
					((UILabel)go.transform.Find("tag").GetComponent(typeof(UILabel))).text = "";
				}
				// A click hands this row's GameObject to mailRead, which reads the msgRow fields
				// set above.
				UIEventListener.Get(go).onClick = mailRead;
			}
			((UIGrid)mailGrid.GetComponent(typeof(UIGrid))).Reposition();
		} catch (Exception){ 
			Debug.Log("err in data received");
		}
    }
	
	public virtual void  mailRead( GameObject item  )
    {
		NGUITools.SetActive(vMailRead, true);
		// Kept for close and delete, which act on whichever mail was opened last.
		curMailId = ((msgRow)item.GetComponent(typeof(msgRow))).mailId;
		((UILabel)GameObject.Find("vMailRead/mailtitle").GetComponent(typeof(UILabel))).text = ((msgRow)item.GetComponent(typeof(msgRow))).mailTitle;
		((UILabel)GameObject.Find("vMailRead/mailcontent").GetComponent(typeof(UILabel))).text = ((msgRow)item.GetComponent(typeof(msgRow))).mailBody;
    }
	
	public virtual void  btnCloseMSG()
    {
		// Closing marks the mail on the server. The view stays open until gotMailAction receives
		// the reply and hides it.
		usr.SetField("data", "&action=mark&mailId=" + curMailId );
		socket.Emit("get_mail", usr);
	}
	
	public virtual void  btnDeleteMail()
    {
		// Takes the same path as close: the reply reaches gotMailAction, which refreshes the list
		// without this mail.
		usr.SetField("data", "&action=delete&mailId=" + curMailId ); 
		socket.Emit("get_mail", usr);
	}
	
	public virtual void  gotMailAction( SocketIO.SocketIOEvent e  )
    {
		((UILabel)GameObject.Find("vMailRead/mailtitle").GetComponent(typeof(UILabel))).text = "";
		((UILabel)GameObject.Find("vMailRead/mailcontent").GetComponent(typeof(UILabel))).text = "";
		NGUITools.SetActive(vMailRead, false);
		// Clearing the flag forces mailBtnClick to show the mail panel again and reissue the look
		// request, so marks and deletions appear.
		mailshow = false;
		mailBtnClick();
	}
	
	public virtual void  gotNoticeList( SocketIO.SocketIOEvent e  )
    {
        Debug.Log("[SocketIO] gotNoticeList received: " + e.name + " " + e.data);
		
		foreach (Transform go in ((UIGrid)eventGrid.GetComponent(typeof(UIGrid))).GetChildList())
		{
			// The row's image and material were made for it by loadNoticeImg, and go with it.
			UITexture image = (UITexture)go.Find("imgEvent").GetComponent(typeof(UITexture));
			// Textures and materials created at runtime stay in memory when their GameObject is
			// destroyed, so they are freed before the row.
			Destroy(image.mainTexture);
			Destroy(image.material);
			NGUITools.Destroy(go.gameObject);
		}
		
		JsonData json =  JsonMapper.ToObject(e.data.ToString());
		try{
			foreach( JsonData item  in json["response"] )
			{
				GameObject go = NGUITools.AddChild(eventGrid, eventRow);
				// Each row starts its own download, and these may finish in any order. Each one
				// writes only into the frame it was given.
				StartCoroutine(loadNoticeImg(Int32.Parse(item["noticeId"].ToString()), go.transform.Find("imgEvent").gameObject));
				((msgRow)go.transform.GetComponent(typeof(msgRow))).noticeId = Int32.Parse(item["noticeId"].ToString());
				((msgRow)go.transform.GetComponent(typeof(msgRow))).noticeSubject = item["subject"].ToString();

				// A click opens a fresh pnlEvent view for this row's notice.
				UIEventListener.Get(go).onClick = noticeView;
			}
			((UIGrid)eventGrid.GetComponent(typeof(UIGrid))).Reposition();
		} catch (Exception){ 
			Debug.Log("err in data received");
		}
	}
	
	public virtual void  noticeView( GameObject item  )
    {
		// The prefab is loaded and instantiated on every click. The id and title are set before
		// showUp so sceneEvent has them when it starts.
		GameObject pnlEvent = (GameObject)Resources.Load("pnlEvent", typeof(UnityEngine.GameObject));
		GameObject eventView = NGUITools.AddChild(gameObject, pnlEvent);
		((sceneEvent)eventView.GetComponent(typeof(sceneEvent))).noticeId = ((msgRow)item.GetComponent(typeof(msgRow))).noticeId;
		((sceneEvent)eventView.GetComponent(typeof(sceneEvent))).title = ((msgRow)item.GetComponent(typeof(msgRow))).noticeSubject;
		((sceneEvent)eventView.GetComponent(typeof(sceneEvent))).showUp();
    }
	
	
	public virtual IEnumerator loadNoticeImg( int noticeId , GameObject frame )
    {
		// With noticeId 7 the query starts "notification_download.php?id=7&uid=". Only playerName
		// passes through EscapeURL.
		string url = PlayerPrefs.GetString("server") + "notification_download.php?id=" + noticeId + "&uid=" + PlayerPrefs.GetString("uid") + "&key=" + PlayerPrefs.GetString("key") + "&username=" + WWW.EscapeURL(PlayerPrefs.GetString("playerName")) + "&type=imageUrl";
        WWW www = new WWW(url);
        yield return www;
		// The response body is Base64 text of the image bytes. Text that is not valid Base64
		// throws here and ends the coroutine before any texture is made.
		byte[] data = Convert.FromBase64String (www.text);
		www.Dispose();
		// A row cleared while its image loaded gets none.
		if (!frame) yield break;
        // The 1×1 size is only a starting size, because LoadImage resizes the texture to the
        // decoded image.
        Texture2D tex = new Texture2D(1,1);
		ImageConversion.LoadImage(tex, data);
       ((UITexture)frame.GetComponent(typeof(UITexture))).mainTexture = tex;

       var shader = ((UITexture)frame.GetComponent(typeof(UITexture))).shader;
       // If we load a texture, we should also create a new material every time.
       // This allows us to reuse the same UITexture, but safely display multiple textures.
       if (shader != null)
       {
           // A new material for each load lets every row show its own texture. gotNoticeList
           // destroys it together with the texture when the grid is rebuilt.
           var material = new Material(shader);
           if (tex != null)
               material.SetTexture("_MainTex", tex);
			else
			{
               material.SetTexture("_MainTex", Resources.Load<Texture2D>("fail_pic"));
				
				}
           ((UITexture)frame.GetComponent(typeof(UITexture))).material = material;
       }
		
    }
}
