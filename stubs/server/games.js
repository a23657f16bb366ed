// Stand-in for the game server's game endpoints: the rounds, draws, tickets, claims, history and
// reports of the 17 games, answered in the shapes that each game's C# code parses. Loaded by
// server.js, which passes its state and helpers; the game state lives in that same state object
// (state.draws, state.tickets) and is rebuilt by reset() whenever the state is reloaded.
'use strict';

// A round's result is declared this long before the round ends: from then on bets are refused,
// winresult/tempwinamount/getdrawbalance answer with it and its winning tickets can be claimed.
// The games ask for the result 2 to 4 s before their timer reaches zero, and VALNEVAN still sends
// a pending bet at 10 s, so the window lies between the two.
const DECLARE_SECONDS = 8;
// POST /standin/endround leaves this much of the current round (enough for a game that re-reads
// the timer to pass its 4 s result fetch before the draw).
const ENDROUND_SECONDS = 6;
const PAST_ROUNDS = 30; // drawn rounds made up at reset, so that result strips have rows
const AHEAD_ROUNDS = 24; // rounds kept scheduled after the current one (advance draws pick from them)

// Ticket status codes, as the games' ticket lists read them (0 Upcoming, 1 settled, 3 Canceled);
// a claimed ticket is settled, its statusName says "Claimed".
const STATUS = { UPCOMING: 0, SETTLED: 1, CANCELLED: 3 };

// ---------------------------------------------------------------------------------------------
// Time formats
// ---------------------------------------------------------------------------------------------

const pad = (n, w = 2) => String(n).padStart(w, '0');
const ymd = (ms) => { const d = new Date(ms); return `${d.getFullYear()}-${pad(d.getMonth() + 1)}-${pad(d.getDate())}`; };
const hms = (ms) => { const d = new Date(ms); return `${pad(d.getHours())}:${pad(d.getMinutes())}:${pad(d.getSeconds())}`; };
const hms12 = (ms) => { const d = new Date(ms); return `${pad(d.getHours() % 12 || 12)}:${pad(d.getMinutes())}:${pad(d.getSeconds())}`; };
const ampm = (ms) => (new Date(ms).getHours() < 12 ? 'AM' : 'PM');
const dateTime = (ms) => `${ymd(ms)} ${hms(ms)}`;
const drawTime = (ms) => `${hms12(ms)} ${ampm(ms)}`;
const usDateTime = (ms) => { const d = new Date(ms); return `${pad(d.getMonth() + 1)}/${pad(d.getDate())}/${d.getFullYear()} ${d.getHours() % 12 || 12}:${pad(d.getMinutes())}:${pad(d.getSeconds())} ${ampm(ms)}`; };
const mmss = (s) => `${pad(Math.floor(s / 60))}:${pad(s % 60)}`;

function localMidnight(ms) {
  const d = new Date(ms);
  d.setHours(0, 0, 0, 0);
  return d.getTime();
}

// "yyyy-MM-dd" → the local day's start in ms, or null.
function parseDay(text) {
  const m = /^(\d{4})-(\d{1,2})-(\d{1,2})$/.exec(String(text || '').trim());
  if (!m) return null;
  return new Date(Number(m[1]), Number(m[2]) - 1, Number(m[3])).getTime();
}

// ---------------------------------------------------------------------------------------------

module.exports = function games(shared) {
  const { newId, money, findUserById } = shared;
  const st = () => shared.state();

  // ----------------------------------------------------------------- games, rounds and results

  function gameById(id) {
    if (id === undefined || id === null || id === '') return null;
    const k = String(id);
    return st().games.find((g) => g.gameId === k) || null;
  }

  function gameByIdOrName(key) {
    if (key === undefined || key === null || key === '') return null;
    const k = String(key);
    return gameById(k) || st().games.find((g) => g.gameName === k) || null;
  }

  const lengthMs = (g) => Math.max(60, Number(g.round && g.round.lengthSeconds) || 60) * 1000;
  const multiplier = (g) => Number(g.multiplier) || 0;

  function pickWeighted(weights) {
    const entries = Object.entries(weights || { 1: 1 });
    let total = 0;
    for (const [, w] of entries) total += Number(w) || 0;
    let x = Math.random() * total;
    for (const [v, w] of entries) {
      x -= Number(w) || 0;
      if (x < 0) return Number(v);
    }
    return Number(entries[entries.length - 1][0]);
  }

  function newRound(g, start, end) {
    const live = st().draws[g.gameId];
    const outcomes = g.outcomes;
    const r = {
      _id: newId(),
      gameId: g.gameId,
      no: ++live.seq,
      start,
      end,
      drawno: outcomes[Math.floor(Math.random() * outcomes.length)],
      booster: pickWeighted(g.boosters),
      randomvalue: Math.floor(Math.random() * 100),
      drawn: false,
    };
    live.byId[r._id] = r;
    return r;
  }

  // Rounds follow each other without gaps; the first one ends on the clock, at a whole multiple
  // of the round length since local midnight. So that a bet made just after a reset is never
  // refused, a first round with less than half a round left runs on to the next such time.
  function initGame(g) {
    const live = { seq: 0, past: [], ahead: [], byId: {} };
    st().draws[g.gameId] = live;
    const L = lengthMs(g);
    const now = Date.now();
    const mid = localMidnight(now);
    let end = mid + Math.ceil((now - mid + 1) / L) * L;
    const start = end - L;
    if (end - now < L / 2) end += L;
    for (let k = PAST_ROUNDS; k >= 1; k--) {
      const r = newRound(g, start - k * L, start - (k - 1) * L);
      r.drawn = true;
      live.past.push(r);
    }
    live.ahead.push(newRound(g, start, end));
    topUp(g);
  }

  function topUp(g) {
    const live = st().draws[g.gameId];
    const L = lengthMs(g);
    while (live.ahead.length < AHEAD_ROUNDS + 1) {
      const last = live.ahead[live.ahead.length - 1];
      live.ahead.push(newRound(g, last.end, last.end + L));
    }
  }

  // Draws every round whose end has passed and schedules the ones after it.
  function tick(g) {
    const live = st().draws[g.gameId];
    const now = Date.now();
    while (live.ahead[0].end <= now) {
      const r = live.ahead.shift();
      r.drawn = true;
      live.past.push(r);
      topUp(g);
    }
  }

  function current(g) {
    tick(g);
    return st().draws[g.gameId].ahead[0];
  }

  const isDeclared = (r) => r.drawn || Date.now() >= r.end - DECLARE_SECONDS * 1000;

  // The round whose result is the latest one given out: the current one in its last seconds,
  // else the last one drawn.
  function declaredRound(g) {
    const r = current(g);
    if (isDeclared(r)) return r;
    const past = st().draws[g.gameId].past;
    return past[past.length - 1];
  }

  const pastNewestFirst = (g) => { tick(g); return st().draws[g.gameId].past.slice().reverse(); };
  const roundById = (g, id) => st().draws[g.gameId].byId[id] || null;

  // ----------------------------------------------------------------- tickets

  function newTicketId() {
    const used = new Set(st().tickets.map((t) => t.ticketid));
    let id;
    do {
      id = String(Math.floor(Math.random() * 1e10)).padStart(10, '0');
    } while (used.has(id));
    return id;
  }

  const findTicket = (id) => (id === undefined || id === null ? null
    : st().tickets.find((t) => t.ticketid === String(id).trim()) || null);

  const ticketGame = (t) => gameById(t.gameId);
  const ticketRound = (t) => roundById(ticketGame(t), t.roundId);

  // What a ticket won: the sum of what its draw lines pay (base.linePays, or the game's own rule).
  function ticketWin(t) {
    if (t.status === STATUS.CANCELLED) return 0;
    const g = ticketGame(t);
    const r = ticketRound(t);
    if (!r || !isDeclared(r)) return 0;
    const a = adaptor(g);
    let win = 0;
    for (const d of t.draws) win += a.linePays(g, d, r);
    return money(win);
  }

  function ticketStatus(t) {
    if (t.status === STATUS.CANCELLED) return STATUS.CANCELLED;
    return isDeclared(ticketRound(t)) ? STATUS.SETTLED : STATUS.UPCOMING;
  }

  function statusName(t) {
    switch (ticketStatus(t)) {
      case STATUS.CANCELLED: return 'Cancelled';
      case STATUS.SETTLED: return t.claimed ? 'Claimed' : (ticketWin(t) > 0 ? 'Won' : 'Lost');
      default: return 'Upcoming';
    }
  }

  // A user's tickets (of one game), in the order they were made.
  function userTickets(user, g) {
    return st().tickets.filter((t) => t.userId === user._id && (!g || t.gameId === g.gameId));
  }

  // Pays a winning ticket into its owner's balance.
  function pay(t, via) {
    const win = ticketWin(t);
    const user = findUserById(t.userId);
    t.claimed = true;
    t.claimedAt = Date.now();
    t.claimedVia = via;
    t.wonpoints = win;
    user.balance = money(user.balance + win);
    return win;
  }

  const claimable = (t) => t.status !== STATUS.CANCELLED && !t.claimed && isDeclared(ticketRound(t)) && ticketWin(t) > 0;

  // Tickets made on local days [from, to] (yyyy-MM-dd; a missing end is the start day).
  function inDays(tickets, startDate, endDate) {
    const from = parseDay(startDate);
    const to = parseDay(endDate) === null ? from : parseDay(endDate);
    return tickets.filter((t) => (from === null || t.createdAt >= from) &&
      (to === null || t.createdAt < new Date(to).setDate(new Date(to).getDate() + 1)));
  }

  // ----------------------------------------------------------------- default shapes

  // One round as the result lists and winresult give it.
  function drawItem(g, r) {
    return {
      _id: r._id,
      drawno: adaptor(g).resultText(g, r),
      booster: r.booster,
      randomvalue: r.randomvalue,
      color: '',
      joker: '',
      type: '',
      timeopen: hms12(r.end),
      timeclose: ampm(r.end),
      date: dateTime(r.end),
    };
  }

  const base = {
    // A round's result as the game reads it.
    resultText: (g, r) => r.drawno,
    // What endround's drawno names: the result as resultText writes it or as the outcome set does.
    resultKey: (g, text) => text,
    validDrawno: (g, drawno) => g.outcomes.includes(drawno),
    // A draw line pays its stake times the game's multiplier times the round's booster when its
    // number is the result.
    linePays: (g, d, r) => (d.drawno === r.drawno ? d.drawtotal * multiplier(g) * r.booster : 0),
    // gettimer's "time": whole seconds left, rounded up so that a game's countdown never reaches
    // zero before the server's round has ended.
    timerTime: (g, secondsLeft) => String(secondsLeft),
    // gamehistory's tickettime; the games take the text before its first space as the date.
    historyTicketTime: (t) => dateTime(t.createdAt),
    cancelRefusedStatus: 200, // the InfoPanels read {success:false, message} from a 200
  };

  // Digit games: a bet on 1, 2 or 3 digits pays by its length (multiplier {"1": .., "3": ..}).
  const byLength = (g, d) => Number((g.multiplier || {})[String(d.drawno.length)]) || 0;
  const ank = (panel) => String([...panel].reduce((n, c) => n + Number(c), 0) % 10);

  // Per game: only where its code reads a call in another shape than the common one.
  const adaptors = {
    // Timer as "mm:ss"; results "d-d-d"; bets on the last digit, the last two or all three.
    FunTripleChance: {
      timerTime: (g, secondsLeft) => mmss(secondsLeft),
      timerExtra: () => ({ type: 'minutes' }),
      resultText: (g, r) => r.drawno.split('').join('-'),
      resultKey: (g, text) => text.replace(/-/g, ''),
      validDrawno: (g, drawno) => /^\d{1,3}$/.test(drawno),
      linePays: (g, d, r) => (r.drawno.endsWith(d.drawno) ? d.drawtotal * byLength(g, d) * r.booster : 0),
    },
    // Timer as "mm:ss"; the result is a panel and its digit sum's last digit, "128-1"; bets on a
    // panel (three digits) or on that single digit.
    AlleLio: {
      timerTime: (g, secondsLeft) => mmss(secondsLeft),
      timerExtra: () => ({ type: 'minutes' }),
      resultText: (g, r) => `${r.drawno}-${ank(r.drawno)}`,
      resultKey: (g, text) => text.split('-')[0],
      validDrawno: (g, drawno) => /^\d$/.test(drawno) || g.outcomes.includes(drawno),
      linePays: (g, d, r) => ((d.drawno.length === 1 ? d.drawno === ank(r.drawno) : d.drawno === r.drawno)
        ? d.drawtotal * byLength(g, d) * r.booster : 0),
    },
    // TimeSpan "mm\:ss".
    BraleTra: { timerTime: (g, secondsLeft) => mmss(secondsLeft), timerExtra: () => ({ type: 'minutes' }) },
    // format "minutes" with "m:s"; otherwise seconds as a number.
    DusKaDum: {
      timerTime: (g, secondsLeft) => `${Math.floor(secondsLeft / 60)}:${pad(secondsLeft % 60)}`,
      timerExtra: () => ({ type: 'minutes', format: 'minutes' }),
    },
    // GameHistoryData splits tickettime on spaces and wants "date time AM/PM" (three parts).
    FenroNo: { historyTicketTime: (t) => usDateTime(t.createdAt) },
    // UIManager's "cancel last ticket" shows success for any 2xx and "Ticket Already Expired"
    // for any other status.
    PingPong2: { cancelRefusedStatus: 400 },
  };

  function adaptor(g) {
    return Object.assign({}, base, (g && adaptors[g.gameName]) || {});
  }

  function ticketView(t) {
    const r = ticketRound(t);
    return {
      ticketid: t.ticketid,
      gameId: t.gameId,
      playpoints: t.playpoints,
      drawtime: drawTime(r.end),
      ticketTime: dateTime(t.createdAt),
      drawid: r._id,
    };
  }

  // ----------------------------------------------------------------- helpers for handlers

  const ok = (body) => [200, body];
  const fail = (message, extra) => [200, Object.assign({ success: false, message }, extra || {})];
  const noGame = () => [404, { success: false, message: 'Game not found' }];
  const noUser = () => [404, { success: false, message: 'User not found' }];

  const secondsLeft = (r) => Math.max(0, Math.ceil((r.end - Date.now()) / 1000));
  const toNumber = (x) => (typeof x === 'number' ? x : Number(String(x === undefined || x === null ? '' : x).trim()));

  // ----------------------------------------------------------------- handlers

  function gettimer({ query }) {
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const r = current(g);
    const a = adaptor(g);
    return ok(Object.assign({
      success: true,
      time: a.timerTime(g, secondsLeft(r)),
      totalTimer: lengthMs(g) / 1000,
      gameId: g.gameId,
      type: 'seconds',
      drawid: r._id,
    }, a.timerExtra ? a.timerExtra(g, r) : {}));
  }

  function lastresults({ query }) {
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const limit = Math.max(1, Math.min(500, parseInt(query.limit, 10) || 10));
    return ok({ success: true, data: pastNewestFirst(g).slice(0, limit).map((r) => drawItem(g, r)) });
  }

  function winresult({ query }) {
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const r = declaredRound(g);
    return ok({ success: true, data: [drawItem(g, r)] });
  }

  function nextdraw({ query }) {
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const r = current(g);
    return ok({ success: true, data: [{ _id: r._id, timeopen: hms12(r.end), timeclose: ampm(r.end), date: ymd(r.end) }] });
  }

  // A bet on a round: the stake is the sum of the draw lines' drawtotal (to the cent), taken from
  // the balance; the ticket keeps the lines as sent (a split bet's shares may have more decimals).
  function placeBet(g, user, rawDraws, round) {
    const a = adaptor(g);
    if (!Array.isArray(rawDraws) || rawDraws.length === 0) return { error: 'No bets in the request' };
    const draws = [];
    for (const d of rawDraws) {
      if (!d || typeof d !== 'object') return { error: 'Invalid bet line' };
      const drawno = d.drawno === undefined || d.drawno === null ? '' : String(d.drawno).trim();
      const total = toNumber(d.drawtotal);
      const qty = d.drawqty !== undefined ? toNumber(d.drawqty) : toNumber(d.qty);
      if (!a.validDrawno(g, drawno)) return { error: `Invalid draw number: ${drawno}` };
      if (!Number.isFinite(total) || total <= 0) return { error: `Invalid amount for ${drawno}` };
      draws.push({ drawno, drawqty: Number.isFinite(qty) ? qty : 1, drawtotal: total, label: d.label === undefined ? '' : String(d.label) });
    }
    const stake = money(draws.reduce((s, d) => s + d.drawtotal, 0));
    if (stake > user.balance) return { error: 'Insufficient balance' };
    if (isDeclared(round) || round.drawn) return { error: 'Betting is closed for this draw' };
    user.balance = money(user.balance - stake);
    const t = {
      ticketid: newTicketId(),
      userId: user._id,
      adminId: user.adminId,
      gameId: g.gameId,
      roundId: round._id,
      draws,
      playpoints: stake,
      createdAt: Date.now(),
      status: STATUS.UPCOMING,
      claimed: false,
    };
    st().tickets.push(t);
    return { ticket: t };
  }

  function createbet({ body }) {
    const g = gameById(body.gameId);
    if (!g) return noGame();
    const user = findUserById(body.userId);
    if (!user) return noUser();
    const res = placeBet(g, user, body.draws, current(g));
    if (res.error) return fail(res.error);
    // ticketData is an object here (the games index it with ["ticketid"]).
    return ok({ success: true, message: 'Bet placed successfully', ticketData: ticketView(res.ticket), balance: user.balance });
  }

  function printticket({ query }) {
    const t = findTicket(query.ticketid);
    if (!t) return fail('Ticket not found');
    return ok({
      success: true,
      ticketData: [ticketView(t)],
      drawData: t.draws.map((d) => ({ drawno: d.drawno, drawqty: d.drawqty, drawtotal: d.drawtotal, label: d.label })),
    });
  }

  function ticketdetails({ query }) {
    const t = findTicket(query.ticketId || query.ticketid);
    if (!t) return fail('Ticket not found');
    const r = ticketRound(t);
    const declared = isDeclared(r);
    return ok({
      success: true,
      message: 'Ticket details',
      data: {
        ticketId: t.ticketid,
        gameId: t.gameId,
        playPoints: t.playpoints,
        winPoints: ticketWin(t),
        drawno: declared ? adaptor(ticketGame(t)).resultText(ticketGame(t), r) : '',
        booster: declared ? r.booster : 0,
        status: ticketStatus(t),
        statusName: statusName(t),
        drawtime: drawTime(r.end),
      },
    });
  }

  // Why a ticket can't be claimed, as the claim popup shows it; null when it can.
  function claimRefusal(t, user) {
    if (!t || t.userId !== user._id) return 'Invalid ticket id';
    if (t.status === STATUS.CANCELLED) return 'This ticket was cancelled';
    if (!isDeclared(ticketRound(t))) return 'Result not declared yet for this ticket';
    if (t.claimed) return 'Ticket already claimed';
    if (ticketWin(t) <= 0) return 'Better luck next time! This ticket did not win';
    return null;
  }

  function claim({ body }) {
    const user = findUserById(body.id);
    if (!user) return fail('User not found');
    const t = findTicket(body.ticketid);
    const refusal = claimRefusal(t, user);
    if (refusal) return fail(refusal);
    const win = pay(t, 'claim');
    const g = ticketGame(t);
    const r = ticketRound(t);
    return ok({
      success: true,
      message: `Congratulations! You won ${win} points`,
      // DusKaDum's win popup reads this
      updated: { ticketid: t.ticketid, luckynumber: adaptor(g).resultText(g, r), wonpoints: win, drawtime: drawTime(r.end), newBalance: user.balance },
    });
  }

  function allclaimbet({ body }) {
    const user = findUserById(body.userId);
    if (!user) return fail('User not found', { totalWinAmount: 0, claimDetails: [] });
    const g = gameById(body.gameId);
    if (!g) return fail('Game not found', { totalWinAmount: 0, claimDetails: [] });
    const list = userTickets(user, g).filter(claimable);
    if (list.length === 0) return fail('No winning tickets to claim', { totalWinAmount: 0, claimDetails: [] });
    let total = 0;
    const claimDetails = list.map((t) => {
      const win = pay(t, 'allclaim');
      total += win;
      const r = ticketRound(t);
      return { ticketid: t.ticketid, luckynumber: adaptor(g).resultText(g, r), wonpoints: Math.round(win), drawtime: drawTime(r.end) };
    });
    return ok({
      success: true,
      message: `${list.length} ticket(s) claimed, ${money(total)} points added`,
      totalWinAmount: Math.round(total),
      claimDetails,
      balance: user.balance,
    });
  }

  function cancelRefusal(t, user) {
    if (!t || t.userId !== user._id) return 'Invalid ticket id';
    if (t.status === STATUS.CANCELLED) return 'Ticket already cancelled';
    if (isDeclared(ticketRound(t))) return 'Ticket cannot be cancelled after the draw';
    return null;
  }

  function cancelticket({ body }) {
    const user = findUserById(body.id || body.userId);
    if (!user) return fail('User not found');
    const t = findTicket(body.ticketid || body.ticketId);
    const refusal = cancelRefusal(t, user);
    if (refusal) return [t ? adaptor(ticketGame(t)).cancelRefusedStatus : 200, { success: false, message: refusal }];
    t.status = STATUS.CANCELLED;
    t.cancelledAt = Date.now();
    user.balance = money(user.balance + t.playpoints);
    return ok({ success: true, message: 'Ticket cancelled successfully', refund: t.playpoints, balance: user.balance });
  }

  function historyItem(t) {
    const g = ticketGame(t);
    const r = ticketRound(t);
    const a = adaptor(g);
    const declared = isDeclared(r) && t.status !== STATUS.CANCELLED;
    return {
      ticketId: t.ticketid,
      gameId: t.gameId,
      played: Math.round(t.playpoints),
      won: Math.round(ticketWin(t)),
      end: r.drawn ? 1 : 0,
      status: ticketStatus(t),
      statusName: statusName(t),
      result: declared ? a.resultText(g, r) : '',
      drawtime: drawTime(r.end),
      tickettime: a.historyTicketTime(t),
    };
  }

  function gamehistory({ query }) {
    const user = findUserById(query.id);
    if (!user) return fail('User not found', { data: [] });
    const g = gameById(query.gameId);
    if (!g) return fail('Game not found', { data: [] });
    const limit = Math.max(1, Math.min(1000, parseInt(query.limit, 10) || 10));
    const list = inDays(userTickets(user, g), query.startDate, query.endDate)
      .reverse().slice(0, limit);
    return ok({ success: true, message: list.length ? 'Game history' : 'No tickets found', data: list.map(historyItem) });
  }

  // The account report of one user and game over a date range; cancelled tickets don't count.
  function report(user, tickets) {
    const live = tickets.filter((t) => t.status !== STATUS.CANCELLED);
    const play = money(live.reduce((s, t) => s + t.playpoints, 0));
    const win = money(live.reduce((s, t) => s + ticketWin(t), 0));
    const claimed = money(live.filter((t) => t.claimed).reduce((s, t) => s + ticketWin(t), 0));
    const commission = money(play * (Number(user.commissionPercent) || 0) / 100);
    return {
      userId: user._id,
      name: user.username,
      playpoints: Math.round(play),
      winpoints: Math.round(win),
      claim: Math.round(claimed),
      unclaim: Math.round(win - claimed),
      net: Math.round(play - win),
      commission: Math.round(commission),
      ntp: Math.round(play - win - commission),
      totalTickets: live.length,
    };
  }

  function accounts({ query }) {
    const user = findUserById(query.id);
    if (!user) return fail('User not found');
    const g = gameById(query.gameId);
    if (!g) return fail('Game not found');
    const data = Object.assign({ startDate: query.startDate || '', endDate: query.endDate || query.startDate || '' },
      report(user, inDays(userTickets(user, g), query.startDate, query.endDate)), { servertime: dateTime(Date.now()) });
    return ok({ success: true, message: 'Account report', data });
  }

  // The user's bets on the current round: the quantities sent, summed per number (the games put
  // sumDrawQty back on the board as the stake).
  function previousbets({ query }) {
    const user = findUserById(query.userId);
    if (!user) return fail('User not found', { data: [] });
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const r = current(g);
    const sums = new Map();
    for (const t of userTickets(user, g)) {
      if (t.roundId !== r._id || t.status === STATUS.CANCELLED) continue;
      for (const d of t.draws) sums.set(d.drawno, (sums.get(d.drawno) || 0) + d.drawqty);
    }
    return ok({ success: true, data: [...sums].map(([drawno, sum]) => ({ drawno, sumDrawQty: Math.round(sum) })) });
  }

  function getdrawbalance({ query }) {
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const r = declaredRound(g);
    return ok({ success: true, data: { _id: r._id, drawno: adaptor(g).resultText(g, r), booster: r.booster, timeopen: hms12(r.end), timeclose: ampm(r.end) } });
  }

  // tempwinamount: the user's winnings not yet taken in the latest declared round, and what was
  // played in it (the games ask just before their draw and on loading).
  function tempTickets(user, g) {
    const r = declaredRound(g);
    return userTickets(user, g).filter((t) => t.roundId === r._id && t.status !== STATUS.CANCELLED);
  }

  function tempwinamount({ query }) {
    const user = findUserById(query.id);
    if (!user) return fail('User not found');
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const list = tempTickets(user, g);
    const win = money(list.filter(claimable).reduce((s, t) => s + ticketWin(t), 0));
    const play = money(list.reduce((s, t) => s + t.playpoints, 0));
    return ok({ success: true, winamount: win, playamount: play, drawno: adaptor(g).resultText(g, declaredRound(g)) });
  }

  // Take: pays every win of the user in this game not yet collected, so that a Take pressed after
  // the next round was declared still pays.
  function claimtempamount({ query }) {
    const user = findUserById(query.id);
    if (!user) return fail('User not found');
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const list = userTickets(user, g).filter(claimable);
    if (list.length === 0) return fail('No win amount to claim');
    const total = money(list.reduce((s, t) => s + pay(t, 'take'), 0));
    return ok({ success: true, message: `${total} points added to your balance`, amount: total, balance: user.balance });
  }

  function checkdeviceid({ query }) {
    const user = findUserById(query.userId);
    if (!user) return ok({ status: false, deviceId: '', message: 'User not found' });
    return ok({ status: true, deviceId: user.lastDeviceId || '' });
  }

  // ----------------------------------------------------------------- calls of some games only

  // The current round's id, the timeid that createbetnew names (sic: "nextrdraw").
  function nextdrawnew({ query }) {
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const r = current(g);
    return ok({ success: true, nextrdraw: [{ _id: r._id, timeopen: hms12(r.end), timeclose: ampm(r.end), date: ymd(r.end) }] });
  }

  // A round that still takes bets: the current one (or the one named by id), or a later one.
  function openRound(g, id) {
    const r = id ? roundById(g, String(id)) : current(g);
    if (!r) return { error: 'Draw not found' };
    tick(g);
    if (r.drawn || isDeclared(r)) return { error: `The draw of ${drawTime(r.end)} is closed` };
    return { round: r };
  }

  // createbetnew: a bet on the round named by timeid; ticketData is an array here.
  function createbetnew({ body }) {
    const g = gameById(body.gameId);
    if (!g) return noGame();
    const user = findUserById(body.userId);
    if (!user) return noUser();
    const open = openRound(g, body.timeid);
    if (open.error) return fail(open.error);
    const res = placeBet(g, user, body.draws, open.round);
    if (res.error) return fail(res.error);
    return ok({ success: true, message: 'Bet placed successfully', ticketData: [ticketView(res.ticket)], balance: user.balance });
  }

  // createbetlottory: the same lines on each of the chosen draws, one ticket a draw; all or none.
  function createbetlottory({ body }) {
    const g = gameById(body.gameId);
    if (!g) return noGame();
    const user = findUserById(body.userId);
    if (!user) return noUser();
    const ids = Array.isArray(body.advanceDraws) && body.advanceDraws.length ? body.advanceDraws : [null];
    const rounds = [];
    for (const id of ids) {
      const open = openRound(g, id);
      if (open.error) return fail(open.error);
      if (!rounds.includes(open.round)) rounds.push(open.round);
    }
    const lines = Array.isArray(body.draws) ? body.draws : [];
    const stake = money(lines.reduce((n, d) => n + (Number(d && d.drawtotal) || 0), 0) * rounds.length);
    if (stake > user.balance) return fail('Insufficient balance');
    const tickets = [];
    for (const r of rounds) {
      const res = placeBet(g, user, lines, r);
      if (res.error) { // undo the tickets booked so far
        for (const t of tickets) user.balance = money(user.balance + t.playpoints);
        st().tickets = st().tickets.filter((t) => !tickets.includes(t));
        return fail(res.error);
      }
      tickets.push(res.ticket);
    }
    return ok({ success: true, message: `${tickets.length} ticket(s) booked`, ticketData: tickets.map(ticketView), balance: user.balance });
  }

  // The draws a bet can be booked on: the current one and those after it (timestatus 0 = open).
  function advancedraws({ query }) {
    const g = gameById(query.gameId);
    if (!g) return noGame();
    tick(g);
    const draws = st().draws[g.gameId].ahead.map((r) => ({
      _id: r._id, timeopen: hms12(r.end), timeclose: ampm(r.end), date: ymd(r.end), timestatus: isDeclared(r) ? 1 : 0,
    }));
    return ok({ success: true, message: 'Advance draws', draws });
  }

  // BraleTra's and DusKaDum's draw labels: "currentdraw" is the last one held, "nextdraw" the one
  // taking bets (DusKaDum shows gamenextdraw as its current draw). A declared round, which the
  // games ask about 2 s before it ends, is held and takes no bets.
  function gamecurrentdraw({ query }) {
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const r = declaredRound(g);
    return ok({ success: true, currentdraw: { _id: r._id, timeopen: hms12(r.end), timeclose: ampm(r.end), drawno: adaptor(g).resultText(g, r) } });
  }

  function gamenextdraw({ query }) {
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const r = isDeclared(current(g)) ? st().draws[g.gameId].ahead[1] : current(g);
    return ok({ success: true, nextdraw: { _id: r._id, timeopen: hms12(r.end), timeclose: ampm(r.end) } });
  }

  // BraleTra's result grid: a list of lists, one list per hour, each row with its date.
  function gridresults({ query }) {
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const limit = Math.max(1, Math.min(500, parseInt(query.limit, 10) || 50));
    const rows = pastNewestFirst(g).slice(0, limit).reverse();
    const groups = [];
    let key = null;
    for (const r of rows) {
      const k = `${ymd(r.end)} ${new Date(r.end).getHours()}`;
      if (k !== key) { groups.push([]); key = k; }
      groups[groups.length - 1].push(drawItem(g, r));
    }
    return ok({ success: true, data: groups });
  }

  // The results held on one local day (yyyy-MM-dd), newest first.
  function resultsOn(g, date) {
    const day = parseDay(date) === null ? localMidnight(Date.now()) : parseDay(date);
    const next = new Date(day).setDate(new Date(day).getDate() + 1);
    return pastNewestFirst(g).filter((r) => r.end >= day && r.end < next);
  }

  function gameresults({ query }) {
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const a = adaptor(g);
    const list = resultsOn(g, query.date).map((r) => ({
      timeopen: hms12(r.end), timeclose: ampm(r.end), generated_time: drawTime(r.end), drawno: a.resultText(g, r), booster: r.booster,
    }));
    return ok({ success: true, message: list.length ? 'Results' : 'No results for this date', ResultData: list });
  }

  // VALNEVAN's results of a day.
  function dayresults({ query }) {
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const list = resultsOn(g, query.date).map((r) => Object.assign(drawItem(g, r), { gameid: g.gameId, time: drawTime(r.end) }));
    return ok({ success: true, date: query.date || ymd(Date.now()), count: list.length, data: list });
  }

  // VALNEVAN's board of crossed tickets: today's results run in boards of data.json's
  // resultBoard; currentCount is how many of the running board are held, data those results,
  // oldest first.
  function declareresultcount({ query }) {
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const today = resultsOn(g, '').reverse();
    const board = Math.max(1, Number(g.resultBoard) || 12);
    const count = today.length % board;
    return ok({ success: true, currentCount: count, totalTodayResults: today.length, data: today.slice(today.length - count).map((r) => drawItem(g, r)) });
  }

  // The user's tickets of a game, newest first (BraleTra's and DusKaDum's cancel and reprint lists).
  function tickets({ query }) {
    const user = findUserById(query.id);
    if (!user) return fail('User not found', { data: [] });
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const limit = Math.max(1, Math.min(1000, parseInt(query.limit, 10) || 10));
    const list = userTickets(user, g).reverse().slice(0, limit).map((t) => {
      const r = ticketRound(t);
      return {
        ticketid: t.ticketid, date: dateTime(r.end), timeopen: hms12(r.end), timeclose: ampm(r.end),
        playpoints: t.playpoints, status: ticketStatus(t), statusName: statusName(t), winpoints: Math.round(ticketWin(t)),
      };
    });
    return ok({ success: true, message: list.length ? 'Tickets' : 'No tickets found', data: list });
  }

  // The account report day by day (BraleTra's and DusKaDum's account panels).
  function gamehistorybydatewise({ query }) {
    const user = findUserById(query.id);
    if (!user) return fail('User not found', { data: [] });
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const from = parseDay(query.startDate);
    const to = parseDay(query.endDate) === null ? from : parseDay(query.endDate);
    const data = [];
    if (from !== null) {
      for (let d = new Date(to); d.getTime() >= from && data.length < 366; d.setDate(d.getDate() - 1)) {
        const day = ymd(d.getTime());
        const rep = report(user, inDays(userTickets(user, g), day, day));
        if (rep.totalTickets === 0) continue;
        data.push({ date: day, userId: user._id, name: user.username, playpoints: rep.playpoints, winpoints: rep.winpoints, net: rep.net, totalTickets: rep.totalTickets });
      }
    }
    return ok({ success: true, message: data.length ? 'Day-wise history' : 'No tickets found', data });
  }

  // The user's bets on the current round per label (FunRoulette, VALNEVAN): data is an object
  // keyed by label, each a list of rows; resultDrawno once the round is declared.
  function getBetDataNew({ query }) {
    const user = findUserById(query.userId);
    if (!user) return fail('User not found');
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const r = current(g);
    const result = isDeclared(r) ? adaptor(g).resultText(g, r) : null;
    const data = {};
    for (const t of userTickets(user, g)) {
      if (t.roundId !== r._id || t.status === STATUS.CANCELLED) continue;
      for (const d of t.draws) {
        const label = d.label || d.drawno;
        if (!data[label]) data[label] = [{ sumDrawQty: 0, resultDrawno: result }];
        data[label][0].sumDrawQty += d.drawtotal;
      }
    }
    for (const rows of Object.values(data)) rows[0].sumDrawQty = money(rows[0].sumDrawQty);
    return ok({ success: true, data });
  }

  // The user's bets on the current round per number (AlleLio, FunTripleChance): _id is the bet's
  // number, matched to a button name.
  function getBetData({ query }) {
    const user = findUserById(query.userId);
    if (!user) return fail('User not found', { data: [] });
    const g = gameById(query.gameId);
    if (!g) return noGame();
    const r = current(g);
    const declared = isDeclared(r);
    const sums = new Map();
    for (const t of userTickets(user, g)) {
      if (t.roundId !== r._id || t.status === STATUS.CANCELLED) continue;
      for (const d of t.draws) sums.set(d.drawno, (sums.get(d.drawno) || 0) + d.drawtotal);
    }
    const data = [...sums].map(([drawno, sum]) => ({
      _id: drawno, sumDrawQty: Math.round(sum), resultDrawno: declared ? adaptor(g).resultText(g, r) : null, resultBooster: declared ? r.booster : 0,
    }));
    return ok({ success: true, data });
  }

  // ----------------------------------------------------------------- the stand-in's own paths

  // Ends a game's current round within a few seconds (seconds=N to choose; drawno/booster to
  // fix its result while it is not declared). The rounds after it move up by the same time.
  function standinEndround({ query, body }) {
    const src = Object.assign({}, query, body);
    const g = gameByIdOrName(src.gameId);
    if (!g) return noGame();
    const r = current(g);
    if (src.drawno !== undefined && src.drawno !== null && src.drawno !== '') {
      const drawno = adaptor(g).resultKey(g, String(src.drawno));
      if (!g.outcomes.includes(drawno)) return [400, { success: false, message: `drawno must be one of ${g.outcomes.join(',')}` }];
      r.drawno = drawno;
    }
    if (src.booster !== undefined && src.booster !== null && src.booster !== '') {
      const booster = Number(src.booster);
      if (!Object.keys(g.boosters || { 1: 1 }).map(Number).includes(booster)) {
        return [400, { success: false, message: `booster must be one of ${Object.keys(g.boosters || { 1: 1 }).join(',')}` }];
      }
      r.booster = booster;
    }
    const seconds = src.seconds === undefined || src.seconds === '' ? ENDROUND_SECONDS : Math.max(0, Number(src.seconds) || 0);
    const newEnd = Math.min(r.end, Date.now() + seconds * 1000);
    const delta = r.end - newEnd;
    for (const x of st().draws[g.gameId].ahead) {
      if (x !== r) x.start -= delta;
      x.end -= delta;
    }
    return ok({ success: true, gameId: g.gameId, roundId: r._id, drawno: adaptor(g).resultText(g, r), booster: r.booster, endsAt: new Date(r.end).toISOString(), secondsLeft: secondsLeft(r) });
  }

  // The current round of a game, its result included (for tests and runs).
  function standinRound({ query }) {
    const g = gameByIdOrName(query.gameId);
    if (!g) return noGame();
    const r = current(g);
    return ok({ success: true, gameId: g.gameId, roundId: r._id, no: r.no, drawno: adaptor(g).resultText(g, r), booster: r.booster, secondsLeft: secondsLeft(r), declared: isDeclared(r) });
  }

  // ----------------------------------------------------------------- routes

  // data.json may give a game's outcomes as a range, "000-999" (zero-padded to the width of its
  // ends) or "1-12".
  function expandOutcomes(spec) {
    if (Array.isArray(spec)) return spec.map(String);
    const m = /^(\d+)-(\d+)$/.exec(String(spec || ''));
    if (!m) throw new Error(`bad outcomes: ${spec}`);
    const width = m[1].length === m[2].length && m[1].startsWith('0') ? m[1].length : 0;
    const out = [];
    for (let i = Number(m[1]); i <= Number(m[2]); i++) out.push(String(i).padStart(width, '0'));
    return out;
  }

  function reset(state) {
    state.draws = {};
    state.tickets = [];
    for (const g of state.games) {
      g.outcomes = expandOutcomes(g.outcomes);
      initGame(g);
    }
  }

  const routes = {
    'GET /api/app/gettimer': gettimer,
    'GET /api/app/lastresults': lastresults,
    'GET /api/app/winresult': winresult,
    'GET /api/app/nextdraw': nextdraw,
    'POST /api/app/createbet': createbet,
    'GET /api/app/printticket': printticket,
    'GET /api/app/ticketdetails': ticketdetails,
    'POST /api/app/claim': claim,
    'POST /api/app/allclaimbet': allclaimbet,
    'POST /api/app/cancelticket': cancelticket,
    'GET /api/app/gamehistory': gamehistory,
    'GET /api/app/accounts': accounts,
    'GET /api/app/previousbets': previousbets,
    'GET /api/app/getdrawbalance': getdrawbalance,
    'GET /api/app/tempwinamount': tempwinamount,
    'GET /api/app/claimtempamount': claimtempamount,
    'GET /api/app/checkdeviceid': checkdeviceid,
    'GET /api/app/nextdrawnew': nextdrawnew,
    'POST /api/app/createbetnew': createbetnew,
    'POST /api/app/createbetlottory': createbetlottory,
    'GET /api/app/advancedraws': advancedraws,
    'GET /api/app/gamecurrentdraw': gamecurrentdraw,
    'GET /api/app/gamenextdraw': gamenextdraw,
    'GET /api/app/gridresults': gridresults,
    'GET /api/app/gameresults': gameresults,
    'GET /api/app/dayresults': dayresults,
    'GET /api/app/declareresultcount': declareresultcount,
    'GET /api/app/tickets': tickets,
    'GET /api/app/gamehistorybydatewise': gamehistorybydatewise,
    'GET /api/app/getBetDataNew': getBetDataNew,
    'GET /api/app/getBetData': getBetData,

    'POST /standin/endround': standinEndround,
    'GET /standin/round': standinRound,
  };

  return { routes, reset };
};
