using System;
using LitJson;
using UnityEngine;

/// <summary>
/// The data behind one row of a list (Profile's hand history): its key and the server's entry.
/// </summary>
[Serializable]
public class genericRow : MonoBehaviour
{
	public string key;
	public JsonData data;
}
