#!/usr/bin/env python3
# Stand-in for a frame tracer: speaks the elensCom tracer protocol over TCP on 127.0.0.1:PORT.
"""Usage: tracer.py PORT [tracing options]; then one line of tracing options per further tracing on stdin.

Waits for the host (Port 127.0.0.1:PORT), sends REQ=INI, prints the host's answer, then sends
each tracing and prints ACK or NAK.
"""
import argparse
import math
import shlex
import socket
import sys

FS, GS, ACK, NAK = b"\x1c", b"\x1d", b"\x06", b"\x15"

parser = argparse.ArgumentParser(description="tracing options")
parser.add_argument("--job", help="job number (omitted: no JOB record)")
parser.add_argument("--dbl", type=float, default=18.0, help="DBL in mm")
parser.add_argument("--side", choices=["R", "L", "B"], default="R",
                    help="B: the shape as right side and its mirror as left side")
shape = parser.add_mutually_exclusive_group()
shape.add_argument("--radii", help="file of radii in mm, one per line")
shape.add_argument("--box", nargs=2, type=float, metavar=("A", "B"), help="ellipse A x B mm")
parser.add_argument("--points", type=int, default=400, help="points for --box")
parser.add_argument("--zdata", action="store_true", help="add z data (sag of a 4 D base curve)")
parser.add_argument("--format", type=int, default=1, help="TRCFMT format number")


def radii(opt):
    """Radii in mm, point i at 360*i/N degrees counter-clockwise from 12 o'clock, seen from the front."""
    if opt.radii:
        with open(opt.radii) as f:
            return [float(s) for s in f if s.strip()]
    a, b = (opt.box or [50.0, 30.0])
    a, b = a / 2, b / 2
    n = opt.points
    return [1 / math.hypot(math.sin(t) / a, math.cos(t) / b)
            for t in (2 * math.pi * i / n for i in range(n))]


def side_records(label, fmt, side, values):
    """Header TRCFMT/ZFMT, then R=/Z= records of 10 values in 1/100 mm."""
    rec = ["%sFMT=%d;%d;E;%s;F" % (label, fmt, len(values), side)]
    hundredths = [str(int(round(v * 100))) for v in values]
    key = "R" if label == "TRC" else "Z"
    for i in range(0, len(hundredths), 10):
        rec.append(key + "=" + ";".join(hundredths[i:i + 10]))
    return rec


def tracing(opt):
    r = radii(opt)
    n = len(r)
    sides = {"R": [("R", r)], "L": [("L", r)],
             "B": [("R", r), ("L", [r[(n - i) % n] for i in range(n)])]}[opt.side]
    rec = [] if opt.job is None else ["JOB=" + opt.job]
    rec.append("DBL=%.2f" % opt.dbl)
    base = 530.0 / 4  # sphere radius of a 4 D base curve, mm
    for side, values in sides:
        rec += side_records("TRC", opt.format, side, values)
        if opt.zdata:
            rec += side_records("Z", 1, side, [base - math.sqrt(base * base - v * v) for v in values])
    return rec


def send(sock, records):
    sock.sendall(FS + "".join(r + "\r\n" for r in records).encode("ascii") + GS)


def reply(f):
    """The next ACK or NAK from the host."""
    while True:
        b = f.read(1)
        if b in (ACK, NAK):
            return "ACK" if b == ACK else "NAK"
        if not b:
            return "closed"


def message(f):
    """The records of the next message from the host."""
    data = b""
    while f.read(1) not in (FS, b""):
        pass
    while True:
        b = f.read(1)
        if b in (GS, b""):
            return data.decode("ascii").split("\r\n")[:-1]
        data += b


def main():
    port = int(sys.argv[1])
    first = parser.parse_args(sys.argv[2:])
    srv = socket.socket()
    srv.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    srv.bind(("127.0.0.1", port))
    srv.listen(1)
    print("listening on 127.0.0.1:%d" % port, flush=True)
    sock, _ = srv.accept()
    f = sock.makefile("rb")
    send(sock, ["REQ=INI"])
    print("REQ=INI:", reply(f), flush=True)
    for r in message(f):
        print(r, flush=True)
    sock.sendall(ACK)
    send(sock, tracing(first))
    print(reply(f), flush=True)
    for line in sys.stdin:
        try:
            opt = parser.parse_args(shlex.split(line))
        except SystemExit:  # argparse has printed what is wrong with the line
            continue
        send(sock, tracing(opt))
        print(reply(f), flush=True)
    sock.close()
    srv.close()


if __name__ == "__main__":
    main()
