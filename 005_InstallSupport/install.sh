#!/usr/bin/env bash
# Installs the product as its setup program does: Installer1 gets an InstallContext holding the
# DP_TargetDir and DP_ProductID parameters, then Install and Commit run as installutil runs them.
# Mono's installutil gives an installer neither parameters nor a context, so Mono's C# shell
# drives it here.
#   install.sh [TARGET_DIR [PRODUCT_ID]]      install
#   install.sh uninstall                       uninstall
set -euo pipefail
dll="$(cd "$(dirname "$0")" && pwd)/bin/Debug/net48/InstallSupport.dll"
if [ "${1:-}" = uninstall ]; then
  exec csharp -r:System.Configuration.Install -r:"$dll" -e "
var installer = new InstallSupport.Installer1();
installer.Context = new System.Configuration.Install.InstallContext(null, new string[0]);
installer.Uninstall(new System.Collections.Hashtable());
System.Console.WriteLine(\"Uninstalled\");"
fi
target="${1:-/opt/automation/}"
product="${2:-{6A1C3E50-1F2B-4C8D-9E7A-000000000001\}}"
csharp -r:System.Configuration.Install -r:"$dll" -e "
var installer = new InstallSupport.Installer1();
installer.Context = new System.Configuration.Install.InstallContext(null, new[] { \"DP_TargetDir=$target\", \"DP_ProductID=$product\" });
var state = new System.Collections.Hashtable();
installer.Install(state);
installer.Commit(state);
System.Console.WriteLine(\"Installed: \" + state[\"TargetDir\"] + \" \" + state[\"ProductID\"]);"
