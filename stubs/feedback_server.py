#!/usr/bin/env python3
"""Stand-in for MindNet's feedback server (the address Util.SendFeedBack2Server posts to).

Usage: python3 stubs/feedback_server.py [port] [store file]
Listens on 127.0.0.1 (port 8765 by default), accepts POST /feedback with the form fields
`content` and `email`, appends each feedback as one JSON line to the store file
(feedback.jsonl beside this script by default) and answers 200.
"""
import json
import os
import sys
import time
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs

PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
STORE = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "feedback.jsonl")


class FeedbackHandler(BaseHTTPRequestHandler):
    def do_POST(self):
        if self.path.split("?")[0] != "/feedback":
            self.send_error(404)
            return
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8")
        fields = parse_qs(body, keep_blank_values=True)
        record = {"time": time.strftime("%Y-%m-%d %H:%M:%S"),
                  "content": fields.get("content", [""])[0],
                  "email": fields.get("email", [""])[0]}
        with open(STORE, "a", encoding="utf-8") as f:
            f.write(json.dumps(record, ensure_ascii=False) + "\n")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.end_headers()
        self.wfile.write(b"ok")


if __name__ == "__main__":
    print("feedback server on http://127.0.0.1:%d/feedback, storing in %s" % (PORT, STORE))
    HTTPServer(("127.0.0.1", PORT), FeedbackHandler).serve_forever()
