#!/usr/bin/env bash
# Installs what is missing and starts, each only if it is not running yet, what the tests and the
# example need: PostgreSQL with the game's database, Azurite's queue service, and the dictionary
# stand-in (stubs/Lookup).
set -euo pipefail
cd "$(dirname "$0")/.."
export DataConnectionString="${DataConnectionString:-UseDevelopmentStorage=true}"
state=/tmp/wordgrid
mkdir -p "$state"

if ! compgen -G "/usr/lib/postgresql/*/bin/postgres" >/dev/null || [ ! -e /usr/share/dict/words ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql wamerican >/dev/null
fi
azurite=/opt/azurite/node_modules/.bin/azurite-queue
[ -x "$azurite" ] || npm install --silent --prefix /opt/azurite azurite@3.37.0

version=$(ls /etc/postgresql | sort -n | tail -n 1)
if ! pg_isready -q; then
    # A server killed with the machine leaves its pid and socket lock files behind, and on a new boot
    # that pid can be another process: pg_ctlcluster would then take the cluster for running.
    pid=$(head -n 1 "/var/lib/postgresql/$version/main/postmaster.pid" 2>/dev/null || true)
    if [ -n "$pid" ] && [ "$(ps -o comm= -p "$pid" || true)" != postgres ]; then
        rm -f "/var/lib/postgresql/$version/main/postmaster.pid" /var/run/postgresql/.s.PGSQL.5432*
    fi
    pg_ctlcluster "$version" main start
fi
if ! su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = 'wordgrid'\"" | grep -q 1; then
    su postgres -c "psql -q -c \"CREATE ROLE wordgrid LOGIN PASSWORD 'wordgrid'\" -c 'CREATE DATABASE wordgrid OWNER wordgrid'"
    PGPASSWORD=wordgrid psql -q -h localhost -U wordgrid -d wordgrid -f WordGridGame/src/WordGridGame/schema.sql
fi

if ! (exec 3<>/dev/tcp/127.0.0.1/10001) 2>/dev/null; then
    setsid nohup "$azurite" --skipApiVersionCheck --inMemoryPersistence --silent --queuePort 10001 \
        >"$state/azurite.log" 2>&1 </dev/null &
    for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/10001) 2>/dev/null && break; sleep 0.2; done
fi

if ! pgrep -f "$state/lookup/Lookup.dll" >/dev/null; then
    dotnet build -v q -nologo stubs/Lookup/Lookup.csproj -o "$state/lookup" >/dev/null
    setsid nohup dotnet "$state/lookup/Lookup.dll" >"$state/lookup.log" 2>&1 </dev/null &
fi
