#!/bin/bash
# Builds the solution and runs all tests under Mono (a virtual display for the dialogs).
set -e
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
# The upgrade mail's host name points at this machine, where the test listens as its SMTP server.
grep -q mail.vendor.example /etc/hosts || echo "127.0.0.1 mail.vendor.example" >> /etc/hosts
dotnet build CALLAZA.sln -nologo -v q
RUNNER=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
xvfb-run -a mono "$RUNNER" tests/bin/Debug/net48/CALLAZA.Tests.dll -noshadow -parallel none "$@"
