#!/usr/bin/env python3
"""Stand-in for the print portal and for a network printer, so the client's jobs run here.

Not the real portal: Python 3 standard library only, on 127.0.0.1.
- HTTP on the port given as argument (default 8080):
  POST /PrintClientService/IsUserExisted  {"Username", "Password"} -> UserExistedResult JSON
  POST /FileUpload  FormFilePoster's multipart body; saves the gunzipped job in jobs/,
                    registers the login with its passcode, answers "OK <file name>"
  GET  /GlobalConfiguration  serves global-configuration.json beside this file
- Printer on TCP 9100: saves each connection's bytes as one job file in jobs/.
Usage: python3 stubs/print_portal.py [port]
"""
import gzip
import json
import os
import re
import socketserver
import sys
import threading
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
JOBS = os.path.join(HERE, "jobs")
USERS = {}  # login -> [passcode, user id]
LOCK = threading.Lock()

# UserExistedResult values
SUCCESS, USER_EXISTED, USER_NOT_EXISTED, LOGIN_NAME_EXISTED = 1, 1, 2, 3


def save_job(name, data):
    os.makedirs(JOBS, exist_ok=True)
    file_name = "%s-%s" % (time.strftime("%Y%m%d_%H%M%S"), re.sub(r"[^\w. -]", "_", name))
    with open(os.path.join(JOBS, file_name), "wb") as job:
        job.write(data)
    return file_name


def parse_form(body, content_type):
    """Splits FormFilePoster's body: each part follows CRLF, "--", the boundary."""
    boundary = content_type.split("boundary=", 1)[1].encode("ascii")
    fields, files = {}, {}
    for part in body.split(b"\r\n--" + boundary):
        head, sep, content = part.lstrip(b"\r\n").partition(b"\r\n\r\n")
        name = re.search(rb'name="([^"]*)"', head)
        if not sep or not name:
            continue
        file_name = re.search(rb'filename="([^"]*)"', head)
        if file_name:
            files[name.group(1).decode()] = (file_name.group(1).decode("utf-8"), content)
        else:
            fields[name.group(1).decode()] = content.decode("utf-8")
    return fields, files


class PortalHandler(BaseHTTPRequestHandler):
    def answer(self, status, text, content_type="text/plain"):
        data = text.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        if self.path != "/GlobalConfiguration":
            return self.answer(404, "Not found")
        with open(os.path.join(HERE, "global-configuration.json"), encoding="utf-8") as config:
            self.answer(200, config.read(), "application/json")

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if self.path == "/PrintClientService/IsUserExisted":
            request = json.loads(body)
            with LOCK:
                user = USERS.get(request["Username"])
            if user is None:
                result, user_id = USER_NOT_EXISTED, 0
            else:
                result = USER_EXISTED if user[0] == request["Password"] else LOGIN_NAME_EXISTED
                user_id = user[1]
            reply = {"Status": SUCCESS, "Result": result, "UserId": user_id, "Message": None}
            return self.answer(200, json.dumps(reply), "application/json")
        if self.path == "/FileUpload":
            try:
                fields, files = parse_form(body, self.headers["Content-Type"])
                document, packed = files["printFile"]
                file_name = save_job(fields["LoginName"] + "-" + document, gzip.decompress(packed))
            except (KeyError, IndexError, OSError, EOFError) as error:
                return self.answer(400, "Bad upload: %s" % error)
            with LOCK:
                USERS.setdefault(fields["LoginName"], [fields["Password"], len(USERS) + 1])
            return self.answer(200, "OK " + file_name)
        self.answer(404, "Not found")


class PrinterHandler(socketserver.StreamRequestHandler):
    def handle(self):
        name = save_job("direct.prn", self.rfile.read())
        print("printer: saved", name, flush=True)


def main():
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    printer = socketserver.ThreadingTCPServer(("127.0.0.1", 9100), PrinterHandler)
    threading.Thread(target=printer.serve_forever, daemon=True).start()
    print("portal on 127.0.0.1:%d, printer on 127.0.0.1:9100, jobs in %s" % (port, JOBS), flush=True)
    ThreadingHTTPServer(("127.0.0.1", port), PortalHandler).serve_forever()


if __name__ == "__main__":
    main()
