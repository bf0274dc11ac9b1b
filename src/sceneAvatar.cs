/*
 * Runs an avatar-picking screen. Awake finds the socket, sets up the Poker helper and shows a
 * random word from the comma-separated "loadVocab" preference in the notify panel. Start builds
 * the usr JSON message from stored preferences and waits for ApplyLang. It then wires the back
 * button and ten avatar buttons and starts one image download per button. Clicking an avatar
 * writes its file name into usr's data field, emits "get_profile" and loads the Profile scene, so
 * usr must already be built by Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SocketIO;
using UnityEngine;

[Serializable]
public class sceneAvatar : MonoBehaviour
{
	public Poker poker;
	public String fbToken = String.Empty;
	public String fbUsername = String.Empty;
	public String fbUsernameFull = String.Empty;
	public SocketIOComponent socket;
	public JSONObject usr;

	public virtual void  Awake()
	{
		socket = (SocketIOComponent)GameObject.Find("SocketIO").GetComponent("SocketIOComponent");
		poker = new Poker();
		poker.Init();
		StartCoroutine(poker.GetLang("CANCEL","btnNotifyBack/StaticText"));
		String vocab = PlayerPrefs.GetString("loadVocab");
		// ","[0] is the comma char to split on. Random.Range with ints excludes the upper bound,
		// so "a,b,c" gives an index from 0 to 2. An empty preference splits into one empty string,
		// so the label is cleared.
		String[] vocabArray = vocab.Split(","[0]);
		((UILabel)GameObject.Find("pnlNotify/StaticText").GetComponent(typeof(UILabel))).text = vocabArray[UnityEngine.Random.Range(0, vocabArray.Length)];
	}

	public virtual IEnumerator Start()
	{
		this.usr = new JSONObject(JSONObject.Type.OBJECT);
		this.usr.AddField("uid",PlayerPrefs.GetString("uid"));
		this.usr.AddField("key",PlayerPrefs.GetString("key"));
		this.usr.AddField("username",PlayerPrefs.GetString("playerName"));
		this.usr.AddField("playerMove",String.Empty);
		this.usr.AddField("joinGame",String.Empty);
		this.usr.AddField("msg",String.Empty);
		this.usr.AddField("data",String.Empty);
		// The socket's sid is copied once, at Start, into every message this scene sends.
		this.usr.AddField("socketId",this.socket.sid);
		this.usr.AddField("language",PlayerPrefs.GetString("playerLanguage"));
		this.usr.AddField("gameID",String.Empty);
		// The handlers below are attached only after ApplyLang completes, so none of these buttons
		// respond before then.
		yield return StartCoroutine(this.poker.ApplyLang());
		UIEventListener.Get(GameObject.Find("btnBack")).onClick = delegate(GameObject go)
		{
			btnBack();
		};
		UIEventListener.Get(GameObject.Find("btnAvatar0")).onClick = delegate(GameObject go)
		{
			btnAvatar0();
		};
		UIEventListener.Get(GameObject.Find("btnAvatar1")).onClick = delegate(GameObject go)
		{
			btnAvatar1();
		};
		UIEventListener.Get(GameObject.Find("btnAvatar2")).onClick = delegate(GameObject go)
		{
			btnAvatar2();
		};
		UIEventListener.Get(GameObject.Find("btnAvatar3")).onClick = delegate(GameObject go)
		{
			btnAvatar3();
		};
		UIEventListener.Get(GameObject.Find("btnAvatar4")).onClick = delegate(GameObject go)
		{
			btnAvatar4();
		};
		UIEventListener.Get(GameObject.Find("btnAvatar5")).onClick = delegate(GameObject go)
		{
			btnAvatar5();
		};
		UIEventListener.Get(GameObject.Find("btnAvatar6")).onClick = delegate(GameObject go)
		{
			btnAvatar6();
		};
		UIEventListener.Get(GameObject.Find("btnAvatar7")).onClick = delegate(GameObject go)
		{
			btnAvatar7();
		};
		UIEventListener.Get(GameObject.Find("btnAvatar8")).onClick = delegate(GameObject go)
		{
			btnAvatar8();
		};
		UIEventListener.Get(GameObject.Find("btnAvatar9")).onClick = delegate(GameObject go)
		{
			btnAvatar9();
		};
		// The ten downloads run side by side, and each fills its own button's texture whenever it
		// finishes, in any order.
		StartCoroutine(loadAvatar("btnAvatar0/imgAvatar", "avatar0.jpg"));
		StartCoroutine(loadAvatar("btnAvatar1/imgAvatar", "avatar1.jpg"));
		StartCoroutine(loadAvatar("btnAvatar2/imgAvatar", "avatar2.jpg"));
		StartCoroutine(loadAvatar("btnAvatar3/imgAvatar", "avatar3.jpg"));
		StartCoroutine(loadAvatar("btnAvatar4/imgAvatar", "avatar4.jpg"));
		StartCoroutine(loadAvatar("btnAvatar5/imgAvatar", "avatar5.jpg"));
		StartCoroutine(loadAvatar("btnAvatar6/imgAvatar", "avatar6.jpg"));
		StartCoroutine(loadAvatar("btnAvatar7/imgAvatar", "avatar7.jpg"));
		StartCoroutine(loadAvatar("btnAvatar8/imgAvatar", "avatar8.jpg"));
		StartCoroutine(loadAvatar("btnAvatar9/imgAvatar", "avatar9.jpg"));
	}

	public virtual void  Update()
	{
	}

	public virtual void  btnAvatar0()
	{
		btnAvatar("avatar0.jpg");
	}

	public virtual void btnAvatar1()
	{
		btnAvatar("avatar1.jpg");
	}

	public virtual void btnAvatar2()
	{
		btnAvatar("avatar2.jpg");
	}

	public virtual void btnAvatar3()
	{
		btnAvatar("avatar3.jpg");
	}

	public virtual void btnAvatar4()
	{
		btnAvatar("avatar4.jpg");
	}

	public virtual void btnAvatar5()
	{
		btnAvatar("avatar5.jpg");
	}

	public virtual void btnAvatar6()
	{
		btnAvatar("avatar6.jpg");
	}

	public virtual void btnAvatar7()
	{
		btnAvatar("avatar7.jpg");
	}

	public virtual void btnAvatar8()
	{
		btnAvatar("avatar8.jpg");
	}

	public virtual void btnAvatar9()
	{
		btnAvatar("avatar9.jpg");
	}
	/// <summary>
	/// Shared by all ten avatar buttons. It shows a random vocab word, fades the notify panel and
	/// sends the choice. It then leaves for the Profile scene right after the emit.
	/// </summary>
	public virtual void btnAvatar(String avatar)
        {
        String vocab = PlayerPrefs.GetString("loadVocab");
        String[] vocabArray = vocab.Split(","[0]);
        StartCoroutine(poker.GetLang(vocabArray[UnityEngine.Random.Range(0, vocabArray.Length)], "pnlNotify/StaticText"));
		// Starts a 0.3-second alpha tween on pnlNotify.
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1f, 0f);
		// For the name "Ann Lee" and avatar3 this gives "&username=Ann+Lee&avatar=avatar3.jpg",
		// because EscapeURL turns the space into '+'.
		usr.SetField("data","&username=" + WWW.EscapeURL(PlayerPrefs.GetString("playerName")) + "&avatar=" + avatar);
		socket.Emit("get_profile",usr);
		btnBack();
	}

	/// <summary>
	/// Also called at the end of each avatar choice.
	/// </summary>
	public virtual void  btnBack()
	{
        Application.LoadLevel("Profile");
    }
		public virtual void  btnPicture()
		{
				// Plays the press particles only when the stored playerName equals playerProfile.
				if (PlayerPrefs.GetString("playerName")==PlayerPrefs.GetString("playerProfile")) GameObject.Find("btnPicture/ButtonPress").GetComponent<ParticleSystem>().Play();
		}
	public virtual  IEnumerator loadAvatar(String imgObject,String avatar)
	{
		Texture2D tex = null;
		String url = String.Empty;
		// The ".jpg" must sit past the first character, for example at index 7 in "avatar0.jpg".
		// Otherwise url stays empty.
		if (avatar.IndexOf(".jpg") > 0) url = PlayerPrefs.GetString("server") + "avatars/" + avatar;
		WWW www = new WWW(url);
		yield return www;
		try
		{
		    // If reading the texture throws, the message is logged and tex stays null.
		    tex = www.texture;
		}
		catch (Exception)
		{
            Debug.Log("Failed to load image");
		}
		((UITexture)GameObject.Find(imgObject).GetComponent(typeof(UITexture))).mainTexture = tex;
		Texture2D mask = Resources.Load<Texture2D>("avatar_mask");
		Shader shader = Shader.Find("MaskedTexture");
		if (null != shader)
		{
			Material material = new Material(shader);
			if (null != tex)
			{
				material.mainTexture = tex;
			}
			else
			{
				// A failed download shows the fail_pic resource through the mask instead of
				// nothing.
				material.mainTexture = Resources.Load<Texture2D>("fail_pic");
			}
			// "_Mask" receives the avatar_mask resource.
			material.SetTexture("_Mask", mask);
			((UITexture)GameObject.Find(imgObject).GetComponent(typeof(UITexture))).material = material;
		}
	}

	public virtual void  Main()
	{
	}
}
