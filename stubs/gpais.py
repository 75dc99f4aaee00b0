#!/usr/bin/env python3
"""Stand-in for the GPAIS web service and for the TLS check service, served over HTTPS on 127.0.0.1.

- POST /o/vvs/srv/products/import and /o/vvs/zrn/journal/import: checks the upload as the service
  does (issued user name, RSA signature of "<subject code>|<Unix time in ms>" recovered with that
  user's public key, subject code of the file, time within a few minutes, file kind of the path);
  200 and the file kept in run/received/, or 401/400 with the reason.
- GET /v1/tlsinfo.json: the TLS version and cipher negotiated on this connection, as JSON.
- GET on any other path: 200; its Date header gives the service's time.

stubs/start.sh creates the certificate and the user's keys in run/ and starts this.
Usage: gpais.py RUN_DIR [PORT]
"""
import base64, http.server, json, os, ssl, subprocess, sys, tempfile, threading, time
import xml.etree.ElementTree as ET

RUN = os.path.abspath(sys.argv[1])
PORT = int(sys.argv[2]) if len(sys.argv) > 2 else 8443
KINDS = {
    "/o/vvs/srv/products/import": ("{urn:x-gpais:vvs:produktai}produktuSarasas", "produktai"),
    "/o/vvs/zrn/journal/import": ("{urn:x-gpais:vvs:zurnalas}irasuSarasas", "zurnalas"),
}
MAX_SKEW_MS = 5 * 60 * 1000
lock = threading.Lock()


def read(name):
    with open(os.path.join(RUN, name)) as f:
        return f.read().strip()


def recover(signature):
    """The data signed with the user's private key (PKCS#1 v1.5, no digest), or None."""
    with tempfile.NamedTemporaryFile() as sig:
        sig.write(signature)
        sig.flush()
        done = subprocess.run(["openssl", "pkeyutl", "-verifyrecover", "-pubin",
                               "-inkey", os.path.join(RUN, "public.pem"), "-in", sig.name],
                              capture_output=True)
    return done.stdout.decode("utf-8", "replace") if done.returncode == 0 else None


class Handler(http.server.BaseHTTPRequestHandler):
    def answer(self, status, body, kind="text/plain; charset=utf-8"):
        data = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        if self.path == "/v1/tlsinfo.json":
            cipher = self.connection.cipher()
            self.answer(200, json.dumps({"tls_version": self.connection.version(),
                                         "cipher_name": cipher[0], "cipher_bits": cipher[2]}),
                        "application/json")
        else:
            self.answer(200, "GPAIS stand-in\n")

    def check(self, body):
        """None when the upload is accepted, else (status, reason)."""
        root_tag, _ = KINDS[self.path]
        auth = self.headers.get("Authorization", "")
        if not auth.startswith("Basic "):
            return 401, "no Basic credentials"
        try:
            user, signature = base64.b64decode(auth[6:]).decode("utf-8").split(":", 1)
            signature = base64.b64decode(signature)
        except ValueError:
            return 401, "malformed credentials"
        if user != read("username"):
            return 401, "unknown user " + user
        signed = recover(signature)
        if signed is None or "|" not in signed:
            return 401, "signature does not verify with the user's key"
        code, millis = signed.rsplit("|", 1)
        try:
            root = ET.fromstring(body)
        except ET.ParseError as e:
            return 400, "not XML: %s" % e
        if root.tag != root_tag:
            return 400, "expected %s, got %s" % (root_tag, root.tag)
        subject = root.find(root_tag.split("}")[0] + "}subjektas")
        if subject is None or subject.get("kodas") != code:
            return 401, "signed code %s is not the file's subject code" % code
        if not millis.isdigit() or abs(time.time() * 1000 - int(millis)) > MAX_SKEW_MS:
            return 401, "signed time %s is not within 5 minutes" % millis
        return None

    def do_POST(self):
        if self.path not in KINDS:
            return self.answer(404, "no such service")
        body = self.rfile.read(int(self.headers.get("Content-Length", "0")))
        refused = self.check(body)
        if refused:
            return self.answer(refused[0], refused[1])
        with lock:
            folder = os.path.join(RUN, "received")
            os.makedirs(folder, exist_ok=True)
            name = "%s_%d_%d.xml" % (KINDS[self.path][1], time.time() * 1000, len(os.listdir(folder)))
            with open(os.path.join(folder, name), "wb") as f:
                f.write(body)
        self.answer(200, "accepted " + name)


context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(os.path.join(RUN, "cert.pem"), os.path.join(RUN, "key.pem"))
server = http.server.ThreadingHTTPServer(("127.0.0.1", PORT), Handler)
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()
