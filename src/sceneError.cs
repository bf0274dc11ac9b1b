/*
 * Error scene: Retry loads the "Poker" level and Cancel loads "Welcome", and Start sets up Poker
 * and applies the localized CANCEL label.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class sceneError : MonoBehaviour
{
  public Poker poker;

  public virtual IEnumerator Start()
  {
    UIEventListener.Get(GameObject.Find("btnRetry")).onClick = go => this.btnRetry();
    UIEventListener.Get(GameObject.Find("btnCancel")).onClick = go => this.btnCancel();
    this.poker = new Poker();
    this.poker.Init();
    this.StartCoroutine(this.poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
    // Start waits only for ApplyLang, while the GetLang coroutine runs on its own.
    yield return this.StartCoroutine(this.poker.ApplyLang());
  }

  public virtual void Update()
  {
  }

  public virtual void btnRetry() => Application.LoadLevel("Poker");

  public virtual void btnCancel() => Application.LoadLevel("Welcome");
}
