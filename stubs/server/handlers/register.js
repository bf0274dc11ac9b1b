// Registering a guest: guest_register turns the uid's guest account into a named one with the
// name, password and email sent.
module.exports = (ctx) => {
  const { state } = ctx;

  ctx.on('guest_register', (socket, usr, q) => {
    const acc = ctx.accountOf(usr);
    const refuse = (error) => ctx.reply(socket, 'guest_registered', { playerName: 'NA', error });
    if (!acc || !acc.guest) return refuse('Only a guest account can be registered.');
    if (!q.user || !q.password) return refuse('Please enter a username and a password.');
    const other = ctx.findAccount(q.user);
    if (other && other !== acc) return refuse('The name ' + q.user + ' is already taken.');
    delete state.accounts[acc.name.toLowerCase()];
    Object.assign(acc, { name: q.user, password: q.password, email: q.email || '', guest: false });
    state.accounts[acc.name.toLowerCase()] = acc;
    ctx.own(usr.uid, acc);
    ctx.reply(socket, 'guest_registered', ctx.profile(acc));
  });
};
