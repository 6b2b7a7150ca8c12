#!/usr/bin/env bash
# Installs what is missing, builds the solution, starts the SQL Server and SMTP stand-ins and
# runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! command -v mono >/dev/null || [ ! -x /usr/lib/postgresql/15/bin/initdb ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete postgresql
fi
dotnet build Automation.slnx -nologo -v q
stubs/SqlServer/start.sh
stubs/Smtp/start.sh
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# The tests keep a registry of their own, so no trial registered on this machine is seen.
export MONO_REGISTRY_PATH="$(mktemp -d)"
mono "$runner" tests/Automation.Tests/bin/Debug/net48/Automation.Tests.dll -parallel none "$@"
