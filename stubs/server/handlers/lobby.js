// The lobby: get_lobby (the cash or sit-n-go tables, with the seats taken) and get_tournament
// (the tournaments with this player's entry, their entries and blinds, register, unregister and
// rebuy). A high-stakes table and the tournaments below are this part's seed; a running
// tournament has its table made here.
module.exports = (ctx) => {
  const { state } = ctx;
  const minute = 60000;

  const structures = {
    1: [[10, 25, 50], [20, 50, 100], [30, 100, 200], [40, 200, 400], [50, 400, 800]],
    2: [[5, 50, 100], [10, 100, 200], [15, 200, 400], [20, 500, 1000]],
  };

  const tournament = (fields) => Object.assign({
    maxPlayers: 0, buyIn: 0, entryFee: 0, startingChips: 5000, structureId: 1, level: 1,
    lateEntry: 0, lateEntryStatus: 0, lateEntryExpireMins: 0, rebuys: 0, rebuysStatus: 0, rebuyPrice: 0,
    rebuyChips: 0, addOn: 0, addOnChips: 0, addOnPrice: 0, playMoney: 0, start: Date.now(), entries: [],
  }, fields);
  const entry = (name, status, fields) => Object.assign({ name, status, gameId: status === 'R' ? '-1' : '', avatar: 'avatar1.jpg', rebuys: 0, position: 0, winPot: 0 }, fields);

  const turboTable = ctx.makeTable({ name: 'Turbo Knockout 1', type: 'm', tournament: 2, sb: 100, bb: 200, tablelow: 0, tablelimit: 0 });
  state.tournaments = [
    tournament({ id: 1, name: 'Evening Deepstack', status: 'R', maxPlayers: 50, buyIn: 1000, entryFee: 100,
      start: Date.now() + 15 * minute, lateEntry: 1, lateEntryExpireMins: 30, entries: [entry('Nadia', 'R'), entry('Omar', 'R')] }),
    tournament({ id: 2, name: 'Turbo Knockout', status: 'P', buyIn: 2000, entryFee: 200, structureId: 2, level: 3,
      start: Date.now() - 20 * minute, lateEntry: 1, lateEntryStatus: 1, lateEntryExpireMins: 10, rebuys: 1, rebuysStatus: 1,
      rebuyPrice: 2000, rebuyChips: 5000, addOn: 1, addOnChips: 8000, addOnPrice: 3000,
      entries: [entry('alice', 'P', { gameId: String(turboTable.id) }), entry('bob', 'F', { gameId: String(turboTable.id) }), entry('Nadia', 'P', { gameId: String(turboTable.id) })] }),
    tournament({ id: 3, name: 'Weekly Main Event', status: 'F', maxPlayers: 100, buyIn: 5000, entryFee: 500,
      start: Date.now() - 24 * 60 * minute, entries: [entry('Omar', 'F', { position: 1, winPot: 6000 }), entry('bob', 'F', { position: 2, winPot: 3000 }), entry('Nadia', 'F', { position: 3, winPot: 1000 })] }),
    tournament({ id: 4, name: 'Cancelled Satellite', status: 'C', maxPlayers: 10, buyIn: 500 }),
    tournament({ id: 5, name: 'High Roller', status: 'R', maxPlayers: 6, buyIn: 25000, entryFee: 2500, start: Date.now() + 90 * minute }),
  ];

  const seated = (t) => t.seats.filter(Boolean).length;
  const find = (id) => state.tournaments.find((t) => t.id === Number(id));
  const mine = (t, acc) => t.entries.find((e) => acc && e.name.toLowerCase() === acc.name.toLowerCase());
  const purse = (t) => (t.playMoney ? 'playMoney' : 'bank');
  const prizePool = (t) => t.entries.reduce((sum, e) => sum + t.buyIn + e.rebuys * t.rebuyPrice, 0);

  ctx.on('get_lobby', (socket, usr, q) => {
    const tables = Object.values(state.tables).filter((t) => t.type === q.table && !t.season && !t.tournament
      && (!q.tablelow || t.tablelow >= Number(q.tablelow)) && (!q.tablelimit || t.tablelimit <= Number(q.tablelimit)));
    ctx.reply(socket, 'gotLobby', tables.map((t) => ({
      gameID: String(t.id), name: t.name, tablename: t.name, seatsTaken: String(seated(t)), seats: String(t.maxPlayers),
      sb: String(t.sb), bb: String(t.bb), stakes: t.tablelow + '/' + t.tablelimit, tablelow: String(t.tablelow),
      tablelimit: String(t.tablelimit), playMoney: String(t.playMoney),
    })));
  });

  function info(t, acc) {
    const me = mine(t, acc);
    const mins = Math.ceil((t.start - Date.now()) / minute);
    const level = structures[t.structureId][t.level - 1];
    return {
      tnmId: String(t.id), tnmName: t.name, status: t.status, maxPlayers: String(t.maxPlayers),
      registeredPlayers: String(t.entries.length), prizePool: String(prizePool(t)), buyIn: String(t.buyIn),
      entryFee: String(t.entryFee), startingChips: String(t.startingChips), myGameId: me ? me.gameId : '',
      myStatus: me ? me.status : '', stakes: level[1] + '/' + level[2], structureId: String(t.structureId),
      currentLevel: String(t.level), lateEntry: String(t.lateEntry), lateEntryStatus: String(t.lateEntryStatus),
      lateEntryExpireMins: String(t.lateEntryExpireMins), rebuys: String(t.rebuys), rebuysStatus: String(t.rebuysStatus),
      rebuyPrice: String(t.rebuyPrice), rebuyChips: String(t.rebuyChips), addOn: String(t.addOn),
      addOnChips: String(t.addOnChips), addOnPrice: String(t.addOnPrice), registrationOpens: '0',
      timeLabel: new Date(t.start).toISOString().slice(0, 16).replace('T', ' '),
      strStartsIn: t.status === 'R' || t.status === 'A' ? Math.max(mins, 0) + 'm' : t.status === 'P' ? 'Started' : 'Ended',
      playMoney: String(t.playMoney),
    };
  }

  function register(t, acc) {
    const fail = (msg) => ({ title: 'Registration Failed', msg });
    const open = t.status === 'R' || (t.status === 'P' && t.lateEntry && t.lateEntryStatus);
    if (!open) return fail('Registration for this tournament is closed.');
    if (mine(t, acc)) return fail('You are already registered for ' + t.name + '.');
    if (t.maxPlayers && t.entries.length >= t.maxPlayers) return fail(t.name + ' is full.');
    const cost = t.buyIn + t.entryFee;
    if (acc[purse(t)] < cost) return fail('You need ' + cost + ' chips to register for ' + t.name + '; you have ' + acc[purse(t)] + '.');
    acc[purse(t)] -= cost;
    t.entries.push(entry(acc.name, 'R', { avatar: acc.avatar }));
    return { title: 'Registration Successful', msg: 'You are registered for ' + t.name + '.' };
  }

  function unregister(t, acc) {
    const me = mine(t, acc);
    if (!me) return { title: 'Unregister Failed', msg: 'You are not registered for ' + t.name + '.' };
    if (t.status !== 'R') return { title: 'Unregister Failed', msg: t.name + ' has started; you can no longer unregister.' };
    t.entries.splice(t.entries.indexOf(me), 1);
    acc[purse(t)] += t.buyIn + t.entryFee;
    return { title: 'Unregister Successful', msg: 'You are no longer registered for ' + t.name + '; ' + (t.buyIn + t.entryFee) + ' chips were returned.' };
  }

  function rebuy(t, acc) {
    const me = mine(t, acc);
    const fail = (msg) => ({ title: 'Rebuy Failed', msg });
    if (!me || me.status !== 'F' || t.status !== 'P') return fail('Only a player who is out of a running tournament can rebuy.');
    if (!t.rebuysStatus || me.rebuys >= t.rebuys) return fail('No rebuys are left in ' + t.name + '.');
    if (acc[purse(t)] < t.rebuyPrice) return fail('You need ' + t.rebuyPrice + ' chips to rebuy; you have ' + acc[purse(t)] + '.');
    acc[purse(t)] -= t.rebuyPrice;
    Object.assign(me, { status: 'R', gameId: '-1', rebuys: me.rebuys + 1 });
    return { title: 'Rebuy Successful', msg: 'You bought ' + t.rebuyChips + ' chips for ' + t.rebuyPrice + '; wait for a seat.' };
  }

  // By the data's action; another part may add its own (the table's add-on).
  const actions = ctx.tournamentActions = {
    Info: (socket, acc) => ctx.reply(socket, 'gotAllTnmInfo', state.tournaments.map((t) => info(t, acc))),
    entries: (socket, acc, t) => ctx.reply(socket, 'gotTnmEntries', (t ? t.entries : []).map((e) => ({
      tnmPlayerName: e.name, tnmplayerAvatar: e.avatar, tnmStatus: e.status, tnmPosition: String(e.position), tnmWinPot: String(e.winPot),
    }))),
    blindsInfo: (socket, acc, t, q) => ctx.reply(socket, 'gotTnmBlinds', (structures[q.structureId] || []).map(([mins, sb, bb], i) => ({
      blindLvl: String(i + 1), blindmins: String(mins), blindsb: String(sb), blindbb: String(bb),
    }))),
    register: (socket, acc, t) => ctx.reply(socket, 'gotTnmRegister', t ? register(t, acc) : { title: 'Registration Failed', msg: 'No such tournament.' }),
    unregister: (socket, acc, t) => ctx.reply(socket, 'gotTnmUnRegister', t ? unregister(t, acc) : { title: 'Unregister Failed', msg: 'No such tournament.' }),
    rebuy: (socket, acc, t) => socket.emit('gotTnmRebuy', t ? rebuy(t, acc) : { title: 'Rebuy Failed', msg: 'No such tournament.' }),
  };

  ctx.on('get_tournament', (socket, usr, q) => {
    const acc = ctx.accountOf(usr);
    if (actions[q.action] && (acc || q.action === 'Info')) actions[q.action](socket, acc, find(q.tnmId), q);
  });
};
