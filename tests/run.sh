#!/usr/bin/env bash
# Installs what is missing, builds the solution, starts the SQL Server and SMTP stand-ins and
# runs the tests under Mono (the web tests start the site with 003_AutomationInterface/site.sh).
set -euo pipefail
cd "$(dirname "$0")/.."
if ! command -v mono >/dev/null || [ ! -x /usr/lib/postgresql/15/bin/initdb ] || ! command -v nginx >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete postgresql nginx mono-fastcgi-server4
fi
dotnet build Automation.slnx -nologo -v q
stubs/SqlServer/start.sh
stubs/Smtp/start.sh
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# The tests keep a registry of their own, so no trial registered on this machine is seen.
export MONO_REGISTRY_PATH="$(mktemp -d)"
mono "$runner" tests/Automation.Tests/bin/Debug/net48/Automation.Tests.dll -parallel none "$@"
