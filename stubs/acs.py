# Stand-in for the ACS server, which can't be had here: registers connectors for the service's tests and tries.
# Usage: python3 stubs/acs.py [PORT]   (listens on 127.0.0.1, port 8091 by default)
# POST /api/enterprises/ID/connectors with a JSON body answers 201 Created with {"Token": "..."}, a new random token,
# and prints one line for each registration.
import json
import re
import secrets
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        match = re.fullmatch(r"/api/enterprises/([^/]+)/connectors", self.path)
        if not match:
            self.answer(404, {"Message": "Not found"})
            return
        try:
            connector = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))))
        except ValueError:
            self.answer(400, {"Message": "Body is not JSON"})
            return
        token = secrets.token_urlsafe(24)
        print("registered enterprise=%s name=%s strategy=%s token=%s"
              % (match.group(1), connector.get("name"), connector.get("strategy"), token), flush=True)
        self.answer(201, {"Token": token})

    def answer(self, status, content):
        body = json.dumps(content).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8091), Handler).serve_forever()
