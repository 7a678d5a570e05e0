#!/usr/bin/env python3
"""Stand-in for the online roof measurement tool and the USGS elevation point query service.

Serves on loopback:
  /Pva/RoofMeasurementTool/RoofMeasurementToolPvaLoader  the tool's page (roof-tool.html) after the
      form login the program POSTs (username, password)
  /epqs/v1/json?x=<longitude>&y=<latitude>  {"value": <elevation in meters>}, bilinear over the small
      grid below; -1000000 (no data) outside it
Usage: python3 serve.py [--port N]   (default 8471, the program's default; 0 = any free port).
Prints "port N" once listening.
"""
import argparse, json, os, sys, urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

LOADER_PATH = "/Pva/RoofMeasurementTool/RoofMeasurementToolPvaLoader"
ELEVATION_PATH = "/epqs/v1/json"
NO_DATA = -1000000
PAGE = os.path.join(os.path.dirname(os.path.abspath(__file__)), "roof-tool.html")

# Coarse elevation grid (meters): rows latitude 30..45 N step 5, columns longitude -120..-75 step 15.
LAT0, LON0, LAT_STEP, LON_STEP = 30.0, -120.0, 5.0, 15.0
GRID = [
    [150.0, 1100.0, 300.0, 60.0],     # 30 N
    [400.0, 1900.0, 350.0, 120.0],    # 35 N
    [1300.0, 1600.0, 250.0, 200.0],   # 40 N
    [1200.0, 1000.0, 300.0, 250.0],   # 45 N
]


def elevation(lat, lon):
    """Bilinear interpolation in GRID; NO_DATA outside it."""
    r, c = (lat - LAT0) / LAT_STEP, (lon - LON0) / LON_STEP
    if not (0 <= r <= len(GRID) - 1 and 0 <= c <= len(GRID[0]) - 1):
        return NO_DATA
    r0, c0 = min(int(r), len(GRID) - 2), min(int(c), len(GRID[0]) - 2)
    fr, fc = r - r0, c - c0
    top = GRID[r0][c0] * (1 - fc) + GRID[r0][c0 + 1] * fc
    bottom = GRID[r0 + 1][c0] * (1 - fc) + GRID[r0 + 1][c0 + 1] * fc
    return round(top * (1 - fr) + bottom * fr, 2)


class Handler(BaseHTTPRequestHandler):
    def send(self, code, body, ctype):
        data = body.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def loader(self, form):
        if not form.get("username") or not form.get("password"):
            return self.send(401, "login required", "text/plain")
        with open(PAGE, encoding="utf-8") as f:
            self.send(200, f.read(), "text/html; charset=utf-8")

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        query = urllib.parse.parse_qs(url.query)
        if url.path == ELEVATION_PATH:
            try:
                lon, lat = float(query["x"][0]), float(query["y"][0])
            except (KeyError, ValueError):
                return self.send(400, "x and y required", "text/plain")
            return self.send(200, json.dumps({"value": elevation(lat, lon)}), "application/json")
        self.send(404, "not found", "text/plain")

    def do_POST(self):
        url = urllib.parse.urlsplit(self.path)
        length = int(self.headers.get("Content-Length") or 0)
        form = urllib.parse.parse_qs(self.rfile.read(length).decode("ascii", "replace"))
        if url.path == LOADER_PATH:
            return self.loader(form)
        self.send(404, "not found", "text/plain")

    def log_message(self, *args):
        pass


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8471)
    server = ThreadingHTTPServer(("127.0.0.1", parser.parse_args().port), Handler)
    print("port %d" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
