# Stand-in for Imgur's anonymous image upload endpoint, on this machine. It takes the base64 form
# field image that the Imgur class posts, stores the decoded bytes under a new name, answers with
# their link in data.link, and serves the stored bytes at that link.
import base64, json, os, sys, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs

port, store = int(sys.argv[1]), sys.argv[2]
os.makedirs(store, exist_ok=True)


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        if not self.headers.get("Authorization", "").startswith("Client-ID"):
            return self.send_error(401)
        form = parse_qs(self.rfile.read(int(self.headers["Content-Length"])).decode())
        name = uuid.uuid4().hex[:7]
        with open(os.path.join(store, name), "wb") as f:
            f.write(base64.b64decode(form["image"][0]))
        link = "http://%s/%s" % (self.headers["Host"], name)
        self.answer(json.dumps({"data": {"id": name, "link": link}, "success": True, "status": 200}).encode())

    def do_GET(self):
        path = os.path.join(store, os.path.basename(self.path))
        if not os.path.isfile(path):
            return self.send_error(404)
        with open(path, "rb") as f:
            self.answer(f.read())

    def answer(self, body):
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
