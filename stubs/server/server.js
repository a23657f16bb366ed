// Stand-in for the game server: answers the calls that the C# scripts make, from in-memory state seeded by data.json.
'use strict';

const http = require('http');
const fs = require('fs');
const path = require('path');
const crypto = require('crypto');
const { Server } = require('socket.io');

const HOST = process.env.HOST || '127.0.0.1';
const PORT = Number(process.env.PORT || 80);
const DATA_FILE = path.join(__dirname, 'data.json');

// ---------------------------------------------------------------------------
// State
// ---------------------------------------------------------------------------

let state;
let games = null; // the game endpoints (games.js), set up below

function loadState() {
  const data = JSON.parse(fs.readFileSync(DATA_FILE, 'utf8'));
  state = {
    users: (data.users || []).map((u) => ({
      ...u,
      balance: Number(u.balance) || 0,
      loggedIn: false,
      lastDeviceId: null,
      lastUserDevice: null,
      token: null,
      currentGameId: null,
      lastActivityAt: null,
    })),
    games: (data.games || []).slice().sort((a, b) => a.gameIndex - b.gameIndex),
    receivables: [],
    firebase: data.firebase || {},
  };
  if (games) games.reset(state);
}

function newId() {
  return crypto.randomBytes(12).toString('hex'); // 24 hex digits, like the real ids
}

function money(x) {
  return Math.round(x * 100) / 100;
}

function findUserById(id) {
  if (id === undefined || id === null) return null;
  return state.users.find((u) => u._id === String(id)) || null;
}

function findUserByIdOrName(key) {
  if (key === undefined || key === null) return null;
  const k = String(key).trim();
  return state.users.find((u) => u._id === k) || state.users.find((u) => u.username === k) || null;
}

function approvedGamesFor(user) {
  const list = Array.isArray(user.approvedGames) ? user.approvedGames : null;
  return state.games
    .filter((g) => !list || list.includes(g.gameId) || list.includes(g.gameName))
    .map((g) => ({ _id: g._id, gameIndex: g.gameIndex, gameName: g.gameName, nodigit: g.nodigit, gameId: g.gameId }));
}

// A request that names a game and a known user records "this user is now using that game".
// The user may be named by userId, id or adminId (some callers send user_id as adminId).
function trackActivity(query, body) {
  const src = [query, body && typeof body === 'object' && !Array.isArray(body) ? body : {}];
  for (const s of src) {
    if (!s.gameId) continue;
    for (const s2 of src) {
      const user = findUserById(s2.userId) || findUserById(s2.id) || findUserById(s2.adminId);
      if (user) {
        user.currentGameId = String(s.gameId);
        user.lastActivityAt = new Date().toISOString();
        return;
      }
    }
  }
}

// ---------------------------------------------------------------------------
// Handlers: each takes ctx {method, path, query, params, body, json, rawBody} and
// returns [status, jsonBody].
// ---------------------------------------------------------------------------

function login({ body }) {
  const user = state.users.find((u) => u.username === body.username);
  if (!user || user.password !== body.password) {
    return [401, { success: false, message: 'Invalid username or password' }];
  }
  user.loggedIn = true;
  user.lastDeviceId = body.deviceId === undefined ? null : String(body.deviceId);
  user.lastUserDevice = body.userDevice === undefined ? null : String(body.userDevice);
  user.token = crypto.randomBytes(24).toString('hex');
  return [200, {
    success: true,
    message: 'Login successful',
    token: user.token,
    _id: user._id,
    adminId: user.adminId,
    approvedGameList: approvedGamesFor(user),
  }];
}

function logout({ query }) {
  const user = findUserById(query.id);
  if (!user) return [404, { status: false, message: 'User not found' }];
  user.loggedIn = false;
  user.token = null;
  return [200, { status: true, message: 'Logged out' }];
}

function getBalance({ query }) {
  const user = findUserById(query.id);
  if (!user) return [404, { success: false, message: 'User not found' }];
  return [200, { balance: user.balance }];
}

function transfer({ body }) {
  const sender = findUserById(body.id);
  if (!sender) return [404, { error: 'Sender not found' }];
  if (sender.password !== body.password) return [400, { error: 'Invalid password' }];
  const text = body.amount === undefined || body.amount === null ? '' : String(body.amount).trim();
  const amount = Number(text);
  if (text === '' || !Number.isFinite(amount) || amount <= 0) return [400, { error: 'Invalid amount' }];
  const receiver = findUserByIdOrName(body.receiverId);
  if (!receiver) return [404, { error: 'Receiver not found' }];
  if (receiver === sender) return [400, { error: 'Cannot transfer to yourself' }];
  if (amount > sender.balance) return [400, { error: 'Insufficient balance' }];

  sender.balance = money(sender.balance - amount);
  state.receivables.push({
    _id: newId(),
    userId: { _id: sender._id, username: sender.username },
    receiverId: receiver._id,
    amount: money(amount),
    status: 'pending',
    createdAt: new Date().toISOString(),
  });
  return [200, { success: true, message: 'Transfer successful' }];
}

function receivables({ query }) {
  const user = findUserById(query.id);
  if (!user) return [404, { success: false, message: 'User not found' }];
  const data = state.receivables.filter((r) => r.receiverId === user._id && r.status === 'pending');
  return [200, { success: true, data }];
}

function receive({ body }) {
  const user = findUserById(body.id);
  if (!user) return [404, { success: false, message: 'User not found' }];
  if (!Array.isArray(body.receiveData)) return [400, { success: false, message: 'receiveData must be a list of ids' }];
  const ids = body.receiveData.map(String);
  const taken = state.receivables.filter(
    (r) => ids.includes(r._id) && r.receiverId === user._id && r.status === 'pending');
  if (taken.length === 0) return [404, { success: false, message: 'No matching pending receivables' }];
  let total = 0;
  for (const r of taken) {
    r.status = 'received';
    r.receivedAt = new Date().toISOString();
    total += r.amount;
  }
  user.balance = money(user.balance + total);
  return [200, { success: true, message: 'Points received', count: taken.length, amount: money(total) }];
}

function activePlayers({ query }) {
  const gameId = query.gameId === undefined ? '' : String(query.gameId);
  const counts = state.users.filter((u) => u.loggedIn && u.currentGameId === gameId).length;
  return [200, { success: true, gameId, counts }];
}

// --- the stand-in's own paths -------------------------------------------------

function standinPlaying({ body }) {
  const user = findUserByIdOrName(body.userId);
  if (!user) return [404, { success: false, message: 'User not found' }];
  if (!body.gameId) return [400, { success: false, message: 'gameId is required' }];
  user.currentGameId = String(body.gameId);
  user.lastActivityAt = new Date().toISOString();
  return [200, { success: true, userId: user._id, gameId: user.currentGameId }];
}

function standinState() {
  return [200, state];
}

function standinReset() {
  loadState();
  return [200, { success: true, message: 'State reloaded from data.json' }];
}

// Firebase Realtime Database stand-in: a JSON tree addressed by slash-separated paths.
function firebaseKeys(p) {
  return p.split('/').filter((k) => k !== '').map(decodeURIComponent);
}

function firebaseGet({ params }) {
  let node = state.firebase;
  for (const k of firebaseKeys(params.rest)) {
    if (node === null || typeof node !== 'object' || !(k in node)) return [200, null];
    node = node[k];
  }
  return [200, node === undefined ? null : node];
}

function firebaseSet({ params, rawBody, json: body }) {
  if (rawBody.trim() === '') return [400, { success: false, message: 'A JSON body is required' }];
  const keys = firebaseKeys(params.rest);
  if (keys.length === 0) {
    state.firebase = body;
    return [200, body];
  }
  let node = state.firebase;
  for (const k of keys.slice(0, -1)) {
    if (node[k] === null || typeof node[k] !== 'object') node[k] = {};
    node = node[k];
  }
  node[keys[keys.length - 1]] = body;
  return [200, body];
}

// ---------------------------------------------------------------------------
// Route table. Game endpoints (/api/app/gettimer, createbet, ...) are added here.
// ---------------------------------------------------------------------------

const routes = {
  'POST /api/app/login': login,
  'GET /api/app/logout': logout,
  'GET /api/app/getBalance': getBalance,
  'POST /api/app/transfer': transfer,
  'GET /api/app/receivables': receivables,
  'POST /api/app/receive': receive,
  'GET /api/app/active-players': activePlayers,

  'POST /standin/playing': standinPlaying,
  'GET /standin/state': standinState,
  'POST /standin/reset': standinReset,
};

// The game endpoints live in games.js, which gets the shared state and helpers; its reset()
// builds the games' rounds and tickets each time the state is loaded.
if (fs.existsSync(path.join(__dirname, 'games.js'))) {
  games = require('./games.js')({
    state: () => state, newId, money, findUserById, findUserByIdOrName, approvedGamesFor,
  });
  Object.assign(routes, games.routes);
}

// Paths matched by prefix; the rest of the path is passed as params.rest.
const prefixRoutes = [
  { method: 'GET', prefix: '/standin/firebase', handler: firebaseGet },
  { method: 'PUT', prefix: '/standin/firebase', handler: firebaseSet },
  { method: 'POST', prefix: '/standin/firebase', handler: firebaseSet },
];

function findRoute(method, pathname) {
  const exact = routes[method + ' ' + pathname];
  if (exact) return { handler: exact, params: {} };
  for (const r of prefixRoutes) {
    if (r.method === method && (pathname === r.prefix || pathname.startsWith(r.prefix + '/'))) {
      return { handler: r.handler, params: { rest: pathname.slice(r.prefix.length) } };
    }
  }
  const knownPath = Object.keys(routes).some((k) => k.split(' ')[1] === pathname) ||
    prefixRoutes.some((r) => pathname === r.prefix || pathname.startsWith(r.prefix + '/'));
  return { handler: null, knownPath };
}

// ---------------------------------------------------------------------------
// HTTP plumbing
// ---------------------------------------------------------------------------

function send(res, status, body) {
  const text = JSON.stringify(body === undefined ? null : body);
  res.writeHead(status, { 'Content-Type': 'application/json; charset=utf-8', 'Content-Length': Buffer.byteLength(text) });
  res.end(text);
}

function readBody(req) {
  return new Promise((resolve, reject) => {
    const chunks = [];
    req.on('data', (c) => chunks.push(c));
    req.on('end', () => resolve(Buffer.concat(chunks).toString('utf8')));
    req.on('error', reject);
  });
}

async function handleRequest(req, res) {
  const started = Date.now();
  res.on('finish', () => {
    console.log(`${new Date().toISOString()} ${req.method} ${req.url} -> ${res.statusCode} (${Date.now() - started} ms)`);
  });

  try {
    const url = new URL(req.url, 'http://' + HOST);
    const query = Object.fromEntries(url.searchParams);
    const rawBody = await readBody(req);
    let body = {};
    const contentType = String(req.headers['content-type'] || '');
    if (contentType.startsWith('application/x-www-form-urlencoded')) {
      body = Object.fromEntries(new URLSearchParams(rawBody)); // WWWForm posts (cancelticket)
    } else if (rawBody.trim() !== '') {
      try {
        body = JSON.parse(rawBody);
      } catch (e) {
        return send(res, 400, { success: false, message: 'Invalid JSON body' });
      }
    }

    if (url.pathname.startsWith('/api/')) trackActivity(query, body);

    const route = findRoute(req.method, url.pathname);
    if (!route.handler) {
      return route.knownPath
        ? send(res, 405, { success: false, message: 'Method not allowed' })
        : send(res, 404, { success: false, message: 'Not found' });
    }

    const safeBody = body !== null && typeof body === 'object' && !Array.isArray(body) ? body : {};
    const [status, out] = route.handler({
      method: req.method, path: url.pathname, query, params: route.params,
      body: safeBody, // the JSON body when it is an object, else {}
      json: body, // the parsed JSON body as sent (any JSON value)
      rawBody,
    });
    send(res, status, out);
  } catch (e) {
    console.error(e);
    send(res, 500, { success: false, message: 'Internal error: ' + e.message });
  }
}

// ---------------------------------------------------------------------------
// Socket.IO: the device check (SocketIOManager.cs)
// ---------------------------------------------------------------------------

function attachSocket(server) {
  const io = new Server(server, { transports: ['polling', 'websocket'] });

  io.on('connection', (socket) => {
    const queryUserId = socket.handshake.query.userId;
    console.log(`${new Date().toISOString()} SOCKET connect ${socket.id} userId=${queryUserId}`);

    socket.on('checkStatus', (arg) => {
      let payload = arg;
      if (typeof payload === 'string') {
        try { payload = JSON.parse(payload); } catch (e) { payload = {}; }
      }
      if (payload === null || typeof payload !== 'object') payload = {};
      const userId = payload.userId || queryUserId;
      const user = findUserById(userId);
      const reply = user
        ? { isLoggedIn: user.loggedIn, deviceId: user.lastDeviceId, error: '' }
        : { isLoggedIn: false, deviceId: null, error: 'User not found' };
      console.log(`${new Date().toISOString()} SOCKET checkStatus ${socket.id} userId=${userId} -> ${JSON.stringify(reply)}`);
      socket.emit('statusResponse', reply);
    });

    socket.on('disconnect', (reason) => {
      console.log(`${new Date().toISOString()} SOCKET disconnect ${socket.id} (${reason})`);
    });
  });
  return io;
}

// ---------------------------------------------------------------------------

loadState();
const server = http.createServer(handleRequest);
attachSocket(server);
server.listen(PORT, HOST, () => {
  console.log(`Game server stand-in listening on http://${HOST}:${PORT} (${state.users.length} users, ${state.games.length} games)`);
});
