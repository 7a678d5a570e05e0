#!/usr/bin/env python3
"""Stand-in for the server that publishes the equipment catalogue updates (the folder that the
program's setting EquipmentDataUrl names, read by EquipmentDatabaseUpdater through LanlevioServer).

Serves on loopback, under /EquipmentData/ (the names Lanlevio.Equipment.EquipmentName gives):
  index.xml, indexInverter.xml   the shipped indexes (002_PVA/EquipmentData/ModulesIndex.xml,
      InvertersIndex.xml) with DataVersion raised by --newer (default 1), so an update is offered
  sakdj4658.zip, sakdj4658i.zip  archives holding the shipped catalogues (Modules.xml, Inverters.xml)
      at their top level as sakdj4658.bin, sakdj4658i.bin
  /EquipmentData/ itself         the list of those names (the program's availability check)
Usage: python3 serve.py [--port N] [--newer K]
  (port default 8472, the program's default; 0 = any free port).
Prints "port N" once listening.
"""
import argparse, io, os, zipfile
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

FOLDER = "/EquipmentData/"
DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "..", "002_PVA", "EquipmentData")


def newer_index(path, newer):
    """The index at path with its DataVersion raised by newer."""
    root = ET.parse(path).getroot()
    version = root.find("DataVersion")
    version.text = str(int(version.text) + newer)
    return ET.tostring(root, encoding="utf-8", xml_declaration=True)


def archive(path, name):
    """A zip archive holding the file at path as name."""
    buffer = io.BytesIO()
    with zipfile.ZipFile(buffer, "w", zipfile.ZIP_DEFLATED) as z:
        z.write(path, name)
    return buffer.getvalue()


def build_files(data, newer):
    return {
        "index.xml": newer_index(os.path.join(data, "ModulesIndex.xml"), newer),
        "indexInverter.xml": newer_index(os.path.join(data, "InvertersIndex.xml"), newer),
        "sakdj4658.zip": archive(os.path.join(data, "Modules.xml"), "sakdj4658.bin"),
        "sakdj4658i.zip": archive(os.path.join(data, "Inverters.xml"), "sakdj4658i.bin"),
    }


class Handler(BaseHTTPRequestHandler):
    files = {}

    def answer(self, with_body):
        path = self.path.split("?")[0]
        if path == FOLDER:
            code, body, ctype = 200, "\n".join(sorted(self.files)).encode("utf-8"), "text/plain"
        elif path.startswith(FOLDER) and path[len(FOLDER):] in self.files:
            name = path[len(FOLDER):]
            code, body = 200, self.files[name]
            ctype = "application/zip" if name.endswith(".zip") else "text/xml"
        else:
            code, body, ctype = 404, b"not found", "text/plain"
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if with_body:
            self.wfile.write(body)

    def do_GET(self):
        self.answer(True)

    def do_HEAD(self):
        self.answer(False)

    def log_message(self, *args):
        pass


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8472)
    parser.add_argument("--newer", type=int, default=1)
    args = parser.parse_args()
    Handler.files = build_files(DATA, args.newer)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("port %d" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
