#!/usr/bin/env bash
# Starts the example web application: builds everything, starts the SQL Server stand-in on a
# fresh database (Frame's schema, the example's data and any further T-SQL scripts given),
# fastcgi-mono-server4 with example/ as the application, and nginx in front of it.
#
#   ./example.sh [start] [T-SQL scripts]    start (a running example is stopped first)
#   ./example.sh stop                       stop what start started
#
# Settings: the stand-in's port comes from the connection string in example/web.config;
# EXAMPLE_HTTP_PORT (8080) and EXAMPLE_FASTCGI_PORT (9000) are the loopback ports of nginx and
# fastcgi-mono-server4.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
RUN="$ROOT/run/example"
HTTP_PORT=${EXAMPLE_HTTP_PORT:-8080}
FASTCGI_PORT=${EXAMPLE_FASTCGI_PORT:-9000}
SQL_PORT=$(sed -n 's/.*127\.0\.0\.1,\([0-9]*\).*/\1/p' example/web.config | head -n 1)

stop() {
    for name in nginx fastcgi sqlserver; do
        if [ -f "$RUN/$name.pid" ]; then
            kill "$(cat "$RUN/$name.pid")" 2>/dev/null || true
            rm -f "$RUN/$name.pid"
        fi
    done
}

wait_port() {
    for _ in $(seq 300); do
        if ! kill -0 "$(cat "$RUN/$2.pid")" 2>/dev/null; then
            echo "$2 stopped; see $RUN/$2.log" >&2
            return 1
        fi
        if (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; then
            return 0
        fi
        sleep 0.2
    done
    echo "nothing listens on 127.0.0.1:$1; see $RUN" >&2
    return 1
}

ACTION=start
if [ "${1:-}" = stop ] || [ "${1:-}" = start ]; then
    ACTION=$1
    shift
fi
stop
if [ "$ACTION" = stop ]; then
    exit 0
fi

mkdir -p "$RUN/tmp"
dotnet build Frame.slnx
# The stand-in for the native encipher library, beside Frame.dll in the build output and in the
# example's bin: Mono finds it for [DllImport("encipher.dll")] by its file name.
gcc -shared -fPIC -O2 -Wall -o src/bin/Debug/net48/libencipher.so stubs/encipher/encipher.c
cp src/bin/Debug/net48/libencipher.so example/bin/

rm -f "$RUN"/example.db*
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll "$SQL_PORT" "$RUN/example.db" src/schema.sql example/data.sql "$@" > "$RUN/sqlserver.log" 2>&1 &
echo $! > "$RUN/sqlserver.pid"
wait_port "$SQL_PORT" sqlserver

MONO_IOMAP=all fastcgi-mono-server4 "/applications=/:$ROOT/example/" "/socket=tcp:127.0.0.1:$FASTCGI_PORT" > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
wait_port "$FASTCGI_PORT" fastcgi

# The workers run as the user who starts the example, so the temp paths under run/example/ are
# theirs wherever the clone lives (a private home included).
cat > "$RUN/nginx.conf" <<CONF
user $(id -un) $(id -gn);
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/tmp;
    fastcgi_temp_path $RUN/tmp;
    proxy_temp_path $RUN/tmp;
    uwsgi_temp_path $RUN/tmp;
    scgi_temp_path $RUN/tmp;
    server {
        listen 127.0.0.1:$HTTP_PORT;
        root $ROOT/example;
        location = / { return 302 /main.aspx; }
        location ~ \.(aspx|axd)\$ {
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
        location / { return 404; }
    }
}
CONF
nginx -c "$RUN/nginx.conf" -p "$RUN"
wait_port "$HTTP_PORT" nginx
echo "The example runs at http://127.0.0.1:$HTTP_PORT/ (stop it with ./example.sh stop)"
