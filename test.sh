#!/usr/bin/env bash
# Builds Frame, its stand-ins, the example and the tests, starts the example (the SQL Server
# stand-in on a fresh database with Frame's schema, the example's and the tests' data, and the
# example site), runs the tests under Mono, stops what it started and exits with the tests'
# status.
set -euo pipefail
cd "$(dirname "$0")"

# The example's start builds everything and starts the SQL Server stand-in (with the tests'
# tables too), fastcgi-mono-server4 and nginx; the tests use both.
trap './example.sh stop' EXIT
./example.sh start tests/data.sql

dotnet test Frame.slnx --no-build
