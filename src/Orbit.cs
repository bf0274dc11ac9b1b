using System;
using UnityEngine;

/// <summary>
/// The light that runs round the seat of the player to act: speed degrees a second; resetFuture
/// puts it back at the start.
/// </summary>
[Serializable]
public class Orbit : MonoBehaviour
{
	public float speed;
	public float angle;

	public virtual void resetFuture()
	{
		angle = 0;
	}

	public virtual void Update()
	{
		angle = (angle + speed * Time.deltaTime) % 360;
	}
}
