/*
 * Provides shared helpers for Unity scenes: server requests, label translation, number formatting,
 * ordinal ranks and avatar loading. Each network coroutine first re-reads the server address, key
 * and uid from PlayerPrefs into fields, so values saved elsewhere take effect on the next call.
 * api leaves its reply in data, which callers read after the coroutine finishes. ApplyLang and
 * GetLang cache each translation in PlayerPrefs under a language-prefixed key, so a repeated text
 * needs no second request.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Poker : MonoBehaviour
{
    /// <summary>
    /// These fields are typed as object; api sets data to the reply text on success and to false on
    /// error, so readers must check its type.
    /// </summary>
    public object server;
    public object key;
    public object uid;
    public object data;
    public object gameId;

    public Poker() {}

    public virtual void Init()
    {
        // A zero duration makes both tweens immediate, snapping the notify panel into place at
        // full opacity.
        TweenPosition.Begin(GameObject.Find("pnlNotify"), 0f, new UnityEngine.Vector3(-582.9998f, 285.9998f, 0f));

        TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0f, 1f, 0f);

        UIEventListener.Get(GameObject.Find("btnNotifyBack")).onClick = go => this.btnNotifyBack();
    }
    
    public virtual void btnNotifyBack() => Application.LoadLevel("Welcome");

    /// <summary>
    /// Cuts everything from the first "&amp;dealerKey=" onward and appends a masked marker, so
    /// logged URLs never show the key; for example "a.php?x=1&amp;dealerKey=abc" becomes
    /// "a.php?x=1&amp;dealerKey=***". The request URLs built here put the key last, so the rest of
    /// the URL still appears in the log.
    /// </summary>
    private static string HideKey(string url)
    {
        int index = url.IndexOf("&dealerKey=");

        return index < 0 ? url : url.Substring(0, index) + "&dealerKey=***";
    }

    /// <summary>
    /// args is placed right after the server base and before "&amp;uid=", so it carries the
    /// endpoint path and the start of a query string.
    /// </summary>
    public virtual IEnumerator api(object args)
    {
        this.server = PlayerPrefs.GetString("server");

        this.key = PlayerPrefs.GetString("key");

        this.uid = PlayerPrefs.GetString("uid");

        // On a first run no uid is stored, so a new GUID is generated and saved, and later
        // requests reuse that same id.
        if (object.Equals(this.uid, string.Empty))
        {
            this.uid = Guid.NewGuid().ToString();

            PlayerPrefs.SetString("uid", this.uid.ToString());
        }

        String url = this.server.ToString() + args + "&uid=" + this.uid.ToString() + "&dealerKey=" + this.key.ToString();

        Debug.Log("API => " + HideKey(url));

        WWW www = new WWW(url);

        // Yielding the WWW suspends the coroutine until the download ends.
        yield return www;

        if (String.IsNullOrEmpty(www.error))
            this.data = www.text;
        else
        {
            Debug.Log("WWW Error: " + www.error);

            // false marks failure, so callers can tell it apart from a text reply.
            this.data = false;
        }
    }

    /// <summary>
    /// Null or empty text gives 0; anything else goes to parseFloat.
    /// </summary>
    public virtual float strToFloat(String val) => (val == string.Empty || val == null) ? 0 : UnityBuiltins.parseFloat(val);

    public virtual int strToInt(String val) => (val == string.Empty) ? 0 : UnityBuiltins.parseInt(val);

    /// <summary>
    /// The number is parsed with the invariant culture, so a dot is always the decimal mark. It is
    /// then shown with group separators and no decimals, for example "1234567.8" gives "1,234,568"
    /// under an English culture.
    /// </summary>
    public virtual String CurrencyFormatString(String number) => ((number == string.Empty || number == null) ? 0 : Double.Parse(number, System.Globalization.CultureInfo.InvariantCulture)).ToString("n0");

    public virtual String CurrencyFormat(float number) => number.ToString("n0");

    /// <summary>
    /// Translates every loaded GameObject whose name contains "lbl" or "Label", inactive ones
    /// included. Each uncached text waits for its own request before the loop moves on. The notify
    /// panel is made visible at the start and hidden at the end.
    /// </summary>
    public virtual IEnumerator ApplyLang()
    {
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0f, 1f, 0f);

        this.server = PlayerPrefs.GetString("server");

        this.key = PlayerPrefs.GetString("key");

        this.uid = PlayerPrefs.GetString("uid");

        Debug.Log("Applying Language ");

        String lang = PlayerPrefs.GetString("playerLanguage");

        String prefKey = "";

        // English is treated as the source language, so nothing is looked up; the panel is hidden
        // before leaving.
        if (lang == "en")
        {
            TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0f, 0f, 0f);
            yield break;
        }

        String text = "";

        var objects = Resources.FindObjectsOfTypeAll<GameObject>();

        for (int i = 0; i < objects.Length; i++)
        {
            // Destroyed entries test false as Unity objects and are skipped.
            if (!objects[i])
                continue;

            if (objects[i].name.Contains("lbl") || objects[i].name.Contains("Label"))
            {
                text = ((UILabel) objects[i].GetComponent(typeof(UILabel))).text;

                // Texts containing "$" or Ã, and empty texts, are left as they are.
                if (text.Contains("$") || text == string.Empty || text.Contains("Ã"))
                    continue;

                Debug.Log("Translate: " + prefKey + " TEXT " + text);

                // For example, language "fr" and text "Sit Out" give the cache key "fr-SIT_OUT".
                prefKey = lang + "-" + text.Replace(" ", "_").ToUpper();

                if (!PlayerPrefs.HasKey(prefKey))
                {
                    Debug.Log("Key " + prefKey);

                    Debug.Log("String " + text);

                    string url = this.server.ToString() + "translate.php?type=interface&tl=" + lang + "&t=" + WWW.EscapeURL(text) + "&uid=" + this.uid.ToString() + "&dealerKey=" + this.key.ToString();

                    Debug.Log(HideKey(url));

                    WWW www = new WWW(url);

                    yield return www;

                    // On success the reply is cached and shown; on failure the label keeps its
                    // original text and nothing is cached, so the next run asks again.
                    if (www.error == null)
                    {
                        Debug.Log("Translated: " + prefKey + " TEXT " + www.text);

                        PlayerPrefs.SetString(prefKey, www.text);

                        ((UILabel) objects[i].GetComponent(typeof(UILabel))).text = www.text;
                    }
                    else
                    {
                        Debug.Log(HideKey(url));

                        Debug.Log("WWW Error: " + www.error);

                        ((UILabel) objects[i].GetComponent(typeof(UILabel))).text = text;
                    }
                }
                else
                {
                    Debug.Log("Exists: " + prefKey);

                    ((UILabel) objects[i].GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString(prefKey);
                }
            }
        }

        TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0f, 0f, 0f);
    }

    /// <summary>
    /// Uses the same cache scheme as ApplyLang, but for one text written to the label found by
    /// Field, with type=dynamic in the request; for English the text is written as given.
    /// </summary>
    public virtual IEnumerator GetLang(String langString, String Field)
    {
        this.server = PlayerPrefs.GetString("server");

        this.key = PlayerPrefs.GetString("key");

        this.uid = PlayerPrefs.GetString("uid");

        String lang = PlayerPrefs.GetString("playerLanguage");

        String prefKey = lang + "-" + langString.Replace(" ", "_").ToUpper();

        if (lang == "en")
            ((UILabel) GameObject.Find(Field).GetComponent(typeof(UILabel))).text = langString;
        else if (!PlayerPrefs.HasKey(prefKey))
        {
            Debug.Log("Key " + prefKey);

            Debug.Log("String " + langString);

            string url = this.server.ToString() + "translate.php?type=dynamic&tl=" + lang + "&t=" + WWW.EscapeURL(langString) + "&uid=" + this.uid.ToString() + "&dealerKey=" + this.key.ToString();

            Debug.Log(HideKey(url));

            WWW www = new WWW(url);

            yield return www;

            if (www.error == null)
            {
                Debug.Log("Translated: " + prefKey + " TEXT " + www.text + " FIELD " + Field);
                //apply translated data
                ((UILabel) GameObject.Find(Field).GetComponent(typeof(UILabel))).text = www.text;

                PlayerPrefs.SetString(prefKey, www.text);
            }
            else
            {
                Debug.Log(HideKey(url));

                Debug.Log("WWW Error: " + www.error);

                //show original data by default

                ((UILabel) GameObject.Find(Field).GetComponent(typeof(UILabel))).text = langString;
            }
        }
        else
        {
            ((UILabel) GameObject.Find(Field).GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString(prefKey);
        }
    }

    /// <summary>
    /// The last digit picks the suffix, but 11, 12 and 13 within each hundred take "th": 21 gives
    /// "21st", 112 gives "112th", 3 gives "3rd".
    /// </summary>
    public virtual String ranking(int i)
    {
        int remainder = i % 10;

        int tens = i % 100;

        if (remainder == 1 && tens != 11)
            return i + "st";
        else
        {
            if (remainder == 2 && tens != 12)
                return i + "nd";
            else
            {

                if (remainder == 3 && tens != 13)
                    return i + "rd";
            }
        }

        return i + "th";
    }

    /// <summary>
    /// The fail_pic placeholder is shown while the download runs.
    /// </summary>
    public virtual IEnumerator loadAvatar(GameObject pnlPlayer, string avatar)
    {
        Texture2D tex = null;

        ((UITexture) GameObject.Find(pnlPlayer.name + "/pnlFrame/imgAvatar").GetComponent(typeof(UITexture))).mainTexture = (Texture2D) Resources.Load("fail_pic", typeof(Texture2D));

        string url = String.Empty;

        if (avatar.IndexOf("https://") == 0)
            url = avatar;
        else
        {
            if (avatar.IndexOf(".jpg") > 0)
                url = PlayerPrefs.GetString("server") + "avatars/" + avatar;
            else
                url = "https://graph.facebook.com/" + avatar + "/picture?type=large";
        }

        Debug.Log(url);

        WWW www = new WWW(url);

        yield return www;

        // If reading the texture throws, tex stays null and is still assigned below; the
        // placeholder replaces it only when the shader is found.
        try
        {
            tex = www.texture;
        }
        catch(Exception)
        {
            Debug.Log("Failed to load image");    
        }
        
        ((UITexture) GameObject.Find(pnlPlayer.name + "/pnlFrame/imgAvatar").GetComponent(typeof(UITexture))).mainTexture = tex;

        Texture2D mask = Resources.Load<Texture2D>("avatar_mask"); //the name the (internal) resource file of your mask image

        Shader shader = Shader.Find("MaskedTexture");

        // Without the MaskedTexture shader, the downloaded texture stays on the image without the
        // mask.
        if (shader != null)
        {
            Material material = new Material(shader);

            if (tex != null)
                material.mainTexture = tex;
            else
                ((UITexture) GameObject.Find(pnlPlayer.name + "/pnlFrame/imgAvatar").GetComponent(typeof(UITexture))).mainTexture = (Texture2D) Resources.Load("fail_pic", typeof(Texture2D));

            // An empty avatar name forces the placeholder even if the download returned a texture.
            if (avatar == string.Empty)
                ((UITexture) GameObject.Find(pnlPlayer.name + "/pnlFrame/imgAvatar").GetComponent(typeof(UITexture))).mainTexture = (Texture2D) Resources.Load("fail_pic", typeof(Texture2D));
            
            material.SetTexture("_Mask", mask);

            // The material that an earlier call made for this picture is freed as this one replaces it.
            Destroy(((UITexture) GameObject.Find(pnlPlayer.name + "/pnlFrame/imgAvatar").GetComponent(typeof(UITexture))).material);

            ((UITexture) GameObject.Find(pnlPlayer.name + "/pnlFrame/imgAvatar").GetComponent(typeof(UITexture))).material = material;
        }
    }

    public virtual void Main()
    {
    }
}
