#!/usr/bin/env bash
# Starts or stops the Automation Service with mono-service, in its build folder, which also holds
# Task.exe, the Foundation, AddIns/ and Cache/ (run `dotnet build` first).
#   service.sh start | stop
# mono-service runs here under a link to the Mono runtime named TaskHost: the service starts each
# run's Task.exe on the runtime it runs on, and on Mono a process is named after its runtime, so
# the product's checks that a run's process name starts with "Task" find the runs it started.
set -euo pipefail
dir="$(cd "$(dirname "$0")" && pwd)/bin/Debug/net48"
lock="${AUTOMATION_SERVICE_LOCK:-/tmp/AutomationService.lock}"
case "${1:-start}" in
  start)
    ln -f /usr/bin/mono-sgen "$dir/TaskHost" 2>/dev/null || cp /usr/bin/mono-sgen "$dir/TaskHost"
    cd "$dir"
    MONO_IOMAP=all nohup "$dir/TaskHost" /usr/lib/mono/4.5/mono-service.exe -d:"$dir" -l:"$lock" AutomationService.exe </dev/null >"$dir/service.log" 2>&1 &
    # Ready once the WCF API (its address in App.config) accepts connections.
    port=$(grep -o 'baseAddress="http://[^"]*' AutomationService.exe.config | sed -E 's|.*:([0-9]+)/.*|\1|')
    for i in $(seq 1 150); do (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.2; done
    echo "Automation Service started (pid $(cat "$lock"), API on port $port)"
    ;;
  stop)
    if [ -s "$lock" ]; then kill "$(cat "$lock")" && echo "Automation Service stopped"; fi
    ;;
esac
