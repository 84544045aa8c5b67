#!/usr/bin/env bash
# Makes the local PostgreSQL that stands in for the Oracle database ready (run as root; idempotent):
# starts the cluster on port 5432 (creating one if there is none), listening on the loopback only;
# creates the role and database of the DBConnection setting
# (Host=127.0.0.1;Port=5432;Username=lodr;Password=lodr;Database=lodr); makes password sign-in
# over TCP on 127.0.0.1 work; then drops and recreates the database and loads, as that role,
# the stand-in's stubs/Oracle.ManagedDataAccess/oracle_compat.sql and then database/schema.sql.
set -euo pipefail

DB_PORT=5432
DB_USER=lodr
DB_PASSWORD=lodr
DB_NAME=lodr

root="$(cd "$(dirname "$0")/.." && pwd)"

as_postgres() {
    if [ "$(id -u)" = 0 ]; then (cd / && runuser -u postgres -- "$@"); else (cd / && sudo -u postgres "$@"); fi
}
admin_sql() { as_postgres psql -X -q -v ON_ERROR_STOP=1 -p "$DB_PORT" -d postgres -tA "$@"; }
lodr_psql() { PGPASSWORD="$DB_PASSWORD" PGOPTIONS="-c client_min_messages=warning" psql -X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$DB_PORT" -U "$DB_USER" "$@"; }

# The cluster on our port: "version name status", or nothing.
cluster="$(pg_lsclusters -h | awk -v port="$DB_PORT" '$3 == port { print $1, $2, $4; exit }')"
if [ -z "$cluster" ]; then
    version="$(ls /usr/lib/postgresql | sort -V | tail -n 1)"
    [ -n "$version" ] || { echo "setup.sh: no PostgreSQL server installed" >&2; exit 1; }
    name=main
    [ ! -e "/etc/postgresql/$version/main" ] || name=lodr
    pg_createcluster "$version" "$name" --port "$DB_PORT"
    echo "listen_addresses = '127.0.0.1'" > "/etc/postgresql/$version/$name/conf.d/listen.conf"
    cluster="$version $name down"
fi
read -r version name status <<<"$cluster"
if [ "$status" != online ]; then
    pg_ctlcluster "$version" "$name" start
fi
for _ in $(seq 1 30); do
    pg_isready -q -h 127.0.0.1 -p "$DB_PORT" && break
    sleep 1
done
pg_isready -q -h 127.0.0.1 -p "$DB_PORT" || { echo "setup.sh: PostgreSQL does not answer on 127.0.0.1:$DB_PORT" >&2; exit 1; }

# Loopback only.
listen="$(admin_sql -c "SHOW listen_addresses")"
if [ "$listen" != localhost ] && [ "$listen" != 127.0.0.1 ]; then
    admin_sql -c "ALTER SYSTEM SET listen_addresses = '127.0.0.1'"
    pg_ctlcluster "$version" "$name" restart
    pg_isready -q -t 30 -h 127.0.0.1 -p "$DB_PORT"
fi

# Role and a fresh database owned by it.
admin_sql <<SQL
SET client_min_messages = warning;
SELECT format('CREATE ROLE %I LOGIN', '$DB_USER') WHERE NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = '$DB_USER') \gexec
ALTER ROLE "$DB_USER" LOGIN PASSWORD '$DB_PASSWORD';
DROP DATABASE IF EXISTS "$DB_NAME" WITH (FORCE);
CREATE DATABASE "$DB_NAME" OWNER "$DB_USER" TEMPLATE template0 ENCODING 'UTF8' LC_COLLATE 'C' LC_CTYPE 'C';
SQL

# Password sign-in over TCP from 127.0.0.1: Debian's pg_hba.conf has a scram-sha-256 line for it;
# if sign-in fails all the same, put one first and reload.
if ! lodr_psql -d "$DB_NAME" -c "SELECT 1" >/dev/null 2>&1; then
    hba="$(admin_sql -c "SHOW hba_file")"
    sed -i "1i host all all 127.0.0.1/32 scram-sha-256" "$hba"
    admin_sql -c "SELECT pg_reload_conf()" >/dev/null
    lodr_psql -d "$DB_NAME" -c "SELECT 1" >/dev/null
fi

# The stand-in's Oracle names, then the project's schema, as the owner.
lodr_psql -d "$DB_NAME" \
    -f "$root/stubs/Oracle.ManagedDataAccess/oracle_compat.sql" \
    -f "$root/database/schema.sql"
echo "setup.sh: database $DB_NAME ready on 127.0.0.1:$DB_PORT"
