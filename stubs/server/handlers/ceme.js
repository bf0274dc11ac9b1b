// The Ceme table: get_sync with game "ceme" seats the player who opens it (by account) and sends
// gotPoker {hand, dealer, p1..p8 name/pot/avatar} to everyone at the table; a seat empties when its
// player's socket leaves. Requests of other games are handed on (returns nothing).
module.exports = (ctx) => {
  const { state } = ctx;
  // Seats 1..8; the seed seats alice at seat 3 as the dealer.
  const table = state.ceme = { id: 1, dealer: 3, seats: [null, null, null, { name: 'alice', socketId: null }, null, null, null, null, null] };
  const room = 'ceme' + table.id;

  function gotPoker() {
    const seated = [1, 2, 3, 4, 5, 6, 7, 8].filter((i) => table.seats[i]);
    if (!table.seats[table.dealer]) table.dealer = seated[0] || 0;
    const out = { hand: seated.length >= 2 ? '1' : '', dealer: table.dealer ? String(table.dealer) : '' };
    for (let i = 1; i <= 8; i++) {
      const acc = table.seats[i] && ctx.findAccount(table.seats[i].name);
      out['p' + i + 'name'] = acc ? acc.name : '';
      out['p' + i + 'pot'] = acc ? String(acc.bank) : '';
      out['p' + i + 'avatar'] = acc ? acc.avatar : '';
    }
    return out;
  }

  const send = () => ctx.io.to(room).emit('gotPoker', gotPoker());

  ctx.on('get_sync', (socket, usr) => {
    if (usr.game !== 'ceme') return;
    socket.join(room);
    const acc = ctx.accountOf(usr);
    if (acc) {
      let seat = table.seats.findIndex((s) => s && s.name === acc.name);
      if (seat < 0) seat = table.seats.findIndex((s, i) => i > 0 && !s);
      if (seat > 0) table.seats[seat] = { name: acc.name, socketId: socket.id };
    }
    send();
    return true;
  });

  ctx.onDisconnect((socket) => {
    const seat = table.seats.findIndex((s) => s && s.socketId === socket.id);
    if (seat < 0) return;
    table.seats[seat] = null;
    send();
  });
};
