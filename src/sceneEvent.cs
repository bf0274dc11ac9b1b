/*
 * Shows a notice or info page in a popup panel through an embedded web view. Set noticeId and
 * title before calling showUp, because they choose both the page address and the header text.
 * showUp builds the address from values stored in PlayerPrefs, fits the web view inside the panel,
 * and starts the load. OnLoadComplete then shows the view. The close button destroys the panel and
 * asks the home scene to show its notices list again.
 */
using UnityEngine;using System.Collections; 
[System.Serializable]
public  class sceneEvent : UnityEngine.MonoBehaviour
{
	public int noticeId;
	public string title;
	public GameObject webViewObj;
	public void Start()
	{
		UIEventListener.Get(gameObject.transform.Find("btnClose").gameObject).onClick = delegate { btnReturn(); };
	}
	public void btnReturn()
	{
		NGUITools.Destroy(gameObject);
		(GameObject.Find("UI Root").GetComponent(typeof(sceneHome)) as sceneHome).showNotices();
	}
	public void showUp()
	{
		(gameObject.transform.Find("lblHeader").GetComponent(typeof(UILabel)) as UILabel).text = title;
		GameObject webViewPrefab = Resources.Load("UniWebViewObject") as GameObject;
		// The prefab asset is renamed before cloning, and the clone is renamed afterward, so the
		// child ends up named WebView plus the notice id.
		webViewPrefab.name = "WebView" + noticeId;
		webViewObj = NGUITools.AddChild(gameObject,webViewPrefab);
		webViewObj.name = "WebView" + noticeId;
		webViewObj.AddComponent(typeof(UniWebView));
		(webViewObj.GetComponent(typeof(UniWebView)) as UniWebView).OnLoadComplete += OnLoadComplete;
		// A positive noticeId loads that notice's message. A zero or negative id falls through to
		// an info page chosen by title, and any title other than the two checked gets the policy
		// type.
		if (noticeId > 0)
		{
			(webViewObj.GetComponent(typeof(UniWebView)) as UniWebView).url =PlayerPrefs.GetString("server")+"notification_download.php?id="+ noticeId +"&uid=" + PlayerPrefs.GetString("uid") +"&key=" +PlayerPrefs.GetString("key")+"&username="+PlayerPrefs.GetString("playerName")+ "&type=message";
		}
		else
		{
			string type = string.Empty;
			if (title == "Contact")
				type = "webpage";
			else if (title == "Terms of Service")
				type = "service";
			else
				type = "policy";
			(webViewObj.GetComponent(typeof(UniWebView)) as UniWebView).url =PlayerPrefs.GetString("server")+"dealerInfo.php?&uid=" + PlayerPrefs.GetString("uid") +"&key=" +PlayerPrefs.GetString("key")+"&username="+PlayerPrefs.GetString("playerName")+ "&type=" + type;
		}
		string loadedUrl = (webViewObj.GetComponent(typeof(UniWebView)) as UniWebView).url;
		int queryStart = loadedUrl.IndexOf('?');
		// Only the part before '?' is logged, so the query parameters are left out of the log.
		Debug.Log(queryStart >= 0 ? loadedUrl.Substring(0, queryStart) : loadedUrl);
		Bounds bgBounds = NGUIMath.CalculateRelativeWidgetBounds(GameObject.Find("UI Root/imgBackground").transform);
		Bounds panelBounds = NGUIMath.CalculateRelativeWidgetBounds(gameObject.transform.Find("Sprite"));
		Bounds headerBounds = NGUIMath.CalculateRelativeWidgetBounds(gameObject.transform.Find("Header"));
		// Insets come from the panel and header sizes taken as fractions of the background.
		// Example: a width fraction of 0.8 on a 1000-pixel screen gives sides of 0.1*1.2*1000 =
		// 120. Height fraction 0.7 and header fraction 0.1 on a 600-pixel screen give top
		// (0.15+0.05)*1.3*600 = 156 and bottom 0.15*1.2*600 = 108.
		float widthFraction = panelBounds.size.x / bgBounds.size.x;
		float heightFraction = panelBounds.size.y / bgBounds.size.y;
		float headerFraction = headerBounds.size.y / bgBounds.size.y;
		float topHeight = ((1 - heightFraction) / 2 + headerFraction / 2)*1.3f*UniWebViewHelper.screenHeight;
		float webViewSides = (1 - widthFraction) / 2*1.2f*UniWebViewHelper.screenWidth;
		float webViewBottom = ((1 - heightFraction) / 2)*1.2f*UniWebViewHelper.screenHeight;
		(webViewObj.GetComponent(typeof(UniWebView)) as UniWebView).insets = new UniWebViewEdgeInsets((int)topHeight, (int)webViewSides, (int)webViewBottom, (int)webViewSides);
		(webViewObj.GetComponent(typeof(UniWebView)) as UniWebView).Load();
	}
	public void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
	{
		// The view is shown only after a successful load; a failed load is only logged and nothing
		// is shown.
		if (success)
			webView.Show();
		else
			Debug.Log("Something wrong in webview loading: "+errorMessage);
	}
}
