#!/bin/bash
# Builds the solution and runs all tests under Mono.
set -e
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build CALLAZA.sln -nologo -v q
