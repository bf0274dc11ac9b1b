// Home: mail (get_mail), the notice board (get_notice), the start-up notices (get_notification),
// logout (get_loginOut), and the HTTP paths of the Home scene: the deposit text, avatars, notice
// pages and images, the dealer's info pages and the cash-out request.
const crypto = require('crypto');
const zlib = require('zlib');

module.exports = (ctx) => {
  const { state } = ctx;
  state.homeText = 'Deposit chips at the cashier of your card room, or cash out your winnings from Season.';
  state.notices = [
    { noticeId: 1, dealerId: 1, subject: 'Welcome to the card room', body: 'Take a seat at a cash game or join the Season.', startup: true },
    { noticeId: 2, dealerId: 1, subject: 'Weekend freeroll', body: 'A freeroll starts every Saturday at 20:00.', startup: true },
    { noticeId: 3, dealerId: 1, subject: 'New tables', body: 'Fast 5-seat tables are open now.', startup: false },
    { noticeId: 0, dealerId: 1, subject: 'Terms of Service', startup: true }, // id 0: the dealer's page named by the title
  ];
  state.dealers = {
    1: { webpage: 'Contact us at help@cardroom.example.', service: 'Terms of Service: play fair, one account a player.', policy: 'Privacy policy: we keep your name, chips and hands.' },
  };
  ctx.makeTable({ name: 'High Rollers', type: 's', maxPlayers: 9, speed: 15, sb: 2500, bb: 5000, tablelow: 100000, tablelimit: 1000000 });
  state.cashOuts = state.cashOuts || [];
  state.nextMail = 1;

  /** Puts a mail into a player's box. */
  ctx.sendMail = (acc, title, body) => {
    acc.mail = acc.mail || [];
    acc.mail.push({ mailId: state.nextMail++, title, body, date: new Date(), mark: 0 });
  };
  for (const name of ['alice', 'bob']) {
    const acc = ctx.findAccount(name);
    if (!acc) continue;
    ctx.sendMail(acc, 'Welcome, ' + acc.name, 'Your bank holds ' + acc.bank + ' chips. Good luck at the tables!');
    ctx.sendMail(acc, 'Season starts', 'Play Season tables to earn points.');
  }

  const byId = (id) => Object.values(state.accounts).find((a) => String(a.id) === String(id));
  const unread = (acc) => (acc.mail || []).filter((m) => m.mark === 0).length;

  ctx.on('get_mail', (socket, usr, q) => {
    const me = ctx.accountOf(usr);
    const acc = q.playerId ? byId(q.playerId) : me;
    if (q.action === 'unreadNum') {
      const n = acc ? unread(acc) : 0;
      socket.emit('gotMailNum', { Num: n > 0 ? String(n) : '' });
    } else if (q.action === 'look') {
      const two = (n) => String(n).padStart(2, '0');
      ctx.reply(socket, 'gotMail', (acc ? acc.mail || [] : []).slice().reverse().map((m) => ({
        mailId: String(m.mailId), title: m.title, body: m.body, mark: String(m.mark),
        mailY: two(m.date.getFullYear() % 100), mailM: two(m.date.getMonth() + 1), mailD: two(m.date.getDate()),
      })));
    } else if (q.action === 'mark' || q.action === 'delete') {
      const box = me ? me.mail || [] : [];
      const i = box.findIndex((m) => String(m.mailId) === q.mailId);
      if (i < 0) { ctx.reply(socket, 'gotMailAction', { error: 'No such mail.' }); return; }
      if (q.action === 'mark') box[i].mark = 1; else box.splice(i, 1);
      ctx.reply(socket, 'gotMailAction', { mailId: q.mailId, action: q.action, unread: unread(me) });
    }
  });

  ctx.on('get_notice', (socket, usr, q) => {
    ctx.reply(socket, 'gotNoticeList', state.notices.filter((n) => n.noticeId > 0 && String(n.dealerId) === String(q.dealerId || 1))
      .map((n) => ({ noticeId: String(n.noticeId), subject: n.subject })));
  });

  // Each start-up notice once a player.
  ctx.on('get_notification', (socket, usr) => {
    const acc = ctx.accountOf(usr);
    const due = acc ? state.notices.filter((n) => n.startup && n.dealerId === acc.dealerId && !(acc.seenNotices || []).includes(n.noticeId)) : [];
    if (acc) acc.seenNotices = (acc.seenNotices || []).concat(due.map((n) => n.noticeId));
    ctx.reply(socket, 'gotNotification', due.map((n) => ({ id: String(n.noticeId), title: n.subject })));
  });

  ctx.on('get_loginOut', (socket, usr) => { delete state.owners[usr.uid]; });

  /** A w x h PNG of one colour, taken from the text's MD5. */
  function png(text, w, h) {
    const rgb = crypto.createHash('md5').update(text).digest().subarray(0, 3);
    const chunk = (type, data) => {
      const head = Buffer.alloc(4), crc = Buffer.alloc(4), body = Buffer.concat([Buffer.from(type), data]);
      head.writeUInt32BE(data.length);
      crc.writeUInt32BE(zlib.crc32(body));
      return Buffer.concat([head, body, crc]);
    };
    const ihdr = Buffer.alloc(13);
    ihdr.writeUInt32BE(w, 0); ihdr.writeUInt32BE(h, 4); ihdr[8] = 8; ihdr[9] = 2;
    const row = Buffer.concat([Buffer.from([0]), ...new Array(w).fill(rgb)]);
    return Buffer.concat([Buffer.from([137, 80, 78, 71, 13, 10, 26, 10]), chunk('IHDR', ihdr),
      chunk('IDAT', zlib.deflateSync(Buffer.concat(new Array(h).fill(row)))), chunk('IEND', Buffer.alloc(0))]);
  }

  ctx.png = png;

  const page = (title, text) => '<html><head><title>' + title + '</title></head><body><h1>' + title + '</h1><p>' + text + '</p></body></html>';
  const notFound = (text) => ({ status: 404, body: text });

  ctx.http(/\/data\/home\.txt$/, () => state.homeText);

  ctx.http(/\/avatars\/[^/]+\.jpg$/, (q, req, body, path) => {
    const file = path.split('/').pop();
    const used = /^avatar\d+\.jpg$/.test(file) || Object.values(state.accounts).some((a) => a.avatar === file);
    return used ? { status: 200, type: 'image/png', body: png(file, 64, 64) } : notFound('no avatar ' + file);
  });

  ctx.http(/notification_download\.php$/, (q) => {
    const n = state.notices.find((x) => String(x.noticeId) === q.id);
    if (!n) return notFound('no notice ' + q.id);
    if (q.type === 'imageUrl') return png(n.subject, 120, 60).toString('base64');
    return page(n.subject, n.body);
  });

  ctx.http(/dealerInfo\.php$/, (q) => {
    const acc = ctx.findAccount(q.username);
    const text = (state.dealers[acc ? acc.dealerId : 1] || {})[q.type];
    return text ? page(q.type, text) : notFound('no page ' + q.type);
  });

  ctx.http(/\/v1\/cash\/$/, (q) => {
    const num = String(q.k || '').slice(-2);
    const sum = crypto.createHash('md5').update(String(q.username).slice(0, 3) + q.amount + num + 'CASHOUT_SALT_PLACEHOLDER').digest('hex');
    if (sum + num !== q.k) return { status: 403, body: 'Bad key.' };
    const acc = ctx.findAccount(q.username);
    if (!acc || !(Number(q.amount) > 0) || Number(q.amount) > acc.bank) return 'Refused: not enough chips.';
    state.cashOuts.push({ username: acc.name, amount: Number(q.amount), bank: q.bank, account: q.bc, name: q.name, date: new Date() });
    return 'Cash-out request ' + state.cashOuts.length + ': ' + q.amount + ' chips of ' + acc.name + ' to account ' + q.bc + '.';
  });
};
