#!/usr/bin/env bash
# Builds Frame, its stand-ins and the tests, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build Frame.slnx
dotnet test Frame.slnx --no-build
