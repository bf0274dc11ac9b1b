// The poker table: a plain dealer, not a poker engine. get_sync / get_poker send the table's state
// (gotPoker, in the keys that scenePoker reads, for that player), get_joingame seats a player with
// a buy-in from the bank, get_playermove steps the hand through its stages (table-state.md), and
// the best five cards of seven take the pot at showdown. Hands go into ctx.state.hands, and each
// fn of ctx.handEnds hears of them.
module.exports = (ctx) => {
  const { state } = ctx;
  state.hands = state.hands || [];
  ctx.handEnds = ctx.handEnds || [];
  let clock = 1;  // the state's `time`: only grows

  const RANKS = ['2', '3', '4', '5', '6', '7', '8', '9', '10', 'J', 'Q', 'K', 'A'];
  const SUITS = ['S', 'H', 'D', 'C'];
  const HANDS = ['High Card', 'One Pair', 'Two Pair', 'Three of a Kind', 'Straight', 'Flush', 'Full House', 'Four of a Kind', 'Straight Flush'];

  /** Score of five cards ("10-H"...): [category, ranks to compare...]. */
  function score5(cards) {
    const r = cards.map((c) => RANKS.indexOf(c.split('-')[0])).sort((a, b) => b - a);
    const flush = cards.every((c) => c.split('-')[1] === cards[0].split('-')[1]);
    const wheel = r.join() === '12,3,2,1,0';
    const straight = wheel || r.every((v, i) => i === 0 || r[i - 1] === v + 1);
    const counts = {};
    for (const v of r) counts[v] = (counts[v] || 0) + 1;
    const groups = Object.keys(counts).map(Number).sort((a, b) => counts[b] - counts[a] || b - a);
    const shape = groups.map((g) => counts[g]).join('');
    const cat = straight && flush ? 8 : shape === '41' ? 7 : shape === '32' ? 6 : flush ? 5 : straight ? 4
      : shape === '311' ? 3 : shape === '221' ? 2 : shape === '2111' ? 1 : 0;
    return [cat].concat(straight ? [wheel ? 3 : r[0]] : groups);
  }

  const better = (a, b) => { for (let i = 0; i < a.length; i++) if (a[i] !== b[i]) return a[i] - b[i]; return 0; };

  /** The best five of up to seven cards: {score, cards}. */
  function best(cards) {
    let top = null;
    const pick = (from, chosen) => {
      if (chosen.length === 5) { const s = score5(chosen); if (!top || better(s, top.score) > 0) top = { score: s, cards: chosen }; return; }
      for (let i = from; i < cards.length; i++) pick(i + 1, chosen.concat([cards[i]]));
    };
    if (cards.length >= 5) pick(0, []);
    return top;
  }

  const tableOf = (usr) => state.tables[usr && usr.gameID];
  const seatOf = (t, name) => t.seats.findIndex((s) => s && s.name === name);
  const inHand = (s) => s && s.cards.length && !s.folded;
  const toAct = (s) => inHand(s) && !s.allin;
  const potOf = (t) => t.seats.reduce((sum, s) => sum + (s ? s.total : 0), 0);
  const usable = (t) => t.seats.map((s, i) => i).filter((i) => t.maxPlayers !== 5 || i % 2 === 0);

  /** Every key that pollServerResponse reads, for the player `name` (or a watcher). */
  function view(t, name) {
    const me = seatOf(t, name), acc = ctx.findAccount(name), points = acc ? acc.levelPoints : 0;
    const mine = t.seats[me], show = t.hand === 14 && !t.allFold;
    const out = {
      gameID: String(t.id), time: clock, tablename: t.name, shift: '0', pos: '0', iam: me < 0 ? -1 : me + 1,
      tomove: t.tomove, shifttomove: t.seats[t.tomove] ? t.seats[t.tomove].name : '', dealer: t.dealer, hand: t.hand,
      gameNo: String(t.gameNo), points, level: 'Level ' + (1 + Math.floor(points / 1000)),
      levelPrg: String((points % 1000) / 1000), tableColour: t.type, tablelow: String(t.tablelow),
      tablelimit: String(t.tablelimit), tournamentStarted: '0', seats: String(t.maxPlayers),
      languageKey: t.allFold && t.hand === 14 ? 'GAME_MSG_ALLFOLD' : '', linkedId: '', dealertxt: t.text, debug: '',
      notify: '', sfx: t.sfx, tablebet: String(t.tablebet), playerbet: String(mine ? mine.bet : 0),
      mypot: String(mine ? mine.stack : 0), winpot: String(potOf(t)),
      mraise: String(!mine || t.tablebet === 0 ? 0 : t.tablebet - mine.bet + Math.max(t.lastRaise, t.bb)),
      sb: String(t.sb), bb: String(t.bb), speed: String(t.speed), tablepot: String(potOf(t)), rake: '0', blankBet: '0',
    };
    for (let i = 0; i < 5; i++) out['tablecards' + i] = i < t.shown ? t.board[i] : 'facedown';
    for (let i = 1; i <= 5; i++) {
      const w = t.winners[i - 1];
      out['winner' + i] = w ? w.name : ''; out['win' + i] = w ? w.cards.join(',') : ''; out['winType' + i] = w ? w.type : '';
    }
    t.seats.forEach((s, i) => {
      const a = s && ctx.findAccount(s.name);
      const open = s && s.cards.length && !s.folded && (i === me || show);
      out['names' + i] = s ? s.name : '';
      out['cards' + i + 'a'] = open ? s.cards[0] : inHand(s) ? 'facedown' : '';
      out['cards' + i + 'b'] = open ? s.cards[1] : inHand(s) ? 'facedown' : '';
      out['pots' + i] = String(s ? s.stack : 0);
      out['p' + i + 'country'] = a ? a.country || '' : '';
      out['p' + i + 'bet'] = !s ? '' : s.folded ? 'F' : s.joined ? 'J' : String(s.bet);
      out['level' + i] = String(a ? Math.floor(a.levelPoints / 10) : 0);
      out['p' + i + 'action'] = s ? s.action : '';
      out['p' + i + 'lbet'] = s ? String(s.lbet) : '';
      out['p' + i + 'status'] = String(s ? s.status || 0 : 0);
      out['p' + i + 'chat'] = s ? s.chat || '' : '';
      out['p' + i + 'potwin'] = String(s ? s.won : 0);
    });
    return out;
  }

  /** Sends the new state to every socket at the table. */
  function broadcast(t) {
    clock++; t.sentAt = Date.now();
    for (const [id, w] of t.watchers) {
      if (w.socket.disconnected) t.watchers.delete(id); else w.socket.emit('gotPoker', view(t, w.name));
    }
  }

  function say(t, text, sfx) { t.text = text; t.sfx = sfx || ''; }

  function later(t, ms, fn) { clearTimeout(t.timer); t.timer = setTimeout(fn, ms); }

  const dealt = (s) => s && s.stack > 0 && !(s.status > 0);  // a player sitting out is left out of new hands
  function ready(t) { return t.seats.filter(dealt).length >= 2; }

  /** Stage 1: a new hand; 3 and 4: blinds and cards; 5: the first bets. */
  function startHand(t) {
    if (t.hand > 0 && t.hand < 15) return;
    t.seats.forEach((s, i) => { if (s && s.gone) unseat(t, i); });
    if (!ready(t)) { t.hand = 0; broadcast(t); return; }
    t.gameNo++; t.hand = 1; t.shown = 0; t.winners = []; t.allFold = false; t.tablebet = 0; t.lastRaise = t.bb;
    const deck = [];
    for (const s of SUITS) for (const r of RANKS) deck.push(r + '-' + s);
    for (let i = deck.length - 1; i > 0; i--) { const j = Math.floor(Math.random() * (i + 1)); [deck[i], deck[j]] = [deck[j], deck[i]]; }
    const players = [];
    t.seats.forEach((s, i) => {
      if (!s) return;
      Object.assign(s, { cards: [], bet: 0, total: 0, won: 0, folded: false, allin: false, acted: false, joined: false, action: '', lbet: '' });
      if (dealt(s)) players.push(i);
    });
    t.dealer = players.find((i) => i > t.dealer) ?? players[0];
    for (const i of players) t.seats[i].cards = [deck.pop(), deck.pop()];
    t.board = [deck.pop(), deck.pop(), deck.pop(), deck.pop(), deck.pop()];
    say(t, 'Hand #' + t.gameNo + ' starts.', '');
    broadcast(t);
    later(t, 700, () => {
      const order = players.slice(players.indexOf(t.dealer)).concat(players.slice(0, players.indexOf(t.dealer)));
      const sbSeat = players.length === 2 ? order[0] : order[1], bbSeat = next(t, sbSeat, true);
      put(t, sbSeat, t.sb, 'sb'); put(t, bbSeat, t.bb, 'bb');
      t.tablebet = Math.max(t.seats[sbSeat].bet, t.seats[bbSeat].bet);
      t.hand = 3; say(t, 'Blinds ' + t.sb + '/' + t.bb + '.', 'deal6'); broadcast(t);
      later(t, 700, () => {
        t.hand = 4; broadcast(t);
        later(t, 700, () => { t.hand = 5; turn(t, next(t, bbSeat)); });
      });
    });
  }

  /** The next seat after i that is still in the hand (and can act, unless any; and passes test). */
  function next(t, i, any, test) {
    for (let k = 1; k <= 9; k++) {
      const j = (i + k) % 9, s = t.seats[j];
      if ((any ? inHand(s) : toAct(s)) && (!test || test(s))) return j;
    }
    return -1;
  }

  /** Moves chips from seat i's stack into its bet. */
  function put(t, i, amount, action) {
    const s = t.seats[i], chips = Math.min(amount, s.stack);
    s.stack -= chips; s.bet += chips; s.total += chips; s.lbet = String(chips);
    s.allin = s.stack === 0; s.action = s.allin ? 'allin' : action;
  }

  /** Gives the turn to seat i, who loses it (check or fold) when the time runs out. */
  function turn(t, i) {
    if (i < 0) { t.tomove = -1; broadcast(t); return later(t, 800, () => street(t)); }  // all are all-in
    t.tomove = i; t.turnStart = Date.now();
    if (t.seats[i].gone) return move(t, i, { action: 'fold' });
    broadcast(t);
    later(t, (t.speed + 2) * 1000, () => move(t, i, { action: t.seats[i] && t.seats[i].bet === t.tablebet ? 'check' : 'fold' }));
  }

  /** A player's move: fold, check, call or bet (a raise, or all-in). */
  function move(t, i, q) {
    const s = t.seats[i];
    if (!inHand(s) || t.hand < 5 || t.hand > 12) return;
    if (i !== t.tomove && q.action !== 'fold') return;
    const owe = t.tablebet - s.bet;
    if (q.action === 'fold') { s.folded = true; s.action = 'fold'; say(t, s.name + ' folds.', 'fold'); }
    else if (q.action === 'check') { if (owe > 0) return; s.action = 'check'; say(t, s.name + ' checks.', 'check'); }
    else if (q.action === 'call') { put(t, i, owe, 'call'); say(t, s.name + ' calls ' + s.lbet + '.', 'call'); }
    else if (q.action === 'bet') {
      const least = Math.min(s.stack, owe + (t.tablebet ? Math.max(t.lastRaise, t.bb) : t.bb));
      put(t, i, Math.max(least, Math.floor(Number(q.betamount) || 0)), t.tablebet ? 'raise' : 'bet');
      if (s.bet > t.tablebet) { t.lastRaise = Math.max(t.lastRaise, s.bet - t.tablebet); t.tablebet = s.bet; for (const o of t.seats) if (o && o !== s) o.acted = false; }
      say(t, s.name + (s.allin ? ' is all-in with ' : s.action === 'raise' ? ' raises to ' : ' bets ') + (s.allin ? s.total : s.bet) + '.', s.action);
    } else return;
    s.acted = true;
    const left = t.seats.filter(inHand);
    if (left.length === 1) return showdown(t);
    const waits = (o) => !o.acted || o.bet < t.tablebet, waiting = t.seats.filter((o) => toAct(o) && waits(o));
    if (waiting.length && !(waiting.length === 1 && left.filter((o) => !o.allin).length === 1 && waiting[0].bet >= t.tablebet)) {
      if (i === t.tomove) return turn(t, next(t, i, false, waits));
      return broadcast(t);
    }
    t.tomove = -1; broadcast(t);
    later(t, 800, () => street(t));
  }

  /** Ends a betting round: the flop (6), turn (8), river (10), then the showdown. */
  function street(t) {
    for (const s of t.seats) if (s) { s.bet = 0; s.acted = false; if (!s.folded && !s.allin) { s.action = ''; s.lbet = ''; } }
    t.tablebet = 0; t.lastRaise = t.bb;
    if (t.hand === 10) return showdown(t);
    t.hand = t.hand === 5 ? 6 : t.hand + 2; t.shown = t.hand === 6 ? 3 : t.hand === 8 ? 4 : 5;
    say(t, (t.hand === 6 ? 'Flop: ' + t.board.slice(0, 3).join(' ') : (t.hand === 8 ? 'Turn: ' : 'River: ') + t.board[t.shown - 1]), 'deal6');
    if (t.seats.filter(toAct).length < 2) { t.tomove = -1; broadcast(t); return later(t, 800, () => street(t)); }
    turn(t, next(t, t.dealer));
  }

  /** Stage 14: the pots go to the best hands (or to the last player left), then 15 and a new hand. */
  function showdown(t) {
    clearTimeout(t.timer);
    const left = t.seats.filter(inHand);
    t.allFold = left.length === 1;
    if (!t.allFold) t.shown = 5;
    const hands = new Map(left.map((s) => [s, best(s.cards.concat(t.board))]));
    const bets = t.seats.filter(Boolean).sort((a, b) => b.total - a.total), over = bets[0].total - (bets[1] ? bets[1].total : 0);
    if (over > 0) { bets[0].total -= over; bets[0].stack += over; }  // what no one called goes back
    const levels = [...new Set(t.seats.filter((s) => s && s.total).map((s) => s.total))].sort((a, b) => a - b);
    let below = 0;
    for (const level of levels) {
      const pot = t.seats.reduce((sum, s) => sum + (s ? Math.max(0, Math.min(s.total, level) - below) : 0), 0);
      const eligible = left.filter((s) => s.total >= level);
      below = level;
      if (!eligible.length || !pot) continue;
      const top = t.allFold ? eligible : eligible.filter((s) => eligible.every((o) => better(hands.get(s).score, hands.get(o).score) >= 0));
      top.forEach((s, k) => { s.won += Math.floor(pot / top.length) + (k === 0 ? pot % top.length : 0); });
    }
    const winners = left.filter((s) => s.won > 0);
    t.winners = winners.map((s) => ({ name: s.name, cards: t.allFold ? [] : hands.get(s).cards, type: winners.length > 1 ? 'split' : 'win' }));
    for (const s of winners) s.stack += s.won;
    say(t, winners.map((s) => s.name + ' wins ' + s.won + (t.allFold ? '' : ' with ' + HANDS[hands.get(s).score[0]])).join(', ') + '.', 'collectchips');
    t.hand = 14; t.tomove = -1;
    record(t);
    broadcast(t);
    later(t, 4000, () => {
      t.hand = 15; say(t, '', ''); broadcast(t);
      later(t, 1500, () => startHand(t));
    });
  }

  /** The hand into ctx.state.hands (Profile's history) and the players' points; tells ctx.handEnds. */
  function record(t) {
    const now = new Date(), results = [];
    for (const s of t.seats) {
      if (!s || !s.cards.length) continue;
      const acc = ctx.findAccount(s.name);
      if (acc) {
        acc.handsPlayed = (acc.handsPlayed || 0) + 1;
        acc.handsWon = (acc.handsWon || 0) + (s.won > 0 ? 1 : 0);
        acc.levelPoints += s.won > 0 ? 30 : 10;
      }
      results.push({
        player: s.name, date: now.toISOString().slice(0, 10), time: now.toISOString().slice(11, 19), gameID: String(t.id),
        gameNo: String(t.gameNo), tableName: t.name, playMoney: String(t.playMoney), cards: s.cards.join(','),
        board: t.board.slice(0, t.shown).join(','), bet: s.total, win: s.won,
      });
    }
    state.hands.push(...results);
    for (const fn of ctx.handEnds) { try { fn(t, results); } catch (err) { console.log('error in handEnds', err); } }
  }

  /** The table of this request, with its dealer's fields and its watchers. */
  function table(usr) {
    const t = tableOf(usr);
    if (t && !t.watchers) {
      Object.assign(t, { watchers: new Map(), hand: 0, gameNo: 0, dealer: -1, tomove: -1, tablebet: 0, lastRaise: t.bb,
        shown: 0, board: [], winners: [], text: '', sfx: '', sentAt: Date.now() });
    }
    return t;
  }

  function sync(socket, usr) {
    const t = table(usr), acc = ctx.accountOf(usr);
    if (!t) return;
    // The gifts go to every sync, as the socket outlives a Poker scene and the next one needs them too.
    socket.emit('gotTableGifts', { giftList: state.gifts || [], tableGifts: t.tableGifts || [] });
    if (!t.watchers.has(socket.id)) socket.emit('gotHeartbeat', {});
    t.watchers.set(socket.id, { socket, name: acc ? acc.name : '' });
    const s = t.seats[t.tomove];
    socket.emit('gotSync', { sitout: '', message: '', xtplayer: s ? s.name : '',
      xttime: s ? String(Math.max(0, Math.round(t.speed - (Date.now() - t.turnStart) / 1000))) : '0' });
    socket.emit('gotPoker', view(t, acc ? acc.name : ''));
  }

  // The state again after 20 s without one, as the client counts 40 s without one as a lost line.
  setInterval(() => {
    for (const t of Object.values(state.tables)) if (t.watchers && t.watchers.size && Date.now() - t.sentAt > 20000) broadcast(t);
  }, 5000).unref();

  ctx.on('get_sync', sync);
  ctx.on('get_poker', (socket, usr) => { const t = table(usr), acc = ctx.accountOf(usr); if (t) socket.emit('gotPoker', view(t, acc ? acc.name : '')); });

  ctx.on('get_joingame', (socket, usr) => {
    const t = table(usr), acc = ctx.accountOf(usr), q = ctx.query(usr.joinGame);
    const refuse = (error) => ctx.reply(socket, 'gotJoinGame', { error });
    if (!t) return refuse('That table is closed.');
    if (!acc) return refuse('Please log in first.');
    if (seatOf(t, acc.name) >= 0) return refuse('You are already seated at this table.');
    const free = usable(t).filter((i) => !t.seats[i]);
    const seat = q.seat ? Number(q.seat) - 1 : free[0];
    if (seat === undefined) return refuse('The table is full.');
    if (!usable(t).includes(seat)) return refuse('There is no such seat.');
    if (t.seats[seat]) return refuse('That seat is taken.');
    const buyin = t.type === 't' ? t.tablelimit : Math.floor(Number(q.buyin) || 0);
    if (buyin < t.tablelow || buyin > t.tablelimit) return refuse('The buy-in is between ' + t.tablelow + ' and ' + t.tablelimit + '.');
    if (buyin > acc.bank) return refuse('You need ' + buyin + ' chips in the bank; you have ' + acc.bank + '.');
    acc.bank -= buyin;
    t.seats[seat] = { name: acc.name, stack: buyin, cards: [], bet: 0, total: 0, won: 0, folded: false, allin: false,
      joined: t.hand > 0 && t.hand < 15, action: '', lbet: '', status: 0, chat: '' };
    say(t, acc.name + ' sits down with ' + buyin + '.', 'buychips');
    ctx.reply(socket, 'gotJoinGame', { error: '' });
    broadcast(t);
    if (t.hand === 0 && ready(t)) later(t, 1000, () => startHand(t));
  });

  ctx.on('get_playermove', (socket, usr) => {
    const t = table(usr), acc = ctx.accountOf(usr);
    if (!t || !acc || seatOf(t, acc.name) < 0) return;
    const q = ctx.query(usr.playerMove);
    if (q.action) move(t, seatOf(t, acc.name), q);
  });

  ctx.on('get_rank', (socket, usr) => {
    const cards = String(usr.data || '').split(',').map((c) => c.replace(/'/g, '')).filter(Boolean)
      .map((c) => c.slice(0, -1).replace('T', '10') + '-' + c.slice(-1).toUpperCase());
    const top = best(cards) || { score: [0] };
    socket.emit('gotRank', { value: String(top.score[0] * 2200 + (top.score[1] || 0) * 150), name: HANDS[top.score[0]] });
  });

  ctx.on('get_heartbeat', (socket) => socket.emit('gotHeartbeat', {}));

  /** Seat i's player stands up: the stack (and, in a hand that ends unplayed, the bets) back to the bank. */
  function unseat(t, i, refund) {
    const s = t.seats[i], acc = ctx.findAccount(s.name);
    if (acc) acc.bank += s.stack + (refund ? s.total : 0);
    t.seats[i] = null;
  }

  /** A player whose last socket at the table has gone: out of the hand, and off the seat when it ends. */
  function gone(t, name) {
    const i = seatOf(t, name);
    if (i < 0 || [...t.watchers.values()].some((w) => w.name === name)) return;
    if (!t.watchers.size) {
      clearTimeout(t.timer);
      t.seats.forEach((s, k) => { if (s) unseat(t, k, t.hand > 0 && t.hand < 14); });
      t.hand = 0; t.tomove = -1; t.dealer = -1; t.shown = 0; t.winners = [];
      return;
    }
    t.seats[i].gone = true;
    if (!inHand(t.seats[i]) && (t.hand === 0 || t.hand === 15)) unseat(t, i);
    else if (t.hand >= 5 && t.hand <= 12) return move(t, i, { action: 'fold' });
    broadcast(t);
  }

  // For the table's other handlers: the table of a request, its state for a player, sending it, a move.
  ctx.poker = { table, view, broadcast, move, startHand, seatOf, unseat, gone };

  ctx.onDisconnect((socket) => {
    for (const t of Object.values(state.tables)) {
      const w = t.watchers && t.watchers.get(socket.id);
      if (w) { t.watchers.delete(socket.id); gone(t, w.name); }
    }
  });
};
