# Stands in for the telemetry collector, for tries and tests on this machine.
# Usage: python3 stubs/telemetry_collector.py PORT OUTFILE
# Listens on 127.0.0.1 only. Accepts POST {"events":[...]} at the path TelemetryClient posts to,
# checks each event's envelope fields and appends each event as one JSON line to OUTFILE.
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

PATH = "/api/v1/screenshot/events"  # path part of TelemetryClient.Endpoint
# Field name -> expected JSON type, as TelemetryClient.Track builds the envelope.
REQUIRED = {
    "schema_version": int, "event_id": str, "installation_id": str, "session_id": str,
    "event_name": str, "occurred_at_utc": str, "app_version": str, "build_time_utc": str,
    "os_family": str, "os_major": str, "properties": dict,
}
OPTIONAL = {"os_version": str}  # written only when the OS version is known


def check_event(event):
    """Returns None for a good event, else a short reason."""
    if not isinstance(event, dict):
        return "event is not an object"
    for name, kind in REQUIRED.items():
        if name not in event:
            return "missing " + name
        value = event[name]
        if not isinstance(value, kind) or (kind is int and isinstance(value, bool)):
            return name + " is not " + kind.__name__
    for name, kind in OPTIONAL.items():
        if name in event and not isinstance(event[name], kind):
            return name + " is not " + kind.__name__
    return None


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body):
        data = json.dumps(body).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        if self.path != PATH:
            return self.answer(404, {"error": "not found"})
        raw = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        try:
            body = json.loads(raw.decode("utf-8"))
        except ValueError:
            return self.answer(400, {"error": "body is not JSON"})
        events = body.get("events") if isinstance(body, dict) else None
        if not isinstance(events, list):
            return self.answer(400, {"error": "no events list"})
        for i, event in enumerate(events):
            reason = check_event(event)
            if reason:
                return self.answer(400, {"error": "event %d: %s" % (i, reason)})
        with open(OUTFILE, "a", encoding="utf-8") as out:
            for event in events:
                out.write(json.dumps(event) + "\n")
            out.flush()
        self.answer(200, {"accepted": len(events)})

    def refuse(self):
        self.answer(405, {"error": "method not allowed"})

    do_GET = do_PUT = do_DELETE = do_PATCH = refuse

    def log_message(self, fmt, *args):
        # One line per request on stderr, e.g. "127.0.0.1 POST /api/... 200".
        sys.stderr.write("%s %s\n" % (self.client_address[0], fmt % args))


if __name__ == "__main__":
    if len(sys.argv) != 3:
        sys.exit("usage: telemetry_collector.py PORT OUTFILE")
    OUTFILE = sys.argv[2]
    HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
