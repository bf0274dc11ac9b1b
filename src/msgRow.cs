using System;
using UnityEngine;

/// <summary>
/// The data behind one row of the message board: a mail (Mail tab) or a notice (Notices tab).
/// </summary>
[Serializable]
public class msgRow : MonoBehaviour
{
	public int mailId;
	public string mailTitle;
	public string mailBody;

	public int noticeId;
	public string noticeSubject;
}
