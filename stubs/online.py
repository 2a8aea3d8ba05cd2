#!/usr/bin/env python3
# Stand-in for the online ordering site: its SOAP tracing service (SendTracingWithZDataAndOrigShapeCompressed)
# and its NewJob.aspx login page. Python 3 standard library only; listens on 127.0.0.1.
"""Each accepted tracing is stored as STORE/<OnlineOrderID>/ with one text file per field
(appID, userName, jobNumber, shape, zData, origShape; the payloads gunzipped)."""
import argparse, base64, gzip, html, os, threading
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs
from xml.sax.saxutils import escape

TNS = "http://tempuri.org/"
SOAP = "http://schemas.xmlsoap.org/soap/envelope/"
OP = "SendTracingWithZDataAndOrigShapeCompressed"
FIELDS = ("appID", "userName", "password", "jobNumber", "shape", "zData", "origShape")
PAYLOADS = ("shape", "zData", "origShape")
LOGIN = "ctl00$ContentPlaceHolder1$Login1$"
STORED = ("appID", "userName", "jobNumber") + PAYLOADS
lock = threading.Lock()


def gunzip(text):
    return gzip.decompress(base64.b64decode(text, validate=True)).decode("ascii") if text else ""


def store_order(values):
    with lock:
        ids = [int(n) for n in os.listdir(args.store) if n.isdigit()]
        order_id = str(max(ids, default=0) + 1)
        folder = os.path.join(args.store, order_id)
        os.makedirs(folder)
    for name in STORED:
        with open(os.path.join(folder, name + ".txt"), "w", encoding="ascii", newline="") as f:
            f.write(values[name])
    return order_id


def read_order(order_id):
    folder = os.path.join(args.store, order_id)
    if not order_id.isdigit() or not os.path.isdir(folder):
        return None
    order = {}
    for name in STORED:
        with open(os.path.join(folder, name + ".txt"), encoding="ascii", newline="") as f:
            order[name] = f.read()
    return order


def send_tracing(values):
    if args.accounts.get(values["userName"]) != values["password"]:
        return "0:Invalid user name or password"
    for name in PAYLOADS:
        try:
            values[name] = gunzip(values[name])
        except (ValueError, OSError, EOFError):
            return "0:Invalid compressed data in " + name
    if not values["shape"].strip():
        return "0:No shape received"
    return "1:Tracing received for job " + values["jobNumber"].replace(":", " ") + ":" + store_order(values)


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"  # answers Expect: 100-continue, which the SOAP client sends

    def reply(self, code, ctype, text):
        body = text.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", ctype + "; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def page(self, title, content, code=200):
        self.reply(code, "text/html", "<!DOCTYPE html><html><head><title>%s</title></head><body><h1>%s</h1>%s</body></html>"
                   % (html.escape(title), html.escape(title), content))

    def login_form(self, message=""):
        user, pw, rm, btn = (html.escape(LOGIN + n) for n in ("UserName", "Password", "RememberMe", "LoginButton"))
        ids = lambda n: html.escape((LOGIN + n).replace("$", "_"))
        self.page("Log In", '<p style="color:red">%s</p><form method="post" action="%s">'
                  '<label>User Name: <input type="text" name="%s" id="%s"></label><br>'
                  '<label>Password: <input type="password" name="%s" id="%s"></label><br>'
                  '<label><input type="checkbox" name="%s" id="%s"> Remember me next time.</label><br>'
                  '<input type="submit" name="%s" id="%s" value="Log In"></form>'
                  % (html.escape(message), html.escape(self.path), user, ids("UserName"), pw, ids("Password"),
                     rm, ids("RememberMe"), btn, ids("LoginButton")))

    def do_GET(self):
        if urlsplit(self.path).path.lower() == "/newjob.aspx":
            self.login_form()
        else:
            self.page("Not Found", "", 404)

    def do_POST(self):
        data = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        url = urlsplit(self.path)
        if url.path.lower() == "/newjob.aspx":
            self.login(parse_qs(data.decode("utf-8"), keep_blank_values=True), parse_qs(url.query))
            return
        try:
            request = ET.fromstring(data).find("{%s}Body/{%s}%s" % (SOAP, TNS, OP))
        except ET.ParseError:
            request = None
        if request is None:
            self.reply(500, "text/xml", '<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body>'
                       '<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Unknown operation</faultstring>'
                       '</soap:Fault></soap:Body></soap:Envelope>' % SOAP)
            return
        values = {name: request.findtext("{%s}%s" % (TNS, name)) or "" for name in FIELDS}
        result = send_tracing(values)
        self.reply(200, "text/xml", '<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s" '
                   'xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema">'
                   '<soap:Body><%sResponse xmlns="%s"><%sResult>%s</%sResult></%sResponse></soap:Body></soap:Envelope>'
                   % (SOAP, OP, TNS, OP, escape(result), OP, OP))

    def login(self, form, query):
        user = form.get(LOGIN + "UserName", [""])[0]
        if args.accounts.get(user) != form.get(LOGIN + "Password", [""])[0]:
            self.login_form("Your login attempt was not successful. Please try again.")
            return
        job_class = html.escape(query.get("JobClass", [""])[0])
        order_id = query.get("OnlineOrderID", [""])[0]
        if not order_id:
            self.page("New Job", "<p>Job class: %s</p><p>No tracing was sent with this job.</p>" % job_class)
            return
        order = read_order(order_id)
        if order is None:
            self.page("Order Not Found", "<p>There is no order %s.</p>" % html.escape(order_id), 404)
            return
        self.page("New Job", '<p>Online order: <span id="OnlineOrderID">%s</span></p><p>Job class: %s</p>'
                  '<p>Job number: <span id="JobNumber">%s</span></p><p>Shape:</p><pre id="Shape">%s</pre>'
                  % (html.escape(order_id), job_class, html.escape(order["jobNumber"]), html.escape(order["shape"])))


if __name__ == "__main__":
    parser = argparse.ArgumentParser(description=__doc__)
    parser.add_argument("--port", type=int, default=8080)
    parser.add_argument("--account", action="append", default=[], metavar="USER:PASSWORD")
    parser.add_argument("--store", default="online-orders", help="folder of the accepted tracings")
    args = parser.parse_args()
    args.accounts = dict(a.split(":", 1) for a in args.account)
    os.makedirs(args.store, exist_ok=True)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("online.py: listening on http://127.0.0.1:%d" % args.port, flush=True)
    server.serve_forever()
