using System;
using UnityEngine;

/// <summary>
/// A seat's turn timer: Run empties the ring sprite over timeToComplete seconds, Stop fills it again.
/// </summary>
[Serializable]
public class CircularTimer : MonoBehaviour
{
	public float timeToComplete;
	public bool running;
	private float elapsed;

	public virtual void Run()
	{
		elapsed = 0;
		running = true;
	}

	public virtual void Stop()
	{
		running = false;
		((UISprite)GetComponent(typeof(UISprite))).fillAmount = 1;
	}

	public virtual void Update()
	{
		if (!running) return;
		elapsed += Time.deltaTime;
		((UISprite)GetComponent(typeof(UISprite))).fillAmount = Math.Max(0, 1 - elapsed / timeToComplete);
		if (elapsed >= timeToComplete) running = false;
	}
}
