using System;
using UnityEngine;

/// <summary>
/// The data behind one row of a list: a table or tournament (Lobby) or a league (HomeLeague,
/// Leagues). The scenes fill it when they list the rows and read it back when a row is tapped.
/// </summary>
[Serializable]
public class lobbyRow : MonoBehaviour
{
	/* Table */
	public int gameId;
	public string title;
	public string stakes;
	public int tablelow;
	public int tablelimit;
	public int maxPlayers;
	public int playMoney;

	/* Tournament */
	public int tournamentId;
	public string tournamentName;
	public string status;
	public string startDate;
	public string startsIn;
	public int buyIn;
	public int entryFee;
	public int prizePool;
	public int startingChips;
	public int blindLevel;
	public int structureId;
	public int registeredPlayers;
	public int registrationOpens;
	public int lateEntry;
	public int lateEntryStatus;
	public int lateEntryExpireMins;
	public int rebuys;
	public int rebuysStatus;
	public int rebuyChips;
	public int rebuyPrice;
	public int addOn;
	public int addOnChips;
	public int addOnPrice;
	public string myGameId;
	public string myStatus;

	/* League */
	public int leagueId;
	public int myLeagueId;
	public int venueId;
	public string award;
	public string fees;
	public string info;
	public string imageUrl;
	public string type;
	public string popupType;
}
