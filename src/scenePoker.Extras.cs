/*
 * Runs part of a poker table scene: the auto-action buttons shown while waiting, sitting out and
 * leaving, add-ons, gifts, season results and pop-up messages. Socket.IO handlers parse each
 * payload with LitJson and then either update NGUI widgets or send a request on the shared socket.
 * Before each send, the shared usr object's "data" field is filled with a query-style string. Each
 * auto-button's state is held only in its sprite name, and callamount decides whether the shared
 * call button shows check or call artwork. Gift entries flow from gotTableGifts, through a
 * download when needed, into loadGiftImages, and RepositionGiftGrid then lays out the grids and
 * calls initTableGifts.
 */
using UnityEngine;
using System.Collections;
using SocketIO;
using System.Collections.Generic;
using LitJson;
using System;
using System.IO;
using UnityScript.Lang;

public partial class scenePoker : MonoBehaviour
{
	/// <summary>
	/// Hides the waiting panel by setting its alpha to zero, clears the call label and returns
	/// every auto-action button to its off artwork, so no pre-selected action stays shown.
	/// </summary>
	public virtual void resetWaitControls()
	{
		this.callamount = 0;
		((UIPanel)GameObject.Find("pnlControls/pnlWaiting").GetComponent(typeof(UIPanel))).alpha = 0f;
		((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoFold").GetComponent(typeof(UISprite))).spriteName = "btnAutoFoldOff";
		((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName = "btnAutoCheckFoldOff";
		((UILabel)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall/Label").GetComponent(typeof(UILabel))).text = string.Empty;
		if (this.callamount == 0)
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoCheckOff";
		}
		else
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoCallOff";
		}
		((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).spriteName = "btnAutoCallAnyOff";
		((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).alpha = 1f;
	}

	/// <summary>
	/// The four auto buttons act as one group. Each handler first forces the other buttons to their
	/// off sprites, then toggles its own button by reading its current sprite name, which is the
	/// only record of whether it is armed.
	/// </summary>
	public virtual void btnWaitCheckFold()
	{
		this.PlaySoundFile("button2");
		((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoFold").GetComponent(typeof(UISprite))).spriteName = "btnAutoFoldOff";
		// With nothing to call, the shared call button shows check artwork; otherwise it shows
		// call artwork.
		if (this.callamount == 0)
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoCheckOff";
		}
		else
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoCallOff";
		}
		((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).spriteName = "btnAutoCallAnyOff";
		// The off sprite becomes the on sprite; any other name, including the on sprite itself,
		// becomes off.
		if (((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName == "btnAutoCheckFoldOff")
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName = "btnAutoCheckFold";
		}
		else
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName = "btnAutoCheckFoldOff";
		}
	}

	/// <summary>
	/// Works like btnWaitCheckFold, with the roles of fold and check-fold swapped.
	/// </summary>
	public virtual void btnWaitFold(object @event)
	{
		this.PlaySoundFile("button2");
		((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName = "btnAutoCheckFoldOff";
		if (this.callamount == 0)
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoCheckOff";
		}
		else
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoCallOff";
		}
		((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).spriteName = "btnAutoCallAnyOff";
		if (((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoFold").GetComponent(typeof(UISprite))).spriteName == "btnAutoFoldOff")
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoFold").GetComponent(typeof(UISprite))).spriteName = "btnAutoFold";
		}
		else
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoFold").GetComponent(typeof(UISprite))).spriteName = "btnAutoFoldOff";
		}
	}

	/// <summary>
	/// Clears the other three buttons, then toggles the shared call button. Its on/off sprite pair
	/// is chosen by callamount, so the same button arms auto-check when nothing is owed and
	/// auto-call otherwise.
	/// </summary>
	public virtual void btnWaitCall(object @event)
	{
		this.PlaySoundFile("button2");
		((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoFold").GetComponent(typeof(UISprite))).spriteName = "btnAutoFoldOff";
		((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName = "btnAutoCheckFoldOff";
		((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).spriteName = "btnAutoCallAnyOff";
		if (this.callamount == 0)
		{
			if (((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName == "btnAutoCheckOff")
			{
				((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoCheck";
			}
			else
			{
				((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoCheckOff";
			}
		}
		else if (((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName == "btnAutoCallOff")
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoCall";
			// Records the amount owed at the moment auto-call is armed; for example, callamount
			// 200 stores autoCall 200.
			this.autoCall = this.callamount;
		}
		else
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoCallOff";
			// Disarming clears the recorded amount. In the check branch above, autoCall is left
			// unchanged.
			this.autoCall = 0f;
		}
	}

	/// <summary>
	/// Clears fold and check-fold and resets the call button to its off artwork, then toggles
	/// itself. Unlike btnWaitCall, it records no amount.
	/// </summary>
	public virtual void btnWaitCallAny(object @event)
	{
		this.PlaySoundFile("button2");
		((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoFold").GetComponent(typeof(UISprite))).spriteName = "btnAutoFoldOff";
		((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCheckFold").GetComponent(typeof(UISprite))).spriteName = "btnAutoCheckFoldOff";
		if (this.callamount == 0)
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoCheckOff";
		}
		else
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCall").GetComponent(typeof(UISprite))).spriteName = "btnAutoCallOff";
		}
		if (((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).spriteName == "btnAutoCallAnyOff")
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).spriteName = "btnAutoCallAny";
		}
		else
		{
			((UISprite)GameObject.Find("pnlControls/pnlWaiting/btnAutoCallAny").GetComponent(typeof(UISprite))).spriteName = "btnAutoCallAnyOff";
		}
	}

	public virtual void sitoutRsp(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] sitoutRsp received: ************************************************ " + e.name + " " + e.data + "************************************************");
		// Acts only when a leave was requested: it clears the table flags and unbinds the socket
		// before a new scene is loaded.
		if (this.leaveGame)
		{
			this.gameRunning = false;
			this.leaveGame = false;
			this.standUp = false;
			this.shiftedMark = false;
			this.unbindSocket();
			// A stored season value of "1" returns to the Season scene; any other value goes to
			// the Lobby.
			if (PlayerPrefs.GetString("season") == "1")
			{
				Application.LoadLevel("Season");
			}
			else
			{
				Application.LoadLevel("Lobby");
			}
		}
	}

	public virtual void gotNewGameID(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] gotNewGameID received: " + e.name + " " + e.data);
		// The parse sits outside the try below, so only the field lookups and number conversion
		// are caught there.
		JsonData jsonData = JsonMapper.ToObject(e.data.ToString());
		try
		{
			int newGameID = this.strToInt(jsonData["response"]["gameID"].ToString());
			// A notice that repeats the current ID does nothing. A new ID goes into both ID
			// fields, PlayerPrefs and usr before get_sync is sent, so the sync request carries the
			// new ID.
			if (newGameID != this.gameID)
			{
				this.gameRunning = true;
				this.gameID = newGameID;
				this.lastGameID = newGameID;
				PlayerPrefs.SetString("gameID", jsonData["response"]["gameID"].ToString());
				this.usr.SetField("gameID", jsonData["response"]["gameID"].ToString());
				this.socket.Emit("get_sync", this.usr);
			}
		}
		catch (Exception)
		{
			// A missing field or bad number is only logged, and the current game is left
			// unchanged.
			Debug.Log("Error in TRY");
		}
	}

	public virtual void closeTable(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] closeTable received: " + e.name + " " + e.data);
	}

	public virtual void btnPlayerSitout()
	{
		this.usr.SetField("data", "&pos=" + this.myPos);
		if (((UILabel)GameObject.Find("pnlTable/btnSitout/Label").GetComponent(typeof(UILabel))).text == "I'm Back")
		{
			this.socket.Emit("returnTable", this.usr);
		}
		else
		{
			this.socket.Emit("iSitout", this.usr);
		}
	}

	public virtual void btnAddon()
	{
		Debug.Log("Add on");
		// Tables of type "tables" reuse the buy-in dialog, retitled for an add-on with the slider
		// reset to zero before setBuyInAmount runs. Other table types open the add-on view, with
		// price and chips read from PlayerPrefs.
		if (this.tableType == "tables")
		{
			((UILabel)vBuyIn.transform.Find("lblTitle").GetComponent(typeof(UILabel))).text = "ADD ON";
			((UISprite)vBuyIn.transform.Find("sldBuyInAmount").GetComponent(typeof(UISprite))).alpha = 1f;
			((UILabel)vBuyIn.transform.Find("lblInfo").GetComponent(typeof(UILabel))).text = "Select add-on amount.";
			NGUITools.SetActive(this.vBuyIn, true);
			((UISlider)vBuyIn.transform.Find("sldBuyInAmount").GetComponent(typeof(UISlider))).sliderValue = 0f;
			this.setBuyInAmount();
		}
		else
		{
			NGUITools.SetActive(this.vAddon, true);
			// GetLang runs as a coroutine, so the info label may be filled only after this method
			// returns.
			this.StartCoroutine(this.poker.GetLang("Add On Price: " + PlayerPrefs.GetInt("addOnPrice") + "\nAdd On Chips: " + PlayerPrefs.GetInt("addOnChips"), "pnlAddon/lblAddonInfo"));
		}
	}

	public virtual void btnAddonClose()
	{
		NGUITools.SetActive(this.vAddon, false);
	}

	public virtual void btnAddonConfirm()
	{
		// Sends the add-on request on the tournament channel with the seat and player ID, and
		// closes the view right after sending.
		this.usr.SetField("data", "&action=addon&pos=" + this.myPos + "&playerId=" + PlayerPrefs.GetString("playerId"));
		this.socket.Emit("get_tournament", this.usr);
		NGUITools.SetActive(this.vAddon, false);
	}

	/// <summary>
	/// clickPos selects the recipient's panel. Its name label and its avatar texture and material
	/// are copied into the dialog next to the gift's picture.
	/// </summary>
	public virtual void btnGiftPurchase(GameObject go)
	{
		NGUITools.SetActive(this.vGift, true);
		// The chosen gift id is kept until confirm or close; closing resets it to -1.
		this.purchaseGiftId = UnityBuiltins.parseInt(((giftProperty)go.GetComponent(typeof(giftProperty))).id);
		((UILabel)vGift.transform.Find("lblGiftInfo").GetComponent(typeof(UILabel))).text = "Confirm to buy " + ((giftProperty)go.GetComponent(typeof(giftProperty))).giftName + "(" + ((giftProperty)go.GetComponent(typeof(giftProperty))).giftPriceChips + " Chips) to " + ((UILabel)GameObject.Find(this.playerPanel[this.clickPos].name + "/pnlFrame/lblName").GetComponent(typeof(UILabel))).text;
		((UITexture)vGift.transform.Find("giftPic").GetComponent(typeof(UITexture))).mainTexture = ((UITexture)go.transform.Find("Texture").GetComponent(typeof(UITexture))).mainTexture;
		((UITexture)vGift.transform.Find("giftPic").GetComponent(typeof(UITexture))).material = ((UITexture)go.transform.Find("Texture").GetComponent(typeof(UITexture))).material;
		((UITexture)vGift.transform.Find("playerAvatar").GetComponent(typeof(UITexture))).mainTexture = ((UITexture)GameObject.Find(this.playerPanel[this.clickPos].name + "/pnlFrame/imgAvatar").GetComponent(typeof(UITexture))).mainTexture;
		((UITexture)vGift.transform.Find("playerAvatar").GetComponent(typeof(UITexture))).material = ((UITexture)GameObject.Find(this.playerPanel[this.clickPos].name + "/pnlFrame/imgAvatar").GetComponent(typeof(UITexture))).material;
	}

	public virtual void btnGiftViewClose()
	{
		this.purchaseGiftId = -1;
		NGUITools.SetActive(this.vGift, false);
	}

	public virtual void btnGiftViewConfirm()
	{
		// clickPos is zero-based, while positions sent to the server are one-based, which is why
		// clickPos + 1 is sent; myPos is sent unchanged. The recipient name is read back from the
		// panel label.
		this.usr.SetField("data", "&action=buyGift&gameID=" + this.gameID + "&gameNo=" + PlayerPrefs.GetString("gameNo") + "&giftId=" + this.purchaseGiftId + "&toName=" + ((UILabel)GameObject.Find(this.playerPanel[this.clickPos].name + "/pnlFrame/lblName").GetComponent(typeof(UILabel))).text + "&fromPos=" + this.myPos + "&toPos=" + (this.clickPos + 1));
		this.socket.Emit("get_gifts", this.usr);
		NGUITools.SetActive(this.vGift, false);
		// After sending, the dialog closes and btnGiftPanelReturn runs.
		this.btnGiftPanelReturn();
	}

	public virtual void btnResultConfirm()
	{
		// Unbinds the socket before loading Season, as sitoutRsp does before its scene change.
		this.unbindSocket();
		Application.LoadLevel("Season");
	}

	public virtual void tableNotice(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] tableNotice received: " + e.name + " " + e.data);
		JsonData jsonData = JsonMapper.ToObject(e.data.ToString());
		try
		{
			// Notices are handled by type, and types not matched below are ignored.
			string noticeType = jsonData["type"].ToString();
			if (noticeType == "seasonTableResult")
			{
				NGUITools.SetActive(this.vResult, true);
				// A winFlag of 1 shows the win title; any other value shows the failed title.
				if (UnityBuiltins.parseInt(jsonData["response"]["winFlag"].ToString()) == 1)
				{
					((UISprite)vResult.transform.Find("title").GetComponent(typeof(UISprite))).spriteName = "word_win";
				}
				else
				{
					((UISprite)vResult.transform.Find("title").GetComponent(typeof(UISprite))).spriteName = "word_failed";
				}
				((UILabel)vResult.transform.Find("Label").GetComponent(typeof(UILabel))).text = jsonData["response"]["resultPoints"].ToString();
				((UILabel)vResult.transform.Find("lblLevel").GetComponent(typeof(UILabel))).text = "Season lvl. " + (1 + UnityBuiltins.parseInt(jsonData["response"]["points"].ToString()) / 100).ToString();
				// Each 100 points is one level. For example, 250 points gives level 1 + 250 / 100
				// = 3 and a bar at 250 % 100 = 50, which is 0.5.
				float progress = (float)UnityBuiltins.parseInt(jsonData["response"]["points"].ToString()) % 100;
				progress /= 100f;
				((UISlider)vResult.transform.Find("prgBar").GetComponent(typeof(UISlider))).value = progress;
			}
			else if (noticeType == "tableGiftAnimation")
			{
				appendDealerTxt("[bafc8b]" + jsonData["response"]["toName"].ToString() + "[-] recieved a " + jsonData["response"]["giftName"].ToString() + " from [fc8bfc]" + jsonData["response"]["fromName"].ToString() + "[-]");
				// Positions arrive one-based and become the zero-based suffix of the btnSit
				// objects; for example, fromPos 3 reads btnSit2.
				int fromIndex = UnityBuiltins.parseInt(jsonData["response"]["fromPos"].ToString()) - 1;
				int toIndex = UnityBuiltins.parseInt(jsonData["response"]["toPos"].ToString()) - 1;
				// Clones the pnlGiftAnimation object under pnlTable, so each notice gets its own
				// animated copy.
				GameObject giftObj = NGUITools.AddChild(GameObject.Find("pnlTable"), GameObject.Find("pnlTable/pnlGiftAnimation"));
				giftObj.name = "giftObj";
				// The picture comes from the gift cache that downLoadGiftImages fills. If that
				// file is missing, setTexture only logs and the clone keeps the template's
				// texture.
				string imagePath = Application.persistentDataPath + "/gifts/" + jsonData["response"]["giftId"].ToString() + ".png";
				setTexture(imagePath, giftObj.transform.Find("texture").gameObject);
				// The clone starts at the sender seat's gift coordinates. AnimateGiftProcess
				// receives both indices, the expiry game number and the gift id.
				giftObj.transform.localPosition = new Vector3(((tableObjPosController)GameObject.Find("btnSit" + fromIndex).GetComponent(typeof(tableObjPosController))).giftx, ((tableObjPosController)GameObject.Find("btnSit" + fromIndex).GetComponent(typeof(tableObjPosController))).gifty, 0f);
				AnimateGiftProcess(fromIndex, toIndex, giftObj, UnityBuiltins.parseInt(jsonData["response"]["expireGameNo"].ToString()), UnityBuiltins.parseInt(jsonData["response"]["giftId"].ToString()));
			}
		}
		catch (Exception)
		{
			Debug.Log("Error in TRY");
		}
	}

	public virtual void gotTnmAddon(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] gotTnmAddon received: " + e.name + " " + e.data);
		JsonData jsonData = JsonMapper.ToObject(e.data.ToString());
		// Shows the server's msg text in the message view.
		this.showMSG(jsonData["msg"].ToString());
	}

	public virtual void btnCloseMSG()
	{
		((UILabel)GameObject.Find("viewMSG/lblInfo").GetComponent(typeof(UILabel))).text = string.Empty;
		// The label is emptied before the view is hidden, so old text does not show when the view
		// opens next time.
		NGUITools.SetActive(this.vMSG, false);
	}

	public virtual void showMSG(string msg)
	{
		// Turns the view on before starting the coroutine that fills viewMSG/lblInfo.
		NGUITools.SetActive(this.vMSG, true);
		this.StartCoroutine(this.poker.GetLang(msg, "viewMSG/lblInfo"));
	}

	public virtual IEnumerator downLoadGiftImages(string imageId, string category, string name, int priceChips, int priceDiamonds)
	{
		// Both paths are made absolute. The file must lie inside the gifts folder, so an id such
		// as ../x, which resolves outside it, ends the download with no grid entry built.
		string giftsFolder = Path.GetFullPath(Application.persistentDataPath + "/gifts");
		string filepath = Path.GetFullPath(Path.Combine(giftsFolder, imageId + ".png"));
		if (!filepath.StartsWith(giftsFolder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
		{
			Debug.Log("downLoadGiftImages invalid gift id: " + imageId);
			yield break;
		}
		// Creates the folder if it is missing, because File.WriteAllBytes does not create
		// directories.
		Directory.CreateDirectory(giftsFolder);
		string url = PlayerPrefs.GetString("server") + "gift_download.php?id=" + imageId + "&key=" + PlayerPrefs.GetString("key");
		WWW www = new WWW(url);
		yield return www;
		// The response body is read as base64 text, and the decoded bytes are the image file
		// written below.
		byte[] bytes = Convert.FromBase64String(www.text);
		// A failed download writes no file, so the next start fetches the picture again.
		if (string.IsNullOrEmpty(www.error))
			File.WriteAllBytes(filepath, bytes);
		// The grid item is built only after the file is written, so setTexture inside
		// loadGiftImages can read the picture (after a failed download it keeps the template's).
		this.loadGiftImages(imageId, category, name, priceChips, priceDiamonds);
	}

	public virtual void loadGiftImages(string imageId, string category, string name, int priceChips, int priceDiamonds)
	{
		// Clones the giftImage template into the grid for the category and links its drag to that
		// list's scroll view. It then copies the gift data into giftProperty, which
		// btnGiftPurchase reads, and shows the chip price.
		GameObject giftItem = null;
		// Only drink, food and emoji have grids. Any other category leaves giftItem null, and
		// the lines after this block will throw.
		if (category == "drink")
		{
			giftItem = NGUITools.AddChild(GameObject.Find("wdgGift/pnlGift/drinksList/drinksGrid"), GameObject.Find("wdgGift/pnlGift/giftImage"));
			((UIDragScrollView)giftItem.transform.GetComponent(typeof(UIDragScrollView))).scrollView = GameObject.Find("wdgGift/pnlGift/drinksList").GetComponent<UIScrollView>();
		}
		else if (category == "food")
		{
			giftItem = NGUITools.AddChild(GameObject.Find("wdgGift/pnlGift/foodsList/foodsGrid"), GameObject.Find("wdgGift/pnlGift/giftImage"));
			((UIDragScrollView)giftItem.transform.GetComponent(typeof(UIDragScrollView))).scrollView = GameObject.Find("wdgGift/pnlGift/foodsList").GetComponent<UIScrollView>();
		}
		else if (category == "emoji")
		{
			giftItem = NGUITools.AddChild(GameObject.Find("wdgGift/pnlGift/emojisList/emojisGrid"), GameObject.Find("wdgGift/pnlGift/giftImage"));
			((UIDragScrollView)giftItem.transform.GetComponent(typeof(UIDragScrollView))).scrollView = GameObject.Find("wdgGift/pnlGift/emojisList").GetComponent<UIScrollView>();
		}
		((giftProperty)giftItem.transform.GetComponent(typeof(giftProperty))).id = imageId;
		((giftProperty)giftItem.transform.GetComponent(typeof(giftProperty))).giftName = name;
		((giftProperty)giftItem.transform.GetComponent(typeof(giftProperty))).giftPriceChips = priceChips;
		((giftProperty)giftItem.transform.GetComponent(typeof(giftProperty))).giftPriceDiamonds = priceDiamonds;
		((UILabel)giftItem.transform.Find("Label").GetComponent(typeof(UILabel))).text = priceChips.ToString();
		// Clicking the entry opens the purchase dialog for this gift.
		UIEventListener.Get(giftItem).onClick = this.btnGiftPurchase;
		string imagePath = Application.persistentDataPath + "/gifts/" + imageId + ".png";
		this.setTexture(imagePath, giftItem.transform.Find("Texture").gameObject);

	}

	public virtual void setTexture(string imagePath, GameObject frame)
	{
		// When the file is missing or no frame is given, the method only logs.
		if (!File.Exists(imagePath) || frame == null)
		{
			Debug.Log("setTexture failed");
		}
		else
		{
			byte[] data = File.ReadAllBytes(imagePath);
			// The 1x1 size is a placeholder; LoadImage resizes the texture to match the image it
			// decodes.
			Texture2D texture2D = new Texture2D(1, 1);
			texture2D.LoadImage(data);
			((UITexture)frame.transform.GetComponent(typeof(UITexture))).mainTexture = texture2D;
			Shader shader = ((UITexture)frame.transform.GetComponent(typeof(UITexture))).shader;
			// A new material built from the widget's shader carries the texture as _MainTex.
			// Without a shader, only mainTexture is set.
			if (shader != null)
			{
				Material material = new Material(shader);
				if (texture2D != null)
				{
					material.SetTexture("_MainTex", texture2D);
				}
				else
				{
					material.SetTexture("_MainTex", UnityEngine.Resources.Load<Texture2D>("fail_pic"));
				}
				((UITexture)frame.transform.GetComponent(typeof(UITexture))).material = material;
			}
		}
	}

	public virtual void gotTableGifts(SocketIOEvent e)
	{
		Debug.Log("[SocketIO] gotTableGifts received: " + e.name + " " + e.data);
		JsonData jsonData = JsonMapper.ToObject(e.data.ToString());
		try
		{
			// Cached gifts are built at once. Uncached ones are downloaded first, so their entries
			// are added in a later frame and may appear out of giftList order.
			foreach (JsonData gift in jsonData["giftList"])
			{
				if (!File.Exists(Application.persistentDataPath + "/gifts/" + gift["giftId"].ToString() + ".png"))
				{
					this.StartCoroutine(this.downLoadGiftImages(gift["giftId"].ToString(), gift["giftCategory"].ToString(), gift["giftName"].ToString(), UnityBuiltins.parseInt(gift["giftPriceChips"].ToString()), UnityBuiltins.parseInt(gift["giftPriceDiamonds"].ToString())));
				}
				else
				{
					this.loadGiftImages(gift["giftId"].ToString(), gift["giftCategory"].ToString(), gift["giftName"].ToString(), UnityBuiltins.parseInt(gift["giftPriceChips"].ToString()), UnityBuiltins.parseInt(gift["giftPriceDiamonds"].ToString()));
				}
			}
			// The tableGifts data is kept for initTableGifts, which RepositionGiftGrid calls after
			// its delay.
			this.initTableGift = jsonData["tableGifts"];

			this.StartCoroutine(this.RepositionGiftGrid());
		}
		catch (System.Exception ex)
		{
			// A missing field stops the loop at that gift; entries already built stay in the
			// grids.
			Debug.Log("gotTableGifts error: " + ex);
		}
	}

	public virtual IEnumerator RepositionGiftGrid()
	{
		// Waits 1.5 seconds, giving the downloads started by gotTableGifts time to add their
		// entries. It then re-lays out all three grids and only after that calls initTableGifts.
		yield return new WaitForSeconds(1.5f);
		((UIGrid)GameObject.Find("wdgGift/pnlGift/drinksList/drinksGrid").GetComponent(typeof(UIGrid))).Reposition();
		((UIGrid)GameObject.Find("wdgGift/pnlGift/foodsList/foodsGrid").GetComponent(typeof(UIGrid))).Reposition();
		((UIGrid)GameObject.Find("wdgGift/pnlGift/emojisList/emojisGrid").GetComponent(typeof(UIGrid))).Reposition();
		this.initTableGifts();
	}
}
