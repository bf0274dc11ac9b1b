// Stand-in for the game's server (it cannot be had here): one process on 127.0.0.1 at the port
// given on the command line. It answers the socket.io events and HTTP paths that the scripts use
// from state kept in memory, seeded from seed.json. Each file in handlers/ adds the events and
// paths of one part of the game.
const http = require('http');
const fs = require('fs');
const path = require('path');
const { Server } = require('socket.io');

const port = Number(process.argv[2]) || 4567;
const seed = JSON.parse(fs.readFileSync(path.join(__dirname, 'seed.json'), 'utf8'));

const state = {
  seed,
  accounts: {},   // by lower-case name
  owners: {},     // uid -> account name: the account that uid made or last logged in with
  nextId: 1,
  tables: {},     // by gameID
  nextTable: 1000,
};

const events = {};
const routes = [];
const profileExtras = [];
const disconnects = [];

/** "&a=1&b=x" (a usr.data or a URL query) as an object. */
function query(text) {
  const out = {};
  for (const part of String(text || '').replace(/^[?&]+/, '').split('&')) {
    if (!part) continue;
    const i = part.indexOf('=');
    const key = decodeURIComponent((i < 0 ? part : part.slice(0, i)).replace(/\+/g, ' '));
    out[key] = i < 0 ? '' : decodeURIComponent(part.slice(i + 1).replace(/\+/g, ' '));
  }
  return out;
}

function findAccount(name) {
  return name ? state.accounts[String(name).toLowerCase()] : undefined;
}

function makeAccount(fields) {
  const acc = Object.assign({
    id: state.nextId++, name: '', password: '', email: '', bank: 10000, playMoney: 10000, rank: 0,
    avatar: 'avatar1.jpg', level: 1, levelPoints: 0, dealerId: 1, language: 'en', country: '',
    phone: '', dans: '', mail: [],
  }, fields);
  state.accounts[acc.name.toLowerCase()] = acc;
  return acc;
}

for (const a of seed.accounts || []) makeAccount(a);

/** A table: its settings, and seats[i] null or the seated player. */
function makeTable(fields) {
  const t = Object.assign({
    id: state.nextTable++, name: '', type: 's', maxPlayers: 9, sb: 50, bb: 100, tablelow: 1000,
    tablelimit: 10000, speed: 25, playMoney: 0, storeId: '1',
  }, fields);
  t.seats = t.seats || new Array(9).fill(null);
  state.tables[t.id] = t;
  return t;
}

for (const t of seed.tables || []) makeTable(t);

const ctx = {
  state,
  query,
  findAccount,
  makeAccount,
  makeTable,
  /** Registers the handler of a socket event: fn(socket, usr, q), q being usr.data parsed. Two parts
   * may share one event: its handlers run in the order registered until one returns true. */
  on(name, fn) { (events[name] = events[name] || []).push(fn); },
  /** Takes the handlers of a socket event registered so far, as one function, for a new one to hand on to. */
  handler(name) { const fns = events[name] || []; delete events[name]; return (...a) => fns.some((fn) => fn(...a) === true); },
  /** Registers an HTTP path (a RegExp on the path): fn(q, req, body) gives the reply. */
  http(pattern, fn) { routes.push([pattern, fn]); },
  /** Adds fields to every profile: fn(acc, out). */
  extendProfile(fn) { profileExtras.push(fn); },
  /** The account that this uid owns. */
  accountOf(usr) { return findAccount(state.owners[usr && usr.uid]); },
  own(uid, acc) { state.owners[uid] = acc.name; },
  /** The fields of a player that the login and profile handlers read. */
  profile(acc) {
    const out = {
      playerId: String(acc.id), playerName: acc.name, playerEmail: acc.email,
      playerBank: String(acc.bank), playerBankAmount: String(acc.bank), playerRank: String(acc.rank),
      playerAvatar: acc.avatar, playerLevel: String(acc.level),
      playerLevelPrg: String((acc.levelPoints % 1000) / 1000), playerLevelPoints: String(acc.levelPoints),
      playerDealerId: String(acc.dealerId), loadVocab: 'Finding a table...,Shuffling the cards...',
      language: acc.language, playerGold: String(acc.gold || 0), country: acc.country,
      countryName: acc.country, handsplayed: String(acc.handsPlayed || 0),
      handsperc: String(acc.handsPlayed ? Math.round(100 * (acc.handsWon || 0) / acc.handsPlayed) : 0),
      tournamentsplayed: String(acc.tournamentsPlayed || 0), tournamentswon: String(acc.tournamentsWon || 0),
    };
    for (const fn of profileExtras) fn(acc, out);
    return out;
  },
  /** Runs fn(socket) when a socket leaves. */
  onDisconnect(fn) { disconnects.push(fn); },
  /** Sends {response} as event on this socket. */
  reply(socket, event, response) { socket.emit(event, { response }); },
};

for (const file of fs.readdirSync(path.join(__dirname, 'handlers')).sort()) {
  if (file.endsWith('.js')) require(path.join(__dirname, 'handlers', file))(ctx);
}

const server = http.createServer((req, res) => {
  const url = new URL(req.url, 'http://local');
  let body = '';
  req.on('data', (chunk) => { body += chunk; });
  req.on('end', () => {
    const route = routes.find(([pattern]) => pattern.test(url.pathname));
    console.log('HTTP', req.method, url.pathname);
    if (!route) { res.writeHead(404); res.end('not found'); return; }
    let out;
    try { out = route[1](query(url.search), req, query(body), url.pathname); }
    catch (err) { console.log('error', err); res.writeHead(500); res.end(String(err)); return; }
    if (out && out.status) { res.writeHead(out.status, { 'Content-Type': out.type || 'text/plain' }); res.end(out.body); return; }
    res.writeHead(200, { 'Content-Type': Buffer.isBuffer(out) ? 'application/octet-stream' : 'text/plain; charset=utf-8' });
    res.end(typeof out === 'object' && !Buffer.isBuffer(out) ? JSON.stringify(out) : out);
  });
});

const io = new Server(server);
ctx.io = io;
io.on('connection', (socket) => {
  socket.onAny((name, usr) => {
    const fns = events[name];
    console.log('event', name, usr && usr.data);
    if (!fns) return;
    try { fns.some((fn) => fn(socket, usr || {}, query(usr && usr.data)) === true); }
    catch (err) { console.log('error in', name, err); }
  });
  socket.on('disconnect', () => { for (const fn of disconnects) fn(socket); });
});

server.listen(port, '127.0.0.1', () => console.log('stand-in server on 127.0.0.1:' + port));
