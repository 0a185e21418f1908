#!/usr/bin/env bash
# Starts the site: MariaDB (if needed), fastcgi-mono-server4 and nginx; prints the URL.
# Usage: tools/start.sh [--reset]
# Settings: BRIVARIX_PORT (8080), BRIVARIX_FCGI_PORT (9000), BRIVARIX_SITE (src/BrivaRix).
set -euo pipefail
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
PORT="${BRIVARIX_PORT:-8080}"
FCGI_PORT="${BRIVARIX_FCGI_PORT:-9000}"
SITE="$(cd "${BRIVARIX_SITE:-$ROOT/src/BrivaRix}" && pwd)"
RUN="$ROOT/.run"
URL="http://127.0.0.1:$PORT/"

bash "$ROOT/tools/stop.sh"
bash "$ROOT/tools/setup.sh" "$@"
mkdir -p "$RUN/tmp"

cat > "$RUN/nginx.conf" <<CONF
daemon on;
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 256; }
http {
  include /etc/nginx/mime.types;
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/tmp/body;
  proxy_temp_path $RUN/tmp/proxy;
  fastcgi_temp_path $RUN/tmp/fastcgi;
  uwsgi_temp_path $RUN/tmp/uwsgi;
  scgi_temp_path $RUN/tmp/scgi;
  client_max_body_size 50m;
  server {
    listen 127.0.0.1:$PORT;
    location / {
      root $SITE;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_read_timeout 300s;
    }
  }
}
CONF

MONO_IOMAP=all setsid nohup fastcgi-mono-server4 "/applications=/:$SITE/" \
  "/socket=tcp:127.0.0.1:$FCGI_PORT" > "$RUN/fastcgi.log" 2>&1 < /dev/null &
echo $! > "$RUN/fastcgi.pid"
nginx -e "$RUN/nginx-error.log" -c "$RUN/nginx.conf"

# The first request compiles the site: allow about 90 s.
PROBE="$URL"
[ -f "$SITE/AjaxEmbedHandler.aspx" ] && PROBE="${URL}AjaxEmbedHandler.aspx"
deadline=$((SECONDS + 90)); code=000
while [ $SECONDS -lt $deadline ]; do
  code=$(curl -s -o /dev/null -w '%{http_code}' --max-time 90 "$PROBE" || true)
  case "$code" in 000|502|503|504) sleep 1 ;; *) break ;; esac
done
case "$code" in 000|502|503|504)
  echo "start: the site does not answer (HTTP $code, see $RUN/fastcgi.log)" >&2
  bash "$ROOT/tools/stop.sh"; exit 1 ;;
esac
echo "$URL"
