#!/usr/bin/env python3
# Stand-in for a user's HTTP proxy: a minimal CONNECT-only proxy on 127.0.0.1 (port argv[1], 3128)
# that tunnels bytes to targets on this machine only and prints each request line to stdout.
import ipaddress, socket, sys, threading, time

def local(host):  # an IP literal, or a name /etc/hosts maps to loopback; DNS is never asked
    try: return ipaddress.ip_address(host).is_loopback
    except ValueError: pass
    for w in (l.split('#')[0].split() for l in open('/etc/hosts')):
        if host in w[1:] and ipaddress.ip_address(w[0]).is_loopback: return True
    return host == 'localhost'

def pump(a, b):
    try:
        while d := a.recv(65536): b.sendall(d)
    except OSError: pass
    for s in (a, b):
        try: s.shutdown(socket.SHUT_RDWR)
        except OSError: pass

def serve(c):
    with c:
        head = b''
        while b'\r\n\r\n' not in head and len(head) < 65536:  # the request head, byte by byte
            if not (d := c.recv(1)): return
            head += d
        line = head.split(b'\r\n')[0].decode('latin-1')
        print(time.strftime('%Y-%m-%d %H:%M:%S'), line, flush=True)
        verb, target = (line.split() + ['', ''])[:2]
        host, _, port = target.rpartition(':')
        if verb != 'CONNECT' or not port.isdigit() or not local(host.strip('[]')):
            return c.sendall(b'HTTP/1.1 403 Only CONNECT to this machine\r\nContent-Length: 0\r\n\r\n')
        try: up = socket.create_connection((host.strip('[]'), int(port)), timeout=10)
        except OSError: return c.sendall(b'HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\n\r\n')
        with up:
            up.settimeout(None)
            c.sendall(b'HTTP/1.1 200 Connection established\r\n\r\n')
            t = threading.Thread(target=pump, args=(up, c), daemon=True)
            t.start(), pump(c, up), t.join()

if __name__ == '__main__':
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 3128
    s = socket.create_server(('127.0.0.1', port))
    print('CONNECT proxy on 127.0.0.1:%d' % port, flush=True)
    while True: threading.Thread(target=serve, args=(s.accept()[0],), daemon=True).start()
