#!/usr/bin/env bash
# Starts on loopback the hosts that the program talks to, and points the names that the code
# gives them at this machine: the FTP host (Debian's pyftpdlib) on port 21, the update host (a
# static HTTP server over a copy of stubs/updates) on port 80, and the Imgur stand-in
# (stubs/imgur.py) on port 8300. Their files are kept under /tmp/obvotia.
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
/usr/bin/python3 -m http.server 80 --bind 127.0.0.1 --directory $root/updates > $root/http.log 2>&1 &
/usr/bin/python3 imgur.py 8300 $root/imgur > $root/imgur.log 2>&1 &
for port in 21 80 8300; do
  until (exec 3<> /dev/tcp/127.0.0.1/$port) 2> /dev/null; do sleep 0.2; done
done
