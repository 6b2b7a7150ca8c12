#!/usr/bin/env bash
# Stops the stand-in SMTP server that start.sh started (same SMTP_PORT / SMTP_RUN_DIR).
set -euo pipefail
port="${SMTP_PORT:-2525}"
run_dir="${SMTP_RUN_DIR:-/tmp/automation-smtp}"
pid_file="$run_dir/smtp-$port.pid"
[[ -f "$pid_file" ]] || { echo "smtp stub not running on port $port (no $pid_file)"; exit 0; }
pid="$(cat "$pid_file")"
if kill -0 "$pid" 2>/dev/null; then
  kill "$pid"
  for _ in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
  kill -0 "$pid" 2>/dev/null && kill -9 "$pid"
fi
rm -f "$pid_file"
echo "smtp stub on port $port stopped"
