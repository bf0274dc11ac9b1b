/*
 * Plays queued voice clips from other players one at a time. addVoices turns untyped arguments
 * into a queue entry and starts the playVoice coroutine unless one is already running. The
 * coroutine drains the queue, skipping some entries, and downloads each remaining clip from the
 * server. It writes the clip to a temporary WAV file, shows that seat's talking indicator while it
 * plays, then deletes the file.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[System.Serializable]
public class voiceQueue : MonoBehaviour
{
	public Queue<queueItem> queue;
	/// <summary>
	/// Set while a playVoice coroutine is draining the queue, so addVoices never starts a second
	/// one; items added meanwhile are picked up by the running loop.
	/// </summary>
	public bool processFlag;
	public AudioSource aud;
	/// <summary>
	/// Suffix for temporary file names, so successive clips are written as play0.wav, play1.wav and
	/// so on.
	/// </summary>
	public int curNo;

	public voiceQueue() => queue = new Queue<queueItem>();

	public void Start() => aud = (AudioSource)GameObject.Find("UI Root").GetComponent(typeof(AudioSource));

	public void addVoices(object name, object time, object pos)
	{
		queueItem item = new queueItem();
		// The arguments arrive as plain objects and are coerced to a string and two ints.
		item.username = (string)Boo.Lang.Runtime.RuntimeServices.Coerce(name, typeof(string));
		item.timeTag = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(time);
		item.pos = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(pos);
		Debug.Log(item.username + " " + item.timeTag + " " + item.pos);
		queue.Enqueue(item);
		if (!processFlag)
			StartCoroutine(playVoice());
	}

	public IEnumerator playVoice()
	{
		processFlag = true;
		try
		{
			while (queue.Count > 0)
			{
				queueItem voice = queue.Dequeue();
				// Skips the local player's own voice, every clip when the PlayerVoice preference
				// is 1, and seats whose mute button shows notice_off; pos is 1-based, so pos 1
				// reads playerPanel[0].
				if (voice.username == PlayerPrefs.GetString("playerName") || PlayerPrefs.GetInt("PlayerVoice") == 1 || ((UISprite)((scenePoker)GameObject.Find("UI Root").GetComponent(typeof(scenePoker))).playerPanel[voice.pos - 1].transform.Find("btnMute").GetComponent(typeof(UISprite))).spriteName == "notice_off")
				{
					if (queue.Count == 0)
						processFlag = false;
				}
				else
				{
					WWWForm form = new WWWForm();
					form.AddField("uid", PlayerPrefs.GetString("uid"));
					form.AddField("key", PlayerPrefs.GetString("key"));
					form.AddField("username", PlayerPrefs.GetString("playerName"));
					form.AddField("gameID", PlayerPrefs.GetString("gameID"));
					form.AddField("gameNo", PlayerPrefs.GetString("gameNo"));
					form.AddField("player", voice.username);
					form.AddField("timeTag", voice.timeTag.ToString());
					form.AddField("pos", voice.pos.ToString());
					using WWW www = new WWW(PlayerPrefs.GetString("server") + "voices_download.php", form);
					yield return www;
					// A usable reply has no error and a non-empty body holding base64-encoded WAV
					// bytes.
					if (string.IsNullOrEmpty(www.error) && www.text != string.Empty)
					{
						Debug.Log("request completed");
						byte[] data = Convert.FromBase64String(www.text);
						string filename = "play" + curNo + ".wav";
						curNo++;
						string filepath = System.IO.Path.Combine(Application.persistentDataPath, filename);
						System.IO.File.WriteAllBytes(filepath, data);
						((UISprite)((scenePoker)GameObject.Find("UI Root").GetComponent(typeof(scenePoker))).playerPanel[voice.pos - 1].transform.Find("talking").GetComponent(typeof(UISprite))).alpha = 1;
						aud.clip = WavUtility.ToAudioClip(filepath);
						aud.Play();
						// Waiting the clip's length keeps the talking indicator lit for the whole
						// clip and stops the next clip from cutting it off.
						yield return new WaitForSeconds(aud.clip.length);
						((UISprite)((scenePoker)GameObject.Find("UI Root").GetComponent(typeof(scenePoker))).playerPanel[voice.pos - 1].transform.Find("talking").GetComponent(typeof(UISprite))).alpha = 0;
						aud.Stop();
						System.IO.File.Delete(filepath);
						if (queue.Count == 0)
							processFlag = false;
					}
					else
					{
						Debug.Log("WWW Error: " + www.error);
						if (queue.Count == 0)
							processFlag = false;
					}
				}
			}
		}
		finally
		{
			// Clears the flag however the loop is left, so a later addVoices can start a new
			// coroutine.
			processFlag = false;
		}
	}
}
