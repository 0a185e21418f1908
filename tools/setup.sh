#!/usr/bin/env bash
# Installs what is missing, starts MariaDB, creates the database and builds the solution.
# Usage: tools/setup.sh [--reset]   (--reset reloads the schema and seed)
# Settings: BRIVARIX_DB_NAME, BRIVARIX_DB_USER, BRIVARIX_DB_PASSWORD (all default to brivarix),
#           BRIVARIX_NO_BUILD=1 skips the build.
set -euo pipefail
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
DB="${BRIVARIX_DB_NAME:-brivarix}"
DB_USER="${BRIVARIX_DB_USER:-brivarix}"
DB_PASS="${BRIVARIX_DB_PASSWORD:-brivarix}"
RESET=0
[ "${1:-}" = "--reset" ] && RESET=1

# 1. Debian packages, only those missing.
missing=()
for pkg in mono-devel libmono-system-web4.0-cil mono-fastcgi-server4 nginx-light mariadb-server curl; do
  dpkg -s "$pkg" >/dev/null 2>&1 || missing+=("$pkg")
done
if [ ${#missing[@]} -gt 0 ]; then
  echo "setup: installing ${missing[*]}"
  export DEBIAN_FRONTEND=noninteractive
  apt-get update
  apt-get install -y "${missing[@]}"
fi
command -v node >/dev/null || echo "setup: warning: node is missing (the tests need it)" >&2

# 2. MariaDB running?
if ! mysqladmin ping >/dev/null 2>&1; then
  echo "setup: starting MariaDB"
  service mariadb start >/dev/null 2>&1 || true
  if ! mysqladmin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    setsid nohup mysqld_safe >/dev/null 2>&1 < /dev/null &
  fi
  for _ in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
  mysqladmin ping >/dev/null 2>&1 || { echo "setup: MariaDB does not answer" >&2; exit 1; }
fi

# 3. Database and user.
mysql -uroot <<SQL
CREATE DATABASE IF NOT EXISTS \`$DB\` CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS '$DB_USER'@'127.0.0.1' IDENTIFIED BY '$DB_PASS';
CREATE USER IF NOT EXISTS '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASS';
GRANT ALL PRIVILEGES ON \`$DB\`.* TO '$DB_USER'@'127.0.0.1';
GRANT ALL PRIVILEGES ON \`$DB\`.* TO '$DB_USER'@'localhost';
FLUSH PRIVILEGES;
SQL

# 4. Schema and seed, on --reset or when the database is empty.
tables=$(mysql -uroot -N -e "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema='$DB'")
if [ "$RESET" = 1 ] || [ "$tables" = 0 ]; then
  SQLDIR="$ROOT/stubs/SyvonixVistaCmn"
  if [ -f "$SQLDIR/schema.sql" ] && [ -f "$SQLDIR/seed.sql" ]; then
    echo "setup: loading schema.sql and seed.sql into $DB"
    mysql -uroot -e "DROP DATABASE IF EXISTS \`$DB\`; CREATE DATABASE \`$DB\` CHARACTER SET utf8mb4;"
    mysql -uroot "$DB" < "$SQLDIR/schema.sql"
    mysql -uroot "$DB" < "$SQLDIR/seed.sql"
  else
    echo "setup: warning: $SQLDIR/schema.sql or seed.sql missing, database left empty" >&2
  fi
fi

# 5. Build (the site assembly goes to src/BrivaRix/bin/).
if [ "${BRIVARIX_NO_BUILD:-0}" != 1 ]; then
  dotnet build "$ROOT/BrivaRix.sln" -c Debug -nologo -v q
fi
