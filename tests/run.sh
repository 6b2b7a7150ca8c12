#!/usr/bin/env bash
# Installs what is missing, builds the solution and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! command -v mono >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete
fi
dotnet build Automation.slnx -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# The tests keep a registry of their own, so no trial registered on this machine is seen.
export MONO_REGISTRY_PATH="$(mktemp -d)"
mono "$runner" tests/Automation.Tests/bin/Debug/net48/Automation.Tests.dll -parallel none "$@"
