using System;
using UnityEngine;

/// <summary>
/// A seat's stack at the poker table, shown in the seat's lblBank.
/// </summary>
[Serializable]
public class bank : MonoBehaviour
{
	public float amount;

	public virtual void setBank(float value)
	{
		amount = value;
		((UILabel)transform.Find("lblBank").GetComponent(typeof(UILabel))).text = value.ToString();
	}
}
