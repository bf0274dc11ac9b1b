// Hi-Lo: get_hilo answered by gotHilo. draw deals card a from a shuffled deck; hi or lo with &a=
// (the shown card) and &ba= (the stake) draws card b from that deck: a win raises the stake in ba
// by the odds against the guess (cards left / winning cards left) and keeps it as the player's
// won stake, a loss takes the stake from the bank, and a bank short of the stake answers w "n".
// cashout puts the won stake into the bank. Cards are sprite names "RANK-SUIT" ("10-H", "A-S");
// a tie loses. With HILO_SEED set, each player's shuffles follow that seed, so a player's games
// can be replayed.
module.exports = (ctx) => {
  const ranks = ['2', '3', '4', '5', '6', '7', '8', '9', '10', 'J', 'Q', 'K', 'A'];
  const players = {};   // by account name (or uid): { random, deck, won }

  /** mulberry32: a small seeded generator in [0, 1). */
  function seeded(seed) {
    return () => {
      seed = (seed + 0x6d2b79f5) | 0;
      let t = Math.imul(seed ^ (seed >>> 15), 1 | seed);
      t = (t + Math.imul(t ^ (t >>> 7), 61 | t)) ^ t;
      return ((t ^ (t >>> 14)) >>> 0) / 4294967296;
    };
  }

  function player(key) {
    const seed = process.env.HILO_SEED;
    return players[key] = players[key] || { random: seed ? seeded(Number(seed)) : Math.random, deck: [], won: 0 };
  }

  function shuffle(p) {
    p.deck = [];
    for (const suit of ['S', 'H', 'D', 'C']) for (const rank of ranks) p.deck.push(rank + '-' + suit);
    for (let i = p.deck.length - 1; i > 0; i--) {
      const j = Math.floor(p.random() * (i + 1));
      [p.deck[i], p.deck[j]] = [p.deck[j], p.deck[i]];
    }
  }

  const rank = (card) => ranks.indexOf(String(card).split('-')[0]);

  ctx.on('get_hilo', (socket, usr, q) => {
    const acc = ctx.accountOf(usr);
    const p = player(acc ? acc.name : usr.uid);
    const answer = (fields) => ctx.reply(socket, 'gotHilo', Object.assign({ action: q.action, w: '' }, fields));
    if (q.action === 'draw') {
      shuffle(p);
      answer({ a: p.deck.pop() });
    } else if (q.action === 'hi' || q.action === 'lo') {
      const stake = Number(q.ba) || 0;
      if (!acc || acc.bank < stake) { answer({ w: 'n' }); return; }
      if (!p.deck.length) shuffle(p);
      p.deck = p.deck.filter((card) => card !== q.a);
      const wins = (card) => (q.action === 'hi' ? rank(card) > rank(q.a) : rank(card) < rank(q.a));
      const odds = p.deck.length / p.deck.filter(wins).length;
      const b = p.deck.pop();
      if (wins(b)) p.won = Math.floor(stake * odds);
      else { acc.bank -= stake; p.won = 0; }
      answer({ w: wins(b) ? 'd' : 'a', b, ba: String(p.won) });
    } else if (q.action === 'cashout') {
      if (!acc) { answer({ w: 'n' }); return; }
      acc.bank += p.won;
      answer({ ba: String(p.won) });
      p.won = 0;
    }
  });
};
