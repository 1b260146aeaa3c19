#!/usr/bin/env bash
# Builds every part and runs the tests under Mono (a virtual X display for the forms).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build tests/Tests.csproj -c Release -nologo -v q
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd tests/bin/Release
xvfb-run -a mono "$runner" Tests.dll -parallel none -noshadow "$@"
