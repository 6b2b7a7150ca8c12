#!/usr/bin/env bash
# Starts the stand-in SMTP server (for the mail server of the product's EmailSetting) in the
# background, building it first when its build is missing or older than its source, and waits
# until it accepts connections on 127.0.0.1. No STARTTLS: the product's EnableSsl stays false.
#   SMTP_PORT      port (default 2525)
#   SMTP_DIR       folder for the stored .eml messages (default /tmp/automation-smtp/mail)
#   SMTP_LOGIN, SMTP_PASSWORD   when both set, AUTH must use them (otherwise any AUTH passes)
#   SMTP_RUN_DIR   where the pid file and the log go (default /tmp/automation-smtp)
# Stop it with stop.sh (same SMTP_PORT / SMTP_RUN_DIR).
set -euo pipefail
here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
port="${SMTP_PORT:-2525}"
run_dir="${SMTP_RUN_DIR:-/tmp/automation-smtp}"
mail_dir="${SMTP_DIR:-$run_dir/mail}"
pid_file="$run_dir/smtp-$port.pid"
log_file="$run_dir/smtp-$port.log"
dll="$here/bin/Release/net10.0/Smtp.dll"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1 DOTNET_SKIP_FIRST_TIME_EXPERIENCE=1

mkdir -p "$run_dir" "$mail_dir"

if [[ -f "$pid_file" ]] && kill -0 "$(cat "$pid_file")" 2>/dev/null; then
  echo "smtp stub already running (pid $(cat "$pid_file")) on port $port"
  exit 0
fi

if [[ ! -f "$dll" || -n "$(find "$here" -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer "$dll")" ]]; then
  dotnet build "$here/Smtp.csproj" -c Release -nologo -v quiet >"$run_dir/build.log" 2>&1 \
    || { cat "$run_dir/build.log" >&2; echo "smtp stub: build failed" >&2; exit 1; }
fi

args=("$port" "$mail_dir")
if [[ -n "${SMTP_LOGIN:-}" || -n "${SMTP_PASSWORD:-}" ]]; then
  args+=(--login "${SMTP_LOGIN:-}" --password "${SMTP_PASSWORD:-}")
fi

nohup dotnet "$dll" "${args[@]}" >"$log_file" 2>&1 </dev/null &
echo $! >"$pid_file"

for _ in $(seq 1 100); do
  if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
    echo "smtp stub listening on 127.0.0.1:$port (pid $(cat "$pid_file")), mail in $mail_dir, log $log_file"
    exit 0
  fi
  if ! kill -0 "$(cat "$pid_file")" 2>/dev/null; then
    cat "$log_file" >&2
    echo "smtp stub exited during start" >&2
    rm -f "$pid_file"
    exit 1
  fi
  sleep 0.1
done
echo "smtp stub did not open port $port in time; log: $log_file" >&2
exit 1
