#!/bin/bash
# Stand-in services setup (as root): a local CA and a certificate for localhost and standin.test
# (added to /etc/hosts: Mono never proxies localhost), trusted by the system and Mono; starts server.py
# (443) and proxy.py (3128) unless they answer. "setup.sh stop" stops them.
set -e
D=$(cd "$(dirname "$0")" && pwd); C=$D/certs; RUN=${STANDIN_RUN:-/tmp/garrolix-standins}
PORT=${STANDIN_PORT:-443}; PPORT=${STANDIN_PROXY_PORT:-3128}; ALIAS=${STANDIN_ALIAS:-standin.test}
mkdir -p "$C" "$RUN"; printf '*\n!.gitignore\n' >"$C/.gitignore"
up() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }
if [ "$1" = stop ]; then
  for n in server proxy; do [ -f "$RUN/$n.pid" ] && kill "$(cat "$RUN/$n.pid")" && echo "stopped $n"; rm -f "$RUN/$n.pid"; done; exit 0
fi
if [ ! -f "$C/ca.crt" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=GarroLix stand-in CA" -keyout "$C/ca.key" -out "$C/ca.crt" \
    -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
  rm -f "$C/server.crt"
fi
if ! openssl x509 -in "$C/server.crt" -noout -ext subjectAltName 2>/dev/null | grep -q "DNS:$ALIAS"; then
  openssl req -newkey rsa:2048 -nodes -subj /CN=localhost -keyout "$C/server.key" -out "$C/server.csr" 2>/dev/null
  printf 'subjectAltName=DNS:localhost,DNS:%s,IP:127.0.0.1\nextendedKeyUsage=serverAuth\n' "$ALIAS" >"$C/ext.cnf"
  openssl x509 -req -in "$C/server.csr" -CA "$C/ca.crt" -CAkey "$C/ca.key" -CAcreateserial -days 825 -extfile "$C/ext.cnf" -out "$C/server.crt" 2>/dev/null
  echo "made a certificate for localhost and $ALIAS"; up "$PORT" && echo "restart the server to use it: $0 stop; $0"
fi
getent hosts "$ALIAS" >/dev/null || { echo "127.0.0.1 $ALIAS" >>/etc/hosts; echo "added $ALIAS to /etc/hosts"; }
T=/usr/local/share/ca-certificates/garrolix-standin-ca.crt
# a new CA: servers still running (from another checkout) hold a certificate it did not sign
cmp -s "$C/ca.crt" "$T" || { cp "$C/ca.crt" "$T"; update-ca-certificates >/dev/null 2>&1; echo "CA added to the system store"; bash "$0" stop; }
# ca-certificates-mono's hook syncs Mono's own store; this makes sure
! command -v cert-sync >/dev/null || cert-sync --quiet /etc/ssl/certs/ca-certificates.crt >/dev/null 2>&1 || true
start() {  # name port script
  if up "$2"; then echo "$1: port $2 already answering (pid $(cat "$RUN/$1.pid" 2>/dev/null))"; return; fi
  STANDIN_PORT=$PORT nohup python3 "$3" "$2" >>"$RUN/$1.log" 2>&1 </dev/null & echo $! >"$RUN/$1.pid"
  for i in $(seq 50); do up "$2" && break; sleep 0.1; done
  echo "$1: pid $! on port $2, log $RUN/$1.log"
}
start server "$PORT" "$D/server.py"; start proxy "$PPORT" "$D/proxy.py"
for i in $(seq 50); do
  python3 -c "import urllib.request as u; u.urlopen('https://localhost:$PORT/', timeout=2)" 2>/dev/null &&
    { echo "https://localhost:$PORT/ answers, certificate trusted"; exit 0; }
  sleep 0.2
done
echo "https://localhost:$PORT/ does not answer; see $RUN/server.log" >&2; exit 1
