// Profiles: get_profile, for the player or for another (&username=), storing &avatar= and
// &language= when sent.
module.exports = (ctx) => {
  ctx.on('get_profile', (socket, usr, q) => {
    const me = ctx.accountOf(usr);
    if (me && q.avatar) me.avatar = q.avatar;
    if (me && q.language) me.language = q.language;
    const acc = q.username ? ctx.findAccount(q.username) : me;
    if (!acc) { ctx.reply(socket, 'gotProfile', { playerName: 'NOUSER', error: 'No such player.' }); return; }
    ctx.reply(socket, 'gotProfile', ctx.profile(acc));
  });
};
