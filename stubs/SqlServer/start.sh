#!/usr/bin/env bash
# Stand-in for Microsoft SQL Server, used where SQL Server can't be had: starts a private
# PostgreSQL cluster and the TDS listener (stubs/SqlServer) that carries out T-SQL on it.
#   start.sh [start]            init (if missing) + start PostgreSQL, build + start the listener
#   start.sh stop               stop both
#   start.sh create-db NAME     create an empty database (as an administrator would)
# Env: SQLSTUB_PORT (14330), SQLSTUB_LOGIN (sa), SQLSTUB_PASSWORD (Secret1),
#      SQLSTUB_DIR (/tmp/sqlserver-stub: PG data, socket, logs), SQLSTUB_PGPORT (54330),
#      SQLSTUB_LOG=1 logs every batch and its translation to $SQLSTUB_DIR/listener.log
set -euo pipefail
HERE="$(cd "$(dirname "$0")" && pwd)"
PORT="${SQLSTUB_PORT:-14330}"
LOGIN="${SQLSTUB_LOGIN:-sa}"
PASSWORD="${SQLSTUB_PASSWORD:-Secret1}"
DIR="${SQLSTUB_DIR:-/tmp/sqlserver-stub}"
PGPORT="${SQLSTUB_PGPORT:-54330}"
PGBIN="${PGBIN:-$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -1)}"
DATA="$DIR/pgdata"; SOCK="$DIR/sock"; OUT="$DIR/build"
PGCONN="Host=$SOCK;Port=$PGPORT;Username=postgres"

as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

build() {
  if [ ! -f "$OUT/SqlServer.dll" ] || [ -n "$(find "$HERE" -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' \) -newer "$OUT/SqlServer.dll")" ]; then
    dotnet build "$HERE/SqlServer.csproj" -c Release -o "$OUT" -nologo -v q >"$DIR/build.log" 2>&1 || { cat "$DIR/build.log"; exit 1; }
  fi
}

start_pg() {
  mkdir -p "$DIR" "$SOCK"
  if [ "$(id -u)" = 0 ]; then chown postgres "$DIR" "$SOCK"; fi
  if [ ! -f "$DATA/PG_VERSION" ]; then
    as_pg "$PGBIN/initdb" -D "$DATA" -U postgres -A trust -E UTF8 --locale=C.UTF-8 >"$DIR/initdb.log" 2>&1 || { cat "$DIR/initdb.log"; exit 1; }
  fi
  if ! as_pg "$PGBIN/pg_ctl" -D "$DATA" status >/dev/null 2>&1; then
    as_pg "$PGBIN/pg_ctl" -D "$DATA" -l "$DIR/postgres.log" -w -t 60 \
      -o "-p $PGPORT -k $SOCK -c listen_addresses='' -c fsync=off -c max_connections=200" start >/dev/null
  fi
}

stop_all() {
  if [ -f "$DIR/listener.pid" ]; then
    kill "$(cat "$DIR/listener.pid")" 2>/dev/null || true; rm -f "$DIR/listener.pid"
  fi
  if [ -f "$DATA/PG_VERSION" ]; then as_pg "$PGBIN/pg_ctl" -D "$DATA" -m fast stop >/dev/null 2>&1 || true; fi
}

case "${1:-start}" in
  stop) stop_all ;;
  create-db)
    start_pg; build
    dotnet "$OUT/SqlServer.dll" --pg "$PGCONN" --create-db "$2" ;;
  start)
    start_pg; build
    if [ -f "$DIR/listener.pid" ] && kill -0 "$(cat "$DIR/listener.pid")" 2>/dev/null; then exit 0; fi
    nohup dotnet "$OUT/SqlServer.dll" --port "$PORT" --login "$LOGIN" --password "$PASSWORD" --pg "$PGCONN" ${SQLSTUB_LOG:+--log} \
      >"$DIR/listener.log" 2>&1 < /dev/null &
    echo $! >"$DIR/listener.pid"
    for _ in $(seq 1 150); do
      if (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; then echo "SQL Server stand-in on 127.0.0.1,$PORT"; exit 0; fi
      kill -0 "$(cat "$DIR/listener.pid")" 2>/dev/null || break
      sleep 0.2
    done
    echo "listener did not start:"; cat "$DIR/listener.log"; exit 1 ;;
  *) echo "usage: $0 [start|stop|create-db NAME]"; exit 2 ;;
esac
