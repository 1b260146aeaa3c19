#!/usr/bin/env bash
# Builds every part and runs the tests under Mono (a virtual X display for the forms).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build tests/Tests.csproj -c Release -nologo -v q
# The runner is copied beside the tests, so that the programs' Application.StartupPath (where
# they keep Task Info, Backup Info and their other folders) is the test folder.
cp -u "$HOME"/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/* tests/bin/Release/
cd tests/bin/Release
log=$(mktemp)
status=0
xvfb-run -a -s "-screen 0 1280x1024x24" mono xunit.console.exe Tests.dll -parallel none -noshadow "$@" | tee "$log" || status=$?
# The summary again as one plain line: passed, failed.
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$log" |
  while read -r total errors failed skipped; do
    echo "tests: $((total - errors - failed - skipped)) passed, $((errors + failed)) failed, $skipped skipped"
  done
rm -f "$log"
exit "$status"
