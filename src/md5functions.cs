using System;
using System.Text;

/// <summary>
/// Hashing helper: Md5Sum gives the lower-case hex MD5 of the text's UTF-8 bytes.
/// </summary>
[Serializable]
public class md5functions
{
	public static string Md5Sum(string strToEncrypt)
	{
		byte[] hashBytes = System.Security.Cryptography.MD5.HashData(new UTF8Encoding().GetBytes(strToEncrypt));
		StringBuilder hashString = new StringBuilder();
		foreach (byte b in hashBytes)
			hashString.Append(b.ToString("x2"));
		return hashString.ToString();
	}
}
