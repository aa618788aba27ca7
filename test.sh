#!/usr/bin/env bash
# Builds everything (the stand-ins in stubs/ too) and runs the tests under Mono, in a virtual X
# display, with the per-user folders the stand-ins write to pointed at a temporary folder.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Jigsaw.slnx -nologo -v quiet
export XDG_CONFIG_HOME=$(mktemp -d)
cd tests/bin/Debug/net48
xvfb-run -a -s "-screen 0 1024x768x24" mono --debug xunit.console.exe Tests.dll -appdomains denied -nologo "$@"
