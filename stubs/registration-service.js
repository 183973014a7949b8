// Stand-in of the registration service, for this machine only. It answers the three GETs the
// program makes: the test URL answers OK; an activation request is always refused with a message
// (this stand-in registers no product and makes no key); the broadcast answers the messages that
// broadcast.json holds for the version code and language asked. Under /docs/ it serves the
// placeholder documents the configuration names.
// Usage: node registration-service.js [port]   (default 8089, on 127.0.0.1)
'use strict';
const http = require('http');
const fs = require('fs');
const path = require('path');

const port = Number(process.argv[2] || process.env.REGISTRATION_PORT || 8089);
const broadcasts = JSON.parse(fs.readFileSync(path.join(__dirname, 'broadcast.json'), 'utf8'));

function send(res, status, type, body) {
  res.writeHead(status, { 'Content-Type': type });
  res.end(body);
}

http.createServer((req, res) => {
  const url = new URL(req.url, 'http://127.0.0.1');
  if (req.method !== 'GET') return send(res, 405, 'text/plain', 'Only GET is served.');
  switch (url.pathname) {
    case '/api/test':
      return send(res, 200, 'text/plain', 'OK');
    case '/api/activation':
      return send(res, 200, 'application/json', JSON.stringify({
        code: '1',
        message: 'Activation refused: this registration service is a stand-in and registers no product.',
      }));
    case '/api/broadcast': {
      const byLanguage = broadcasts[url.searchParams.get('version')] || {};
      const messages = byLanguage[url.searchParams.get('language')];
      return send(res, 200, 'application/json', JSON.stringify(messages ? { Code: '0', Value: messages } : { Code: '1', Value: null }));
    }
  }
  if (url.pathname.startsWith('/docs/')) {
    const name = path.basename(url.pathname);
    return send(res, 200, 'text/html; charset=utf-8', `<html><body><h1>${name}</h1><p>Placeholder document.</p></body></html>`);
  }
  send(res, 404, 'text/plain', 'Not found');
}).listen(port, '127.0.0.1', () => console.log(`registration service stand-in on http://127.0.0.1:${port}`));
