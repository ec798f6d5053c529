#!/usr/bin/env python3
# Stand-in for the add-in's web services (identity, apps catalog, HR service): one HTTPS server
# answering from data.json. Usage: server.py [port] [data.json]; env STANDIN_PORT, STANDIN_DATA,
# STANDIN_CERTS, STANDIN_STATE (keeps issued tokens across restarts).
import datetime, functools, json, os, re, secrets, ssl, sys, threading, time, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, unquote

HERE, A, E = os.path.dirname(os.path.abspath(__file__)), sys.argv[1:] + [None] * 2, os.environ.get
PORT, DATA = int(A[0] or E('STANDIN_PORT', 443)), A[1] or E('STANDIN_DATA', HERE + '/data.json')
CERTS, STATE = E('STANDIN_CERTS', HERE + '/certs'), E('STANDIN_STATE', '/tmp/garrolix-standins/tokens.json')
LOCK, DEV, _D = threading.Lock(), {}, [0, None]  # DEV: device_code -> pending sign-in
try:
    TOK = json.load(open(STATE))
except Exception:
    TOK = {'access': {}, 'refresh': {}}

def data():  # data.json, read again when it changes
    m = os.path.getmtime(DATA)
    if _D[0] != m: _D[:] = [m, json.load(open(DATA, encoding='utf-8'))]
    return _D[1]

class Err(Exception):
    def __init__(self, code, msg): self.code, self.body = code, {'message': msg}

def cmp(a, b):  # row value vs posted value: as numbers, dates by day, else as text
    try: x, y = float(a), float(b)
    except (TypeError, ValueError):
        x, y = str(a), str(b)
        x = x[:10] if re.fullmatch(r'\d{4}-\d\d-\d\d', y) else x
    return (x > y) - (x < y)

def odata(items, q):  # $filter (the clauses the add-in sends), $select; -> (page, filtered count)
    for cl in re.split(r'\s+and\s+', q.get('$filter', '').strip()):
        m = re.fullmatch(r"features/any\(\w+:\s*\w+/key eq '([^']*)'\)", cl)
        if m: items = [i for i in items if m[1] in [f['key'] for f in i.get('features', [])]]
        elif cl:
            m = re.fullmatch(r"(\w+) eq '([^']*)'", cl) or re.fullmatch(r'(\w+) in \((.*)\)', cl)
            if not m: raise Err(400, 'unsupported $filter clause: ' + cl)
            vals = re.findall(r"'([^']*)'", m[2]) if ' in ' in cl else [m[2]]
            items = [i for i in items if any(k.lower() == m[1].lower() and str(v) in vals for k, v in i.items())]
    sel = [s.strip().lower() for s in q.get('$select', '').split(',') if s.strip()]
    return [{k: v for k, v in i.items() if k not in ('hr', 'features') and (not sel or k.lower() in sel)}
            for i in page(items, q)], len(items)

def page(rows, q):  # $orderby 'A asc,B desc', $skip, $top
    for p in reversed([p.split() for p in q.get('$orderby', '').split(',') if p.strip()]):
        rows = sorted(rows, key=lambda r: (r.get(p[0]) is None, r.get(p[0])), reverse=p[-1].lower() == 'desc')
    s, t = int(q.get('$skip', 0)), q.get('$top')
    return rows[s:s + int(t)] if t else rows[s:]

def value(sp, n, comp, c, j):  # a field of generated row n (row j of company index c)
    if 'company' in sp: return comp
    if 'seq' in sp: return sp['seq'].format(1 + (c * sp['mod'] + j % sp['mod'] if 'mod' in sp else n))
    if 'int' in sp: return sp['int'][0] + n * 7919 % (sp['int'][1] - sp['int'][0] + 1)
    if 'num' in sp: lo, hi = sp['num']; return round(lo + n * 7919 % ((hi - lo) * 100 + 1) / 100, 2)
    if 'bool' in sp: return n % sp['bool'] != 0
    if 'date' in sp:
        return (datetime.date.fromisoformat(sp['date'][0]) + datetime.timedelta(n * 37 % sp['date'][1])).isoformat() + 'T00:00:00'
    out = []
    for w in sp['pick']: out.append(w[n % len(w)]); n //= len(w)
    return ' '.join(out)

@functools.lru_cache(maxsize=4)
def rows_for(mtime, sub, name, company):  # stored rows, or 'count' rows per company made by the rules
    lst = next(l for l in data()['lists'] if l['Name'] == name)
    if 'rows' in lst: return lst['rows']
    g, out = lst['generate'], []
    for c, co in enumerate(find_sub(sub)['hr']['companies']):
        for j in range(g['count'] if company in (None, co['companyKey']) else 0):
            out.append({f: value(sp, c * g['count'] + j, co['companyKey'], c, j) for f, sp in g['fields'].items()})
    return out

def list_data(sub, lst, posted, q):  # rows matching the posted parameters, sorted, one page
    params, company, conds = {p['Name'].lower(): p for p in lst['Parameters']}, None, []
    for name, v in posted.items():
        p = params.get(name.lower(), {'Name': name})
        v = v.get('Value') if isinstance(v, dict) else v  # a value-list item
        if v is None or (p.get('IgnoreValue') is not None and cmp(v, p['IgnoreValue']) == 0): continue
        if p.get('Type') == 2 or (p.get('DataType') == 29 and p['Name'].startswith('Company')): company = str(v)
        conds.append(p.get('match', [p['Name'], '=']) + [v])  # match: [row field, '=' | '>=' | '<=']
    rows = rows_for(data() and _D[0], sub['_key'], lst['Name'], company)
    for f, op, v in conds:
        ok = {'=': (0,), '>=': (0, 1), '<=': (-1, 0)}[op]
        rows = [r for r in rows if f not in r or cmp(r[f], v) in ok]
    rows = page(rows, q)
    return {'Columns': [{'Name': c['Name'], 'DataType': str(c['DataType'])} for c in lst['Columns']], 'Count': len(rows)}, rows

def find_sub(key):  # key: {workspaceKey}/{organizationKey}-{key}
    for s in data()['appinstances']:
        if 'hr' in s and '%s/%s-%s' % (s['workspaceKey'], s['organizationKey'], s['key']) == key: return dict(s, _key=key)
    raise Err(404, 'unknown subscription ' + key)

def find_list(sub, *msn):  # module, service, name
    for l in data()['lists']:
        if [l['Module'].lower(), l['Service'].lower(), l['Name'].lower()] == [x.lower() for x in msn]:
            if l['Name'] in sub['hr']['forbidden']: raise Err(403, 'The subscription %s may not read the list %s.' % (sub['key'], l['Name']))
            return l
    raise Err(404, 'unknown list ' + '/'.join(msn))

def issue(client):  # a new token pair; lifetimes from data.json
    i, now, a, r = data()['identity'], time.time(), secrets.token_urlsafe(24), secrets.token_urlsafe(24)
    life = i['short_lifetime'] if client in i['short_lived_clients'] else i['token_lifetime']
    TOK['access'] = {k: v for k, v in TOK['access'].items() if v[0] > now}
    TOK['access'][a], TOK['refresh'][r] = [now + life, client], client
    os.makedirs(os.path.dirname(STATE), exist_ok=True)
    json.dump(TOK, open(STATE, 'w'))
    return {'access_token': a, 'refresh_token': r, 'token_type': 'Bearer', 'expires_in': life}

def identity(path, form):
    i, f = data()['identity'], form.get
    with LOCK:
        if path == '/connect/deviceauthorization':
            dc, uc = secrets.token_urlsafe(24), '%04d-%04d' % tuple(secrets.randbelow(10 ** 4) for _ in '12')
            DEV[dc] = {'client': f('client_id', ''), 'ok': False, 'until': time.time() + i['device_code_lifetime']}
            # the page is the browser stand-in: Mono's Process.Start can't open https addresses
            return 200, {'device_code': dc, 'user_code': uc, 'verification_uri_complete': HERE + '/browser', 'interval': 1}
        if path == '/stand-in/approve':  # what the user's visit to the verification page does
            todo = [d for d in DEV.values() if not d['ok']]
            for d in todo: d['ok'] = True
            return 200, {'approved': len(todo)}
        d, err = DEV.get(f('device_code')), None
        if f('grant_type') == 'refresh_token':  # the old refresh token is used up
            c = TOK['refresh'].pop(f('refresh_token'), None)
            return (200, issue(c)) if c is not None else (400, {'error': 'invalid_grant'})
        if f('grant_type') != 'urn:ietf:params:oauth:grant-type:device_code': err = 'unsupported_grant_type'
        elif not d: err = 'invalid_grant'
        elif d['client'] in i['denied_clients']: err = 'access_denied'
        elif d['until'] < time.time(): err = 'expired_token'
        elif not d['ok']: err = 'authorization_pending'
        else: return 200, issue(DEV.pop(f('device_code'))['client'])
        return 400, {'error': err}

def hr(method, segs, q, body):  # /api|app/{subscription key}/...
    sub, r = find_sub(segs[1] + '/' + segs[2]), segs[3:]
    if sub['hr'].get('denied'): raise Err(403, 'The user may not read the subscription %s.' % sub['key'])
    h, ver, low = sub['hr'], {'Version': sub['hr']['api']}, '/'.join([method] + segs[:1] + segs[3:]).lower()
    if low == 'get/api/corepatterns/companies/odata':
        items, n = odata([dict(c, id=str(uuid.uuid5(uuid.NAMESPACE_URL, sub['_key'] + c['companyKey']))) for c in h['companies']], q)
        return 200, {'items': items, 'count': n}
    if low == 'get/api/businesscore/productinfos/getversions':
        return 200, h['versions']
    if re.fullmatch('get/api/businesscore/officeextensions/getlists/[^/]+', low):
        return 200, [{k: v for k, v in l.items() if k in ('Id', 'Module', 'Service', 'Name', 'Description', 'Product')} for l in data()['lists']], ver
    if re.fullmatch('get/api/businesscore/officeextensions/getlistmetadata(/[^/]+){3}', low):
        l = find_list(sub, *r[3:])
        return 200, {'Columns': [dict({'Caption': c['Name'], 'IsVisible': True, 'SortBy': 0, 'SortByIndex': 0}, **c) for c in l['Columns']],
                     'Parameters': [dict({'Type': 0, 'DataType': None, 'Caption': p['Name'], 'Required': False, 'IsVisible': True,
                                          'IgnoreValue': None}, **{k: v for k, v in p.items() if k[0].isupper()}) for p in l['Parameters']]}, ver
    if re.fullmatch('get/app/[^/]+/[^/]+/lookup/[^/]+/[^/]+', low):
        p = [p for p in find_list(sub, r[0], r[1], r[3])['Parameters'] if p['Name'].lower() == r[4].lower() and 'lookup' in p]
        if not p: raise Err(404, 'no value list for parameter ' + r[4])
        return 200, [{'Value': v, 'Description': t} for v, t in p[0]['lookup']]
    v1 = re.fullmatch('post/app/[^/]+/[^/]+/list', low)  # FW 13+: rows in Result; older: querybuilder, Data: rows as text
    if v1 or re.fullmatch('post/app/querybuilder/listmodels/odata/[^/]+/[^/]+', low):
        if 'listname' not in q: raise Err(400, 'listname is required')
        posted = dict(json.loads(body or '{}').get('Parameters') or {})
        res, rows = list_data(sub, find_list(sub, *(r[:2] if v1 else r[3:]), q['listname']), posted, q)
        res.update({'Result': rows} if v1 else {'Data': json.dumps(rows)})
        return 200, res
    raise Err(404, 'no such route')

class H(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def send(self, code, obj, hdr={}):
        b = json.dumps(obj).encode()
        self.send_response(code)
        for k, v in dict({'Content-Type': 'application/json; charset=utf-8', 'Content-Length': len(b)}, **hdr).items(): self.send_header(k, str(v))
        self.end_headers()
        self.wfile.write(b)

    def go(self, method):
        path, _, qs = self.path.partition('?')
        if not qs and re.search('%3f', path, re.I): path, qs = re.split('%3f', path, 1, re.I)  # UriBuilder.Path escapes the add-in's '?'
        q = {re.sub('%24', '$', k, flags=re.I): v for k, v in parse_qsl(qs, keep_blank_values=True)}
        segs = [unquote(s) for s in path.split('/') if s]
        body = self.rfile.read(int(self.headers.get('Content-Length') or 0)).decode('utf-8')
        try:
            if path == '/' and method == 'GET': return self.send(200, {'stand-in': 'identity, apps catalog, HR service'})
            if method == 'POST' and path in ('/connect/deviceauthorization', '/connect/token', '/stand-in/approve'):
                return self.send(*identity(path, dict(parse_qsl(body))))
            auth = self.headers.get('Authorization', '')
            t = TOK['access'].get(auth[7:]) if auth[:7].lower() == 'bearer ' else None
            if not t or t[0] < time.time(): raise Err(401, 'unknown or expired token')
            m = re.fullmatch(r'/api/v2/(appdefinitions|appinstances)/odata', path, re.I)
            if m and method == 'GET':
                items, n = odata(data()[m[1].lower()], q)
                return self.send(200, {'value': items, '@odata.count': n})
            if len(segs) >= 4 and segs[0].lower() in ('api', 'app'): return self.send(*hr(method, segs, q, body))
            raise Err(404, 'no such route')
        except Err as e: self.send(e.code, e.body)
        except Exception as e:  # e.g. a bad body, $top or $skip
            self.send(400 if isinstance(e, (ValueError, TypeError, AttributeError)) else 500, {'message': repr(e)})

    def do_GET(self): self.go('GET')
    def do_POST(self): self.go('POST')

class S(ThreadingHTTPServer):
    daemon_threads = True

    def finish_request(self, request, addr):  # TLS handshake in the worker thread
        try: request = CTX.wrap_socket(request, server_side=True)
        except (ssl.SSLError, OSError) as e:  # EOF: a port probe
            return 'EOF' in str(e) or sys.stderr.write('TLS handshake failed from %s: %s\n' % (addr[0], e))
        super().finish_request(request, addr)

if __name__ == '__main__':
    CTX = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    CTX.load_cert_chain(CERTS + '/server.crt', CERTS + '/server.key')
    print('stand-in services on https://localhost:%d/ from %s' % (PORT, DATA), flush=True)
    data()
    S(('127.0.0.1', PORT), H).serve_forever()
