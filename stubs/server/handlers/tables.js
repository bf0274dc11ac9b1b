// Finding a table to play at: get_play, by the settings sent (Home's play now) or by gameId (a
// lobby row).
module.exports = (ctx) => {
  const { state } = ctx;

  const seated = (t) => t.seats.filter(Boolean).length;

  function gotPlay(t, acc) {
    return {
      gameID: String(t.id), tabletype: 'table' + t.type, seats: String(t.maxPlayers), storeId: String(t.storeId),
      socketSpeed: String(t.speed), playMoney: String(t.playMoney), message: '',
    };
  }

  const refuse = (message) => ({ gameID: '', message });

  /** The gotPlay response for this player and request (&gameId=, or &type=&budget=&players=&speed=). */
  ctx.play = (acc, q) => {
    if (!acc) return refuse('Please log in first.');
    let t;
    if (q.gameId) {
      t = state.tables[q.gameId];
      if (!t) return refuse('That table is closed.');
    } else {
      const type = q.type === 't' ? 't' : 's';
      const players = Number(q.players) || 5, speed = Number(q.speed) || 25;
      const budget = Math.floor(Number(q.budget) || 0);
      t = Object.values(state.tables).find((x) => x.type === type && x.maxPlayers === players && x.speed === speed
        && (budget <= 0 || x.tablelow <= budget) && seated(x) < x.maxPlayers && !x.season);
      if (!t) {
        const low = Math.max(budget, 1000);
        t = ctx.makeTable({ name: (type === 't' ? 'Sit-n-Go ' : 'Hold\'em ') + state.nextTable, type, maxPlayers: players,
          speed, sb: Math.round(low / 20), bb: Math.round(low / 10), tablelow: low, tablelimit: type === 't' ? low : low * 10 });
      }
    }
    if (seated(t) >= t.maxPlayers) return refuse('The table ' + t.name + ' is full.');
    if (acc.bank < t.tablelow) return refuse('You need ' + t.tablelow + ' chips to play at ' + t.name + '; you have ' + acc.bank + '.');
    return gotPlay(t, acc);
  };

  ctx.on('get_play', (socket, usr, q) => ctx.reply(socket, 'gotPlay', ctx.play(ctx.accountOf(usr), q)));
};
