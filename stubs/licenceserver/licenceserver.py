#!/usr/bin/env python3
"""Stand-in for the vendor's licence server (activate.aspx / validate.aspx), which can't be had.

It always refuses: every activate.aspx query gets <retcode>ERROR</retcode>, every validate.aspx
query <retcode>FAILED</retcode>. It binds to 127.0.0.1 and also takes proxy-style requests
(GET http://host/ordersystem/activate.aspx?... HTTP/1.1), so a program can reach it through
http_proxy=http://127.0.0.1:PORT.

Usage: python3 licenceserver.py PORT
"""
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        path = urlsplit(self.path).path.lower()
        if path.endswith("/activate.aspx"):
            self.answer(200, "<retcode>ERROR</retcode>")
        elif path.endswith("/validate.aspx"):
            self.answer(200, "<retcode>FAILED</retcode>")
        else:
            self.answer(404, "not found")

    def answer(self, status, text):
        body = ("<html><body>" + text + "</body></html>").encode("ascii")
        self.send_response(status)
        self.send_header("Content-Type", "text/html")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print("licence server stand-in on 127.0.0.1:%d (always refuses)" % port, flush=True)
    server.serve_forever()
