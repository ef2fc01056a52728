#!/usr/bin/env bash
# Starts on loopback the hosts that the program talks to, and points the names that the code
# gives them at this machine: the FTP host (Debian's pyftpdlib) on port 21, the update host (a
# static HTTPS server over a copy of stubs/updates) on port 443, and the Imgur stand-in
# (stubs/imgur.py) on port 8300. Their files are kept under /tmp/obvotia. The update host's
# certificate is made here once and added to the machine's trusted ones, which Mono shares.
set -e
cd "$(dirname "$0")"
grep -q imagehost.example /etc/hosts || echo "127.0.0.1 imagehost.example updates.example" >> /etc/hosts
root=/tmp/obvotia
mkdir -p $root/anonymous $root/account/exampleuser
cp -r updates $root/
/usr/bin/python3 - $root > $root/ftp.log 2>&1 <<'PY' &
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer
FTPHandler.authorizer = DummyAuthorizer()
FTPHandler.authorizer.add_anonymous(sys.argv[1] + "/anonymous", perm="elradfmw")
FTPHandler.authorizer.add_user("account", "secret", sys.argv[1] + "/account", perm="elradfmw")
FTPServer(("127.0.0.1", 21), FTPHandler).serve_forever()
PY
if [ ! -f $root/updates.key ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=updates.example \
    -addext subjectAltName=DNS:updates.example -keyout $root/updates.key -out $root/updates.crt 2> /dev/null
  cp $root/updates.crt /usr/local/share/ca-certificates/updates.example.crt
  update-ca-certificates > /dev/null 2>&1
fi
/usr/bin/python3 - $root > $root/https.log 2>&1 <<'PY' &
import sys, ssl, functools
from http.server import ThreadingHTTPServer, SimpleHTTPRequestHandler
server = ThreadingHTTPServer(("127.0.0.1", 443), functools.partial(SimpleHTTPRequestHandler, directory=sys.argv[1] + "/updates"))
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(sys.argv[1] + "/updates.crt", sys.argv[1] + "/updates.key")
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()
PY
/usr/bin/python3 imgur.py 8300 $root/imgur > $root/imgur.log 2>&1 &
for port in 21 443 8300; do
  until (exec 3<> /dev/tcp/127.0.0.1/$port) 2> /dev/null; do sleep 0.2; done
done
