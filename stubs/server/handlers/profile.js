// Profiles: get_profile, for the player or for another (&username=), storing &avatar= and
// &language= when sent; the hand history (get_history) from the hands in state.hands; sending
// chips to another player (playerTransferChips); cash-out requests.
module.exports = (ctx) => {
  const { state } = ctx;
  state.hands = state.hands || [];
  state.cashOuts = state.cashOuts || [];
  // A few past hands of the seeded players, until the table records theirs.
  const seedHand = (player, date, time, gameNo, playMoney, cards, board, bet, win) => state.hands.push({
    player, date, time, gameID: playMoney ? 102 : 101, gameNo, tableName: playMoney ? 'Play Money Table' : 'Hold\'em Table 1',
    playMoney, cards, board, bet, win,
  });
  seedHand('alice', '2026-12-01', '20:15', 11, 0, 'Ah Kd', '2c 7h Kc 9s 3d', 400, 1000);
  seedHand('alice', '2026-12-01', '20:17', 12, 0, '9c 9d', 'Qs Jh 4c 5d 8s', 300, 0);
  seedHand('alice', '2026-12-02', '18:02', 20, 0, 'Qh Qc', 'Qd 2s 6h Tc 3c', 500, 1400);
  seedHand('alice', '2026-12-02', '18:40', 5, 1, '7s 8s', 'As Ks 2h 4d 9c', 200, 0);
  seedHand('bob', '2026-12-01', '20:15', 11, 0, 'Jc Td', '2c 7h Kc 9s 3d', 400, 0);

  ctx.on('get_profile', (socket, usr, q) => {
    const me = ctx.accountOf(usr);
    if (me && q.avatar) me.avatar = q.avatar;
    if (me && q.language) me.language = q.language;
    const acc = q.username ? ctx.findAccount(q.username) : me;
    if (!acc) { ctx.reply(socket, 'gotProfile', { playerName: 'NOUSER', error: 'No such player.' }); return; }
    ctx.reply(socket, 'gotProfile', ctx.profile(acc));
  });

  const handsOf = (acc) => state.hands.filter((h) => String(h.player).toLowerCase() === acc.name.toLowerCase());

  ctx.extendProfile((acc, out) => {
    const hands = handsOf(acc);
    out.handsplayed = String(hands.length);
    out.handsperc = String(hands.length ? Math.round(100 * hands.filter((h) => h.win > 0).length / hands.length) : 0);
  });

  // &byday=true: a row a day (newest first); else the hands of the day &datekey=; of real chips,
  // or of play chips with &playMoney=1. The bank after each hand is counted back from the bank now.
  ctx.on('get_history', (socket, usr, q) => {
    const acc = ctx.accountOf(usr);
    if (!acc) { ctx.reply(socket, 'gotHistory', []); return; }
    const play = q.playMoney === '1';
    const hands = handsOf(acc).filter((h) => Boolean(Number(h.playMoney)) === play).map((h) => Object.assign({}, h))
      .sort((a, b) => (a.date + a.time).localeCompare(b.date + b.time));
    let bank = play ? acc.playMoney : acc.bank;
    for (let i = hands.length - 1; i >= 0; i--) { hands[i].bankAfter = bank; bank -= hands[i].win - hands[i].bet; }
    if (q.byday === 'true') {
      const days = [];
      for (const h of hands) {
        let day = days.find((d) => d.daykey === h.date);
        if (!day) days.unshift(day = { daykey: h.date, day: h.date, hands: 0, totalBet: 0, totalWinAmount: 0, totalWin: 0, bank: 0 });
        day.hands++;
        day.totalBet += h.bet;
        day.totalWinAmount += h.win;
        day.totalWin += h.win - h.bet;
        day.bank = h.bankAfter;
      }
      ctx.reply(socket, 'gotHistory', days.map((d) => Object.fromEntries(Object.entries(d).map(([k, v]) => [k, String(v)]))));
      return;
    }
    ctx.reply(socket, 'gotHistory', hands.filter((h) => h.date === q.datekey).reverse().map((h) => ({
      day: h.date, dayTime: h.time, tablename: h.tableName, gameId: String(h.gameID), gameNo: String(h.gameNo),
      isPlayMoney: play ? '1' : '0', cards: h.cards, tablecards: h.board, bet: String(h.bet), jackpotBuy: '0',
      status: h.win > 0 ? 'Won' : 'Lost', winAmount: String(h.win), pot: '0',
      playMoneyChips: String(h.bankAfter - h.win), winpot: String(h.bankAfter - h.win),
    })));
  });

  // &transfer=NAME&amount=N: moves N chips from the sender's bank to NAME's.
  ctx.on('playerTransferChips', (socket, usr, q) => {
    const from = ctx.accountOf(usr), to = ctx.findAccount(q.transfer), amount = Number(q.amount);
    const answer = (transferMSG) => ctx.reply(socket, 'transferChipsRsp', { transferMSG, playerBank: String(from ? from.bank : 0) });
    if (!from) return answer('Please log in first.');
    if (!to) return answer('There is no player named ' + (q.transfer || '(none)') + '.');
    if (!(amount > 0)) return answer('Please enter an amount of chips.');
    if (amount > from.bank) return answer('You have only ' + from.bank + ' chips.');
    from.bank -= amount;
    to.bank += amount;
    answer('Sent ' + amount + ' chips to ' + to.name + '.');
  });

  ctx.http(/\/account\/cash_out_add\.php$/, (q) => {
    state.cashOuts.push({ bank: q.bank, account: q.bank_account, bankName: q.bank_name, name: q.name, amount: Number(q.amount) });
    return 'Cash-out request ' + state.cashOuts.length + ' recorded: ' + q.amount + ' to account ' + q.bank_account + ' of ' + q.name + '.';
  });
};
