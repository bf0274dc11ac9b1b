using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using System;
using UnityScript.Lang;

[System.Serializable]
public class voiceQueue : MonoBehaviour
{
	public Queue<queueItem> rh;
	public bool processFlag;
	public AudioSource aud;
	public int curNo;

	public voiceQueue() => rh = new Queue<queueItem>();

	public void Start() => aud = (AudioSource)(((GameObject)(GameObject.Find("UI Root"))).GetComponent(typeof(AudioSource)));

	public void addVoices(object name, object time, object pos)
	{
		queueItem item = new queueItem();
		object username = name;
		if (!(name is string))
			username = Boo.Lang.Runtime.RuntimeServices.Coerce(username, typeof(string));
		item.username = (string)username;
		item.timeTag = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(time);
		item.pos = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(pos);
		Debug.Log((object)Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(item.username, " "), (object)item.timeTag), " "), (object)item.pos));
		rh.Enqueue(item);
		if (!processFlag)
			StartCoroutine(playVoice());
	}

	public IEnumerator playVoice()
	{
		processFlag = true;
		try
		{
			while (rh.Count > 0)
			{
				queueItem voice = rh.Dequeue();
				if (voice.username == PlayerPrefs.GetString("playerName") || PlayerPrefs.GetInt("PlayerVoice") == 1 || ((UISprite)((scenePoker)(((GameObject)(GameObject.Find("UI Root"))).GetComponent(typeof(scenePoker)))).playerPanel[voice.pos - 1].transform.Find("btnMute").GetComponent(typeof(UISprite))).spriteName == "notice_off")
				{
					if (rh.Count == 0)
						processFlag = false;
				}
				else
				{
					WWWForm form = new WWWForm();
					form.AddField("uid", PlayerPrefs.GetString("uid").ToString());
					form.AddField("key", PlayerPrefs.GetString("key").ToString());
					form.AddField("username", PlayerPrefs.GetString("playerName"));
					form.AddField("gameID", PlayerPrefs.GetString("gameID").ToString());
					form.AddField("gameNo", PlayerPrefs.GetString("gameNo").ToString());
					form.AddField("player", voice.username);
					form.AddField("timeTag", voice.timeTag.ToString());
					form.AddField("pos", voice.pos.ToString());
					using WWW www = new WWW(Boo.Lang.Runtime.RuntimeServices.op_Addition(PlayerPrefs.GetString("server"), "voices_download.php"), form);
					yield return www;
					if (string.IsNullOrEmpty(www.error) && www.text != string.Empty)
					{
						Debug.Log((object)"request completed");
						byte[] data = Convert.FromBase64String(www.text);
						string filename = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("play", (object)curNo), ".wav");
						curNo++;
						string filepath = System.IO.Path.Combine(Application.persistentDataPath, filename);
						System.IO.File.WriteAllBytes(filepath, data);
						((UIWidget)((UISprite)((scenePoker)(((GameObject)(GameObject.Find("UI Root"))).GetComponent(typeof(scenePoker)))).playerPanel[voice.pos - 1].transform.Find("talking").GetComponent(typeof(UISprite)))).alpha = 1;
						aud.clip = WavUtility.ToAudioClip(filepath);
						aud.Play();
						yield return new WaitForSeconds(aud.clip.length);
						((UIWidget)((UISprite)((scenePoker)(((GameObject)(GameObject.Find("UI Root"))).GetComponent(typeof(scenePoker)))).playerPanel[voice.pos - 1].transform.Find("talking").GetComponent(typeof(UISprite)))).alpha = 0;
						aud.Stop();
						System.IO.File.Delete(filepath);
						if (rh.Count == 0)
							processFlag = false;
					}
					else
					{
						Debug.Log((object)Boo.Lang.Runtime.RuntimeServices.op_Addition("WWW Error: ", www.error));
						if (rh.Count == 0)
							processFlag = false;
					}
				}
			}
		}
		finally
		{
			processFlag = false;
		}
	}
}
