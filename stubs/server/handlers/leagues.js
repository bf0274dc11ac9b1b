// The league menu over HTTP (scenes HomeLeague and Leagues): profile.php, venues.php, join_league.php,
// leave_league.php, play.php, login.php's logout, lobby.php, and each league's image. Every request
// carries &uid= (the device, whose account is the player) and &dealerKey=.
module.exports = (ctx) => {
  const { state } = ctx;

  state.leagues = [
    { leagueId: 1, venueId: 11, title: 'Harbour League', type: 'Weekly', minLevel: 1, simpleFee: '500',
      fees: '500 chips to join', award: 'A trophy and 100,000 chips', popupType: 'league',
      info: 'Play any table; every hand won adds to the league\'s points.' },
    { leagueId: 2, venueId: 12, title: 'Castle League', type: 'Monthly', minLevel: 3, simpleFee: '2000',
      fees: '2,000 chips to join', award: 'A seat at the final table', popupType: 'league',
      info: 'For players of level 3 and above.' },
  ];

  // A player whose bank cannot cover the smallest table.
  ctx.makeAccount({ name: 'dora', password: 'secret4', email: 'dora@mail.example', bank: 400, level: 3 });

  const player = (q) => ctx.accountOf({ uid: q.uid });
  const refused = (message) => ({ status: 401, body: message });
  const members = (league) => Object.values(state.accounts).filter((a) => a.leagueId === league.leagueId);

  /** A league as the rows read it, for this player. */
  function venue(league, acc, host) {
    const team = members(league);
    return Object.assign({}, league, {
      myLeagueId: acc.leagueId || 0, status: acc.leagueId === league.leagueId ? 'Member' : 'Open',
      players: team.length, points: team.reduce((sum, a) => sum + a.levelPoints, 0),
      imageUrl: 'http://' + host + '/leagues/league' + league.leagueId + '.png',
    });
  }

  /** The tables of one kind (s cash, t sit-n-go), in the fields that the lobby rows read. */
  ctx.lobbyTables = (table) => Object.values(state.tables).filter((t) => t.type === table && !t.season).map((t) => ({
    gameID: String(t.id), tablename: t.name, name: t.name, seatsTaken: String(t.seats.filter(Boolean).length),
    seats: String(t.maxPlayers), sb: String(t.sb), bb: String(t.bb), stakes: t.tablelow + '/' + t.tablelimit,
    tablelow: String(t.tablelow), tablelimit: String(t.tablelimit), playMoney: String(t.playMoney),
  }));

  ctx.http(/profile\.php$/, (q) => {
    const acc = q.username ? ctx.findAccount(q.username) : player(q);
    return { response: acc ? ctx.profile(acc) : { playerName: 'NOUSER', error: 'No such player.' } };
  });

  ctx.http(/venues\.php$/, (q, req) => {
    const acc = player(q);
    if (!acc) return refused('Please log in first.');
    const list = state.leagues.map((league) => venue(league, acc, req.headers.host));
    // t=1: the standings, most points first.
    if (q.t === '1') list.sort((a, b) => b.points - a.points);
    return { response: list };
  });

  ctx.http(/join_league\.php$/, (q) => {
    const acc = player(q);
    const league = state.leagues.find((l) => String(l.leagueId) === q.leagueId);
    if (!acc) return refused('Please log in first.');
    if (!league) return { response: { message: 'No such league.' } };
    if (acc.level < league.minLevel) return { response: { message: league.title + ' needs level ' + league.minLevel + '.' } };
    acc.leagueId = league.leagueId;
    return { response: { message: 'You joined ' + league.title + '.' } };
  });

  ctx.http(/leave_league\.php$/, (q) => {
    const acc = player(q);
    if (!acc) return refused('Please log in first.');
    acc.leagueId = 0;
    return { response: { message: 'You left your league.' } };
  });

  ctx.http(/play\.php$/, (q) => ({ response: ctx.play(player(q), q) }));

  ctx.http(/login\.php$/, (q) => {
    const acc = player(q);
    if (q.action === 'logout' && acc && acc.name.toLowerCase() === String(q.usr).toLowerCase()) delete state.owners[q.uid];
    return { response: { message: acc ? 'Logged out.' : 'Not logged in.' } };
  });

  ctx.http(/lobby\.php$/, (q) => ({ response: ctx.lobbyTables(q.table) }));

  // A 1x1 PNG for each league's image.
  ctx.http(/\/leagues\/league\d+\.png$/, (q, req, body, path) => ctx.png(path, 1, 1));
};
