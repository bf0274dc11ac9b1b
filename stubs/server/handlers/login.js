// Login and logout, account creation, auto-login, forgot password and translation.
module.exports = (ctx) => {
  const { state } = ctx;

  ctx.on('auto_login', (socket, usr) => {
    const acc = ctx.accountOf(usr);
    ctx.reply(socket, 'autologinRsp', acc ? ctx.profile(acc) : { playerName: 'NOUSER' });
  });

  ctx.on('get_login', (socket, usr, q) => {
    if (q.action === 'logout') { delete state.owners[usr.uid]; return; }
    if (q.action !== 'login') return;
    const acc = ctx.findAccount(q.user);
    if (!acc || acc.password !== q.password) {
      ctx.reply(socket, 'gotLogin', { playerName: 'NOUSER', error: 'Wrong username or password.' });
      return;
    }
    ctx.own(usr.uid, acc);
    ctx.reply(socket, 'gotLogin', ctx.profile(acc));
  });

  ctx.on('player_create', (socket, usr, q) => {
    let name = q.user;
    if (q.guest === '1') {
      do { name = 'Guest' + Math.floor(100000 + Math.random() * 900000); } while (ctx.findAccount(name));
    } else if (!name || !q.password) {
      ctx.reply(socket, 'createRsp', { playerName: 'NA', error: 'Please enter a username and a password.' });
      return;
    } else if (ctx.findAccount(name)) {
      ctx.reply(socket, 'createRsp', { playerName: 'NA', error: 'The name ' + name + ' is already taken.' });
      return;
    }
    const acc = ctx.makeAccount({
      name, password: q.password || '', email: q.guest === '1' ? name.toLowerCase() + '@guest.com' : q.email || '',
      guest: q.guest === '1', language: q.language || 'en', country: q.country || '', avatar: q.av || 'avatar1.jpg',
      phone: q.phone || '', dans: q.dans || '',
    });
    ctx.own(usr.uid, acc);
    ctx.reply(socket, 'createRsp', ctx.profile(acc));
  });

  ctx.on('forgot', (socket, usr, q) => {
    const email = (q.email || '').toLowerCase();
    const acc = Object.values(state.accounts).find((a) => a.email.toLowerCase() === email && email);
    ctx.reply(socket, 'forgoten', {
      error: acc ? 'A new password was sent to ' + q.email + '.' : 'No account uses the email ' + (q.email || '(none)') + '.',
    });
  });

  ctx.http(/translate\.php$/, (q) => {
    const table = state.seed.phrases[q.tl] || {};
    const key = String(q.t || '').replace(/ /g, '_').toUpperCase();
    return table[key] !== undefined ? table[key] : q.t || '';
  });
};
