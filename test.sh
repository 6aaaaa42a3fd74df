#!/usr/bin/env bash
# Builds Frame, its stand-ins and the tests, starts the SQL Server stand-in on a fresh
# database (Frame's schema and the tests' data), runs the tests under Mono, stops the stand-in
# and exits with the tests' status.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build Frame.slnx
# The stand-in for the native encipher library, beside Frame.dll: Mono finds it for
# [DllImport("encipher.dll")] by its file name.
gcc -shared -fPIC -O2 -Wall -o src/bin/Debug/net48/libencipher.so stubs/encipher/encipher.c

# The port comes from the tests' connection string.
PORT=$(sed -n 's/.*127\.0\.0\.1,\([0-9]*\).*/\1/p' tests/App.config | head -n 1)
RUN=run/test
mkdir -p "$RUN"
rm -f "$RUN"/frame.db*
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll "$PORT" "$RUN/frame.db" src/schema.sql tests/data.sql > "$RUN/sqlserver.log" 2>&1 &
SQLSERVER=$!
trap 'kill $SQLSERVER 2>/dev/null || true' EXIT
for _ in $(seq 100); do
    if ! kill -0 "$SQLSERVER" 2>/dev/null; then
        cat "$RUN/sqlserver.log"
        exit 1
    fi
    if (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; then
        break
    fi
    sleep 0.2
done

dotnet test Frame.slnx --no-build
