using System;
using UnityEngine;

/// <summary>
/// A seat's action badge at the poker table; folded is set when its player folds in this hand.
/// </summary>
[Serializable]
public class Action : MonoBehaviour
{
	public bool folded;
}
