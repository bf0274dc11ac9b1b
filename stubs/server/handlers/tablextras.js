// The poker table's other jobs, beside the dealer of poker.js: chat, gifts (the list, buying,
// their pictures), sitting out and leaving, the add-on (cash and tournament), a tournament's
// table moves, a season table's result, and the voice messages' WAVs. Seeds a season table and
// the two tables of a tournament.
module.exports = (ctx) => {
  const { state } = ctx;
  const P = () => ctx.poker;

  state.gifts = state.gifts || [
['1', 'drink', 'Beer', 200], ['2', 'food', 'Pizza', 500], ['3', 'emoji', 'Crown', 100000]].map(([giftId, giftCategory, giftName, chips]) => ({ giftId, giftCategory, giftName, giftPriceChips: String(chips), giftPriceDiamonds: '0' }));
  const GIFT_GAMES = 5;  // a gift stays on its seat for this many hands

  // A season match of one hand, and tournament 8800 with two tables and a 2000-chip add-on for 500.
  ctx.makeTable({ id: 8801, name: 'Season Table', type: 't', season: true, seasonHands: 1, tablelow: 2000, tablelimit: 2000, sb: 20, bb: 40, speed: 20 });
  for (const id of [8802, 8803]) {
    ctx.makeTable({ id, name: 'Tournament Table ' + (id - 8801), type: 't', tournament: '8800', addOnPrice: 500, addOnChips: 2000,
      tablelow: 3000, tablelimit: 3000, sb: 25, bb: 50, speed: 20 });
  }

  /** The table of a request and the sender's seat there (-1 when not seated). */
  function seated(usr) {
    const t = P().table(usr), acc = ctx.accountOf(usr);
    return { t, acc, i: t && acc ? P().seatOf(t, acc.name) : -1 };
  }

  ctx.handEnds = ctx.handEnds || [];
  const live = (t) => t.hand > 0 && t.hand < 15;
  const socketsOf = (t, name) => [...(t.watchers || new Map()).values()].filter((w) => w.name === name).map((w) => w.socket);

  // Chat: the text shows in the sender's p{i}chat until chat.php clears it.
  ctx.on('textChat', (socket, usr, q) => {
    const { t, i } = seated(usr);
    if (i < 0 || !q.txt) return;
    t.seats[i].chat = q.txt.slice(0, 100);
    P().broadcast(t);
  });

  ctx.http(/chat\.php$/, (q) => {
    const acc = ctx.findAccount(state.owners[q.uid]);
    if (!acc) return { status: 403, body: 'not logged in' };
    for (const t of Object.values(state.tables)) {
      const i = P().seatOf(t, acc.name);
      if (i >= 0) t.seats[i].chat = q.txt || '';
    }
    return 'ok';
  });

  // Gifts: bought from the bank for a player at the table, shown on that seat for GIFT_GAMES hands.
  ctx.on('get_gifts', (socket, usr, q) => {
    if (q.action !== 'buyGift') return;
    const { t, acc, i } = seated(usr), gift = state.gifts.find((g) => g.giftId === q.giftId);
    const answer = (msg) => socket.emit('gotGiftPurchase', { msg });
    if (!acc) return answer('Please log in first.');
    if (!t) return answer('That table is closed.');
    if (i < 0) return answer('Take a seat to send gifts.');
    if (!gift) return answer('There is no such gift.');
    const to = P().seatOf(t, q.toName);
    if (to < 0) return answer(q.toName + ' is not at this table.');
    const price = Number(gift.giftPriceChips);
    if (acc.bank < price) return answer('You need ' + price + ' chips for the ' + gift.giftName + '; you have ' + acc.bank + '.');
    acc.bank -= price;
    const expire = t.gameNo + GIFT_GAMES;
    t.tableGifts = (t.tableGifts || []).filter((g) => g.playerName !== q.toName)
      .concat([{ playerName: q.toName, giftExpire: String(expire), giftId: gift.giftId }]);
    answer('The gift purchase successful!');
    const response = { toName: q.toName, giftName: gift.giftName, fromName: acc.name, fromPos: String(i + 1), toPos: String(to + 1),
      giftId: gift.giftId, expireGameNo: String(expire) };
    for (const w of t.watchers.values()) w.socket.emit('tableNotice', { type: 'tableGiftAnimation', response });
  });

  ctx.http(/gift_download\.php$/, (q) => {
    const gift = state.gifts.find((g) => g.giftId === q.id);
    return gift ? ctx.png(gift.giftName, 48, 48).toString('base64') : { status: 404, body: 'no gift ' + q.id };
  });

  /** Seat i's player leaves it: out of the hand now, the stack back to the bank (at the hand's end while still in it). */
  function leaveSeat(t, i) {
    const s = t.seats[i];
    if (!live(t) || !s.cards.length) P().unseat(t, i);
    else {
      if (s.cards.length && !s.folded) P().move(t, i, { action: 'fold' });
      if (s.folded) { ctx.findAccount(s.name).bank += s.stack; s.stack = 0; }
      s.gone = true;
    }
    balance(t);
    P().broadcast(t);
  }

  // Leaving (leaveGame=True: off the table too) or standing up to watch.
  ctx.on('sitout', (socket, usr, q) => {
    const { t, acc, i } = seated(usr);
    if (t && i >= 0) leaveSeat(t, i);
    if (t && q.leaveGame === 'True') t.watchers.delete(socket.id);
    socket.emit('sitoutRsp', { response: { gameID: t ? String(t.id) : '', name: acc ? acc.name : '' } });
  });

  const status = (value) => (socket, usr) => {
    const { t, i } = seated(usr);
    if (i < 0) return;
    t.seats[i].status = value;
    if (!t.hand) return P().startHand(t);  // back: a waiting table deals again
    P().broadcast(t);
  };
  ctx.on('iSitout', status(1));
  ctx.on('returnTable', status(0));

  // The cash add-on rides on get_playermove (&addon=X); other moves go on to the dealer.
  const playerMove = ctx.handler('get_playermove');
  ctx.on('get_playermove', (socket, usr, q) => {
    const m = ctx.query(usr.playerMove);
    if (m.addon === undefined) return playerMove(socket, usr, q);
    const { t, acc, i } = seated(usr), amount = Math.floor(Number(m.addon) || 0);
    const refuse = (msg) => socket.emit('gotTnmAddon', { msg });
    if (i < 0) return refuse('Take a seat first.');
    const s = t.seats[i];
    if (t.type !== 's') return refuse('This table has no cash add-on.');
    if (live(t) && s.cards.length && !s.folded) return refuse('Add chips once you are out of the hand.');
    if (amount < 1 || s.stack + amount > t.tablelimit) return refuse('Your stack can grow to ' + t.tablelimit + ' at most.');
    if (amount > acc.bank) return refuse('You need ' + amount + ' chips in the bank; you have ' + acc.bank + '.');
    acc.bank -= amount; s.stack += amount;
    P().broadcast(t);
  });

  // The tournament add-on: once a tournament, its chips for its price from the bank.
  const tournament = ctx.handler('get_tournament');
  ctx.on('get_tournament', (socket, usr, q) => {
    if (q.action !== 'addon') return tournament && tournament(socket, usr, q);
    const { t, acc, i } = seated(usr), answer = (msg) => socket.emit('gotTnmAddon', { msg });
    if (i < 0) return answer('Take a seat first.');
    if (!t.tournament) return answer('This table is not in a tournament.');
    if (!t.addOnChips) return answer('This tournament has no add-on.');
    const used = (state.addOns = state.addOns || {})[t.tournament] = state.addOns[t.tournament] || [];
    if (used.includes(acc.name)) return answer('You have had your add-on in this tournament.');
    if (acc.bank < t.addOnPrice) return answer('The add-on costs ' + t.addOnPrice + ' chips; you have ' + acc.bank + '.');
    acc.bank -= t.addOnPrice; t.seats[i].stack += t.addOnChips; used.push(acc.name);
    answer('Add-on done: ' + t.addOnChips + ' chips for ' + t.addOnPrice + '.');
    P().broadcast(t);
  });

  /** A tournament table left with one player moves that player to another table of the tournament with players and room. */
  function balance(t) {
    const left = t.seats.filter((s) => s && !s.gone), free = (o) => o.seats.findIndex((s, k) => !s && (o.maxPlayers !== 5 || k % 2 === 0));
    if (!t.tournament || left.length !== 1 || (t.hand > 0 && t.hand < 14)) return;
    const to = Object.values(state.tables).find((o) => o !== t && o.tournament === t.tournament && o.seats.some(Boolean) && free(o) >= 0);
    if (!to) return;
    const s = left[0];
    P().table({ gameID: to.id });
    t.seats[t.seats.indexOf(s)] = null;
    to.seats[free(to)] = Object.assign(s, { cards: [], bet: 0, total: 0, folded: false, allin: false, joined: live(to), action: '', lbet: '', chat: '' });
    for (const socket of socketsOf(t, s.name)) {
      const out = P().view(t, s.name);
      out.languageKey = 'GAME_TOURNAMENT_MOVINGPLAYERS'; out.linkedId = String(t.tournament);
      socket.emit('gotPoker', out);
      t.watchers.delete(socket.id);
    }
    P().broadcast(to);
    if (!to.hand) setTimeout(() => P().startHand(to), 1000);
  }

  // A tournament table is balanced after a player sits down there, and after each hand.
  const joinGame = ctx.handler('get_joingame');
  ctx.on('get_joingame', (socket, usr, q) => {
    joinGame(socket, usr, q);
    const t = P().table(usr);
    if (t) balance(t);
  });
  ctx.handEnds.push((t) => { if (t.tournament) setTimeout(() => balance(t), 0); });

  // The table of the tournament (linkedId) where this player now sits.
  ctx.on('get_newgameid', (socket, usr) => {
    const acc = ctx.accountOf(usr);
    const t = acc && Object.values(state.tables).find((o) => o.tournament && String(o.tournament) === String(usr.data) && P().seatOf(o, acc.name) >= 0);
    ctx.reply(socket, 'gotNewGameID', { gameID: t ? String(t.id) : '' });
  });

  // A season table ends after its hands (or when one player has all the chips): each player hears the result.
  ctx.handEnds.push((t) => {
    if (!t.season) return;
    t.seasonPlayed = (t.seasonPlayed || 0) + 1;
    const players = t.seats.filter(Boolean);
    if (t.seasonPlayed < (t.seasonHands || Infinity) && players.filter((s) => s.stack > 0).length > 1) return;
    const top = Math.max(...players.map((s) => s.stack));
    setTimeout(() => {
      for (const s of players) {
        const acc = ctx.findAccount(s.name);
        const response = { winFlag: s.stack === top ? '1' : '0', resultPoints: String(s.stack - t.tablelimit), points: String(acc.seasonPoints || 0) };
        for (const socket of socketsOf(t, s.name)) socket.emit('tableNotice', { type: 'seasonTableResult', response });
      }
      t.seasonPlayed = 0;
      t.seats.forEach((s, i) => { if (s) P().unseat(t, i); });
    }, 0);
  });

  // A voice message of a player at the table: the stand-in records none, so it makes a tone of
  // that player's own pitch, half a second a letter of the name.
  ctx.http(/voices_download\.php$/, (q, req, body) => {
    const t = state.tables[body.gameID], acc = ctx.findAccount(state.owners[body.uid]);
    if (!acc || !t || !t.seats || P().seatOf(t, body.player) < 0) return '';
    const rate = 8000, samples = Math.round(rate * body.player.length / 2), pitch = 200 + 20 * body.player.length;
    const wav = Buffer.alloc(44 + samples);
    wav.write('RIFF', 0); wav.writeUInt32LE(36 + samples, 4); wav.write('WAVEfmt ', 8); wav.writeUInt32LE(16, 16);
    wav.writeUInt16LE(1, 20); wav.writeUInt16LE(1, 22); wav.writeUInt32LE(rate, 24); wav.writeUInt32LE(rate, 28);
    wav.writeUInt16LE(1, 32); wav.writeUInt16LE(8, 34); wav.write('data', 36); wav.writeUInt32LE(samples, 40);
    for (let k = 0; k < samples; k++) wav[44 + k] = 128 + Math.round(60 * Math.sin(2 * Math.PI * pitch * k / rate));
    return wav.toString('base64');
  });
};
