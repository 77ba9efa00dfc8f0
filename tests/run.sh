#!/bin/bash
# Builds the solution and runs all tests under Mono (a virtual display for the dialogs).
set -e
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build CALLAZA.sln -nologo -v q
RUNNER=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
xvfb-run -a mono "$RUNNER" tests/bin/Debug/net48/CALLAZA.Tests.dll -noshadow -parallel none "$@"
