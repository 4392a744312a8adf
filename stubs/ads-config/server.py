"""Stand-in of the ads-config web service (ManageAds.php) that AdsManager asks for its ad priority.

GET .../ManageAds.php?appid=X answers, as a JSON array, the records of apps.json whose AppID is X.
The game reaches it as its HTTP proxy, so the request line may name the whole URL.
Usage: python3 server.py [PORT]   (default 8089, on 127.0.0.1)
"""
import json
import os
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), "apps.json")


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        if not url.path.endswith("/ManageAds.php"):
            self.send_error(404)
            return
        appid = parse_qs(url.query).get("appid", [""])[0]
        with open(DATA) as data:
            records = [record for record in json.load(data) if record["AppID"] == appid]
        body = json.dumps(records).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8089
    HTTPServer(("127.0.0.1", port), Handler).serve_forever()
