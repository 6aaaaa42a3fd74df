#!/usr/bin/env bash
# Builds Frame, its stand-ins and the tests, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build Frame.slnx
# The stand-in for the native encipher library, beside Frame.dll: Mono finds it for
# [DllImport("encipher.dll")] by its file name.
gcc -shared -fPIC -O2 -Wall -o src/bin/Debug/net48/libencipher.so stubs/encipher/encipher.c
dotnet test Frame.slnx --no-build
