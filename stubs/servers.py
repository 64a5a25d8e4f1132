# Stand-in for the game's own world server (http://downloads.example/android/: the files world1, world2, ...
# for GET and HEAD) and for the feedback form (https://docs.google.com/forms/d/e/YOUR_FORM_ID/formResponse:
# takes the POST and records its fields, a JSON line each post). Reached at the code's own addresses
# through a hosts line; see stubs/serve.
import http.server, json, os, ssl, sys, threading, urllib.parse

worlds, log, cert, key = sys.argv[1:5]
FORM = "/forms/d/e/YOUR_FORM_ID/formResponse"


class Handler(http.server.BaseHTTPRequestHandler):
    def _world(self, body):
        name = self.path[len("/android/"):] if self.path.startswith("/android/") else ""
        path = os.path.join(worlds, os.path.basename(name))
        if not name or not os.path.isfile(path):
            self.send_error(404)
            return
        data = open(path, "rb").read()
        self.send_response(200)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        if body:
            self.wfile.write(data)

    def do_HEAD(self):
        self._world(False)

    def do_GET(self):
        self._world(True)

    def do_POST(self):
        data = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode()
        if self.path != FORM:
            self.send_error(404)
            return
        fields = dict(urllib.parse.parse_qsl(data, keep_blank_values=True))
        with open(log, "a") as f:
            f.write(json.dumps(fields) + "\n")
        self.send_response(200)
        self.send_header("Content-Length", "2")
        self.end_headers()
        self.wfile.write(b"ok")


http_server = http.server.ThreadingHTTPServer(("127.0.0.1", 80), Handler)
https_server = http.server.ThreadingHTTPServer(("127.0.0.1", 443), Handler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(cert, key)
https_server.socket = context.wrap_socket(https_server.socket, server_side=True)
threading.Thread(target=https_server.serve_forever, daemon=True).start()
print("serving", flush=True)
http_server.serve_forever()
