using System;
using UnityEngine;

/// <summary>
/// A gift as the poker table shows it: an item of the gift panel, or the last gift on a seat.
/// </summary>
[Serializable]
public class giftProperty : MonoBehaviour
{
	public string id;
	public string giftName;
	public int giftPriceChips;
	public int giftPriceDiamonds;
	public int giftExpireGameNo;
}
