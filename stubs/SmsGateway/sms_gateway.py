#!/usr/bin/env python3
"""Stand-in for the Nexmo (Vonage) SMS HTTP API, which cannot be reached here.

It serves POST (form-urlencoded) or GET /sms/json with the fields api_key,
api_secret, from, to, text (and type=unicode), the way InformTool.SMS.Nexmo
sends them, and answers as the API does for the fields the code reads:
{"message-count": "1", "messages": [{"to": ..., "message-id": ..., "status": "0", ...}]}
status 0 = accepted; 2 = a parameter is missing (with "error-text").
Every request is recorded as one JSON line in the log file.

Usage: sms_gateway.py --port 12530 --log run/sms.log
"""
import argparse
import itertools
import json
import threading
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

_ids = itertools.count(1)
_lock = threading.Lock()


def answer(fields):
    """The API's answer for one request (a dict)."""
    for name in ("api_key", "api_secret", "from", "to", "text"):
        if not fields.get(name):
            return {"message-count": "1",
                    "messages": [{"status": "2", "error-text": "Missing %s" % name}]}
    return {"message-count": "1",
            "messages": [{"to": fields["to"],
                          "message-id": "%016X" % next(_ids),
                          "status": "0",
                          "remaining-balance": "10.00000000",
                          "message-price": "0.03330000",
                          "network": "00000"}]}


class Handler(BaseHTTPRequestHandler):
    log_path = None

    def _fields(self, body):
        query = urllib.parse.urlsplit(self.path).query
        fields = dict(urllib.parse.parse_qsl(query, keep_blank_values=True))
        fields.update(urllib.parse.parse_qsl(body, keep_blank_values=True))
        return fields

    def _serve(self, body):
        if urllib.parse.urlsplit(self.path).path != "/sms/json":
            self.send_error(404)
            return
        fields = self._fields(body)
        reply = answer(fields)
        record = {"from": fields.get("from", ""), "to": fields.get("to", ""),
                  "text": fields.get("text", ""), "api_key": fields.get("api_key", ""),
                  "status": reply["messages"][0]["status"]}
        with _lock, open(self.log_path, "a", encoding="utf-8") as log:
            log.write(json.dumps(record, ensure_ascii=False) + "\n")
        data = json.dumps(reply).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        self._serve("")

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        self._serve(self.rfile.read(length).decode("utf-8"))

    def log_message(self, fmt, *args):
        pass


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, required=True)
    parser.add_argument("--log", required=True)
    args = parser.parse_args()
    Handler.log_path = args.log
    open(args.log, "a").close()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("listening on 127.0.0.1:%d" % args.port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
