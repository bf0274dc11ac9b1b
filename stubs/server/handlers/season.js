// Seasons: get_season (playerInfo, ranklist, gotSeasonInfo, match, cancel). Two players matching
// get a new season table (heads-up, the entry fee as its fixed buy-in); each hand won at a season
// table adds season points (ctx.handEnds, called by the table dealer).
module.exports = (ctx) => {
  const { state } = ctx;
  const day = 24 * 3600 * 1000;
  const date = (ms) => new Date(ms).toISOString().slice(0, 10);
  const pointsPerWin = 10;

  // The seed: dealer 1's season, and the points of the players already ranked in it.
  state.seasons = {
    1: {
      title: 'Winter Season', seasonNo: 3, entryFee: 5000, startDate: date(Date.now() - 10 * day),
      finishDate: date(Date.now() + 20 * day),
      info: [
        { positionFrom: 1, positionTo: 1, winpotReward: 500000, diamondReward: 50 },
        { positionFrom: 2, positionTo: 2, winpotReward: 250000, diamondReward: 25 },
        { positionFrom: 3, positionTo: 3, winpotReward: 100000, diamondReward: 10 },
        { positionFrom: 4, positionTo: 10, winpotReward: 20000, diamondReward: 0 },
      ],
    },
  };
  for (const [name, points, fields] of [['alice', 250], ['bob', 120],
    ['maya', 480, { password: 'secret3', email: 'maya@mail.example', bank: 80000 }],
    ['ken', 90, { password: 'secret4', email: 'ken@mail.example', bank: 1200 }]]) {
    (ctx.findAccount(name) || ctx.makeAccount(Object.assign({ name }, fields))).seasonPoints = points;
  }

  const queue = []; // players waiting for a season match: {name, socket}
  const leave = (name) => { for (let i = queue.length - 1; i >= 0; i--) if (queue[i].name === name) queue.splice(i, 1); };
  ctx.onDisconnect((socket) => { for (let i = queue.length - 1; i >= 0; i--) if (queue[i].socket === socket) queue.splice(i, 1); });

  function match(socket, acc, season) {
    if (!acc) return { result: '0', gameID: '', msg: 'Please log in first.' };
    if (!season) return { result: '0', gameID: '', msg: 'There is no season running now.' };
    if (acc.bank < season.entryFee) {
      return { result: '0', gameID: '', msg: 'The season entry fee is ' + season.entryFee + ' chips; you have ' + acc.bank + '.' };
    }
    leave(acc.name);
    const other = queue.shift();
    if (!other) {
      queue.push({ name: acc.name, socket });
      return { result: '0', gameID: '', msg: '' };
    }
    const t = ctx.makeTable({ season: true, name: season.title + ' ' + state.nextTable, type: 't', maxPlayers: 2,
      tablelow: season.entryFee, tablelimit: season.entryFee });
    const found = { result: '1', gameID: String(t.id), msg: '' };
    ctx.reply(other.socket, 'gotSeasonMatch', found);
    return found;
  }

  ctx.on('get_season', (socket, usr, q) => {
    const acc = ctx.accountOf(usr);
    const season = state.seasons[q.dealerId];
    if (q.action === 'playerInfo') {
      ctx.reply(socket, 'gotSeasonPlayer', { points: String(acc && season ? acc.seasonPoints || 0 : 0) });
    } else if (q.action === 'ranklist') {
      const ranked = season ? Object.values(state.accounts).filter((a) => a.seasonPoints > 0 && String(a.dealerId) === q.dealerId) : [];
      ctx.reply(socket, 'gotSeasonList', ranked.sort((a, b) => b.seasonPoints - a.seasonPoints).slice(0, 20).map((a) => ({
        playerName: a.name, playerAvatar: a.avatar, seasonPoints: String(a.seasonPoints),
      })));
    } else if (q.action === 'gotSeasonInfo') {
      ctx.reply(socket, 'gotSeasonInfo', season ? Object.assign({ msg: '' }, season) : { msg: 'There is no season running now.' });
    } else if (q.action === 'match') {
      ctx.reply(socket, 'gotSeasonMatch', match(socket, acc, season));
    } else if (q.action === 'cancel') {
      if (acc) leave(acc.name);
      ctx.reply(socket, 'gotSeasonMatchCancel', { msg: 'You left the season queue.' });
    }
  });

  // After each hand at a season table: each player who won chips (results: [{player, win}]) earns
  // pointsPerWin.
  (ctx.handEnds = ctx.handEnds || []).push((table, results) => {
    if (!table.season) return;
    for (const r of results || []) {
      const acc = ctx.findAccount(r.player);
      if (acc && Number(r.win) > 0) acc.seasonPoints = (acc.seasonPoints || 0) + pointsPerWin;
    }
  });
};
