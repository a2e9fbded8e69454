#!/usr/bin/python3
"""Stand-in for the Kipicam maker's web services, on 127.0.0.1 (Python standard library only).

  POST /registration/send-code      pseudo, email  -> "OK"; the checking code is written to this server's output
  POST /registration/validate-code  email, code    -> "OK" when the code sent to that e-mail address, "KO" otherwise
  POST /activation/check            id, email, key -> "NOT_VALIDATED" (the licence server always refuses)
  GET  /smtp-default-account                       -> "<username>\\n<e-mail address>" of the next default SMTP account
  GET  /blacklist                                  -> the black list file (XML list of UserBlackListed)
  GET  /update/<file>                              -> a file of the update folder (version.txt, installer)

Usage: /usr/bin/python3 server.py [--port 8765] [--blacklist FILE] [--update-folder DIR]
"""
import argparse
import os
import random
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

EMPTY_BLACK_LIST = ('<?xml version="1.0" encoding="utf-8"?>\n<ArrayOfUserBlackListed '
                    'xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema" />\n')


class Handler(BaseHTTPRequestHandler):
    codes = {}
    smtp_accounts_served = 0

    def do_POST(self):
        length = int(self.headers.get("Content-Length", 0))
        form = {k: v[0] for k, v in urllib.parse.parse_qs(self.rfile.read(length).decode("utf-8")).items()}
        if self.path == "/registration/send-code":
            code = "%06d" % random.randint(0, 999999)
            Handler.codes[form.get("email", "").lower()] = code
            print("Checking code for %s (%s): %s" % (form.get("email"), form.get("pseudo"), code), flush=True)
            self.answer("OK")
        elif self.path == "/registration/validate-code":
            sent = Handler.codes.get(form.get("email", "").lower())
            self.answer("OK" if sent is not None and sent == form.get("code") else "KO")
        elif self.path == "/activation/check":
            self.answer("NOT_VALIDATED")
        else:
            self.send_error(404)

    def do_GET(self):
        path = urllib.parse.urlparse(self.path).path
        if path == "/smtp-default-account":
            Handler.smtp_accounts_served += 1
            number = Handler.smtp_accounts_served
            self.answer("kipicam-default-%d\nkipicam-default-%d@kipicam.example" % (number, number))
        elif path == "/blacklist":
            if self.server.black_list_file:
                with open(self.server.black_list_file, encoding="utf-8") as black_list:
                    self.answer(black_list.read(), "text/xml")
            else:
                self.answer(EMPTY_BLACK_LIST, "text/xml")
        elif path.startswith("/update/") and self.server.update_folder:
            file_path = os.path.join(self.server.update_folder, os.path.basename(path))
            if not os.path.isfile(file_path):
                self.send_error(404)
                return
            with open(file_path, "rb") as update_file:
                self.answer(update_file.read(), "application/octet-stream")
        else:
            self.send_error(404)

    def answer(self, body, content_type="text/plain; charset=utf-8"):
        data = body if isinstance(body, bytes) else body.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


def main():
    parser = argparse.ArgumentParser(description="Stand-in for the Kipicam maker's web services")
    parser.add_argument("--port", type=int, default=8765)
    parser.add_argument("--blacklist", help="XML file of the black list to serve")
    parser.add_argument("--update-folder", help="folder holding version.txt and the installers")
    arguments = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", arguments.port), Handler)
    server.black_list_file = arguments.blacklist
    server.update_folder = arguments.update_folder
    print("Kipicam web services stand-in on http://127.0.0.1:%d/" % arguments.port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
