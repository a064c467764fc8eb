#!/usr/bin/python3
"""Stand-in for a HIKVISION face reader (a device): answers
GET /ISAPI/Streaming/channels/101/picture on 127.0.0.1:80 with the JPEG file named on the command
line, read anew at each request."""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Reader(BaseHTTPRequestHandler):
    def do_GET(self):
        if self.path != "/ISAPI/Streaming/channels/101/picture":
            self.send_error(404)
            return
        with open(sys.argv[1], "rb") as f:
            picture = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "image/jpeg")
        self.send_header("Content-Length", str(len(picture)))
        self.end_headers()
        self.wfile.write(picture)


HTTPServer(("127.0.0.1", 80), Reader).serve_forever()
