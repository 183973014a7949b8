// Loads the rows of configuration.json into the Configuration table (PartitionKey "Config") of
// the table service emulator, with a SAS signed by the emulator's published development key.
// Usage: node load-configuration.js [endpoint]   (default http://127.0.0.1:10002/devstoreaccount1)
'use strict';
const crypto = require('crypto');
const fs = require('fs');
const path = require('path');

const endpoint = process.argv[2] || 'http://127.0.0.1:10002/devstoreaccount1';
const account = 'devstoreaccount1';
const key = 'Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==';

// Account SAS for the table service: write, read and create.
const sas = { sv: '2018-03-28', ss: 't', srt: 'sco', sp: 'rwacu', se: '2099-12-31T00:00:00Z' };
const toSign = [account, sas.sp, sas.ss, sas.srt, '', sas.se, '', '', sas.sv, ''].join('\n');
const sig = crypto.createHmac('sha256', Buffer.from(key, 'base64')).update(toSign, 'utf8').digest('base64');
const query = new URLSearchParams({ ...sas, sig }).toString();

const headers = { 'Content-Type': 'application/json', Accept: 'application/json;odata=nometadata', 'x-ms-version': '2019-02-02' };

async function main() {
  const created = await fetch(`${endpoint}/Tables?${query}`, { method: 'POST', headers, body: JSON.stringify({ TableName: 'Configuration' }) });
  if (!created.ok && created.status !== 409) throw new Error(`table: ${created.status} ${await created.text()}`);
  const rows = JSON.parse(fs.readFileSync(path.join(__dirname, 'configuration.json'), 'utf8'));
  for (const [rowKey, value] of Object.entries(rows)) {
    const url = `${endpoint}/Configuration(PartitionKey='Config',RowKey='${rowKey}')?${query}`;
    const put = await fetch(url, { method: 'PUT', headers, body: JSON.stringify({ PartitionKey: 'Config', RowKey: rowKey, Value: value }) });
    if (!put.ok) throw new Error(`${rowKey}: ${put.status} ${await put.text()}`);
  }
  console.log(`configuration loaded: ${Object.keys(rows).length} rows`);
}

main().catch((e) => { console.error(e.message); process.exit(1); });
