#!/bin/bash
# Builds the solution and runs all tests under Mono (a virtual display for the dialogs).
set -e
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
# The upgrade mail's host name points at this machine, where the test listens as its SMTP server.
grep -q mail.vendor.example /etc/hosts || echo "127.0.0.1 mail.vendor.example" >> /etc/hosts
dotnet build CALLAZA.sln -nologo -v q
# The sink's certificate for the upgrade mail's STARTTLS.
B=tests/bin/Debug/net48
openssl req -x509 -newkey rsa:2048 -nodes -subj /CN=mail.vendor.example -days 2 -keyout $B/sink.key -out $B/sink.pem 2>/dev/null
openssl pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -in $B/sink.pem -inkey $B/sink.key -out $B/sink.pfx -passout pass:
RUNNER=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
xvfb-run -a mono "$RUNNER" $B/CALLAZA.Tests.dll -noshadow -parallel none "$@"
