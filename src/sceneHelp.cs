/*
 * Help screen that localizes its back button label and sends the cancel button to the Home scene;
 * Start waits for ApplyLang before it finishes.
 */
using UnityEngine;using System.Collections;
 [System.Serializable]
public  class sceneHelp : UnityEngine.MonoBehaviour
{
	public Poker poker;
	public IEnumerator Start()
	{
		poker=new Poker();
		poker.Init();
		StartCoroutine(poker.GetLang("CANCEL","btnNotifyBack/StaticText"));
		UIEventListener.Get(GameObject.Find("btnCancel")).onClick = delegate { btnCancel(); };
		yield return StartCoroutine(poker.ApplyLang());
	}
	public void Update() { }
	public void btnCancel()
	{
		Application.LoadLevel("Home");
	}
}
