#!/usr/bin/env python3
"""STAND-IN for the licence (activation) server, which cannot be had here.

It always refuses: every request is answered with the error form that
ClientProvider.internal_TryGetLicense parses,
    _error=<URL-safe base64 text>&_errorcode=<URL-safe base64 of the code>&_end=1
with an EActivationServerError code (default 25, no registration found). It never issues a licence.

    python3 licence_server.py [port [code]]      (listens on 127.0.0.1, port 8480 by default)
"""
import base64
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


def url_b64(text):
    return base64.urlsafe_b64encode(text.encode("utf-8")).decode("ascii").rstrip("=")


class Refusal(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.0"
    code = 25

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        self.rfile.read(length)
        body = ("_error=%s&_errorcode=%s&_end=1" % (url_b64("refused"), url_b64(str(self.code)))).encode("ascii")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    do_GET = do_POST


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8480
    if len(sys.argv) > 2:
        Refusal.code = int(sys.argv[2])
    server = HTTPServer(("127.0.0.1", port), Refusal)
    print("licence server stand-in on 127.0.0.1:%d, refusing with code %d" % (port, Refusal.code), flush=True)
    server.serve_forever()
