#!/usr/bin/env python3
"""Stands in for the activation server (the purchase check behind hero activation).

The real server checks that an activation code was bought; that check cannot be had here, so
this stand-in refuses every request: 403 with {"error": <message>}, the message the game shows.
It listens on loopback only.  Usage: python3 server.py [PORT]   (default 8765)
Point the game at it with ACTIVATION_URL=http://127.0.0.1:PORT/
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

MESSAGE = "激活码未通过购买验证，无法激活"


class Refuse(BaseHTTPRequestHandler):
    def refuse(self):
        length = int(self.headers.get("Content-Length") or 0)
        if length:
            self.rfile.read(length)
        body = json.dumps({"error": MESSAGE}, ensure_ascii=False).encode("utf-8")
        self.send_response(403)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    do_GET = do_POST = do_PUT = refuse


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    server = HTTPServer(("127.0.0.1", port), Refuse)
    print("activation server stand-in refusing on http://127.0.0.1:%d/" % port, flush=True)
    server.serve_forever()
