#!/usr/bin/env bash
# Stops the site started by tools/start.sh (nginx and fastcgi-mono-server4; MariaDB keeps running).
set -euo pipefail
RUN="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)/.run"
for name in nginx fastcgi; do
  pidfile="$RUN/$name.pid"
  [ -f "$pidfile" ] || continue
  pid=$(cat "$pidfile")
  if [ -n "$pid" ] && kill -0 "$pid" 2>/dev/null; then
    if [ "$name" = fastcgi ]; then kill -- "-$pid" 2>/dev/null || kill "$pid"; else kill "$pid"; fi
    for _ in $(seq 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
    kill -9 "$pid" 2>/dev/null || true
  fi
  rm -f "$pidfile"
done
