#!/usr/bin/env bash
# Starts the site on a freshly loaded database, runs the tests against it, stops the site.
set -euo pipefail
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
trap 'bash "$ROOT/tools/stop.sh"' EXIT
bash "$ROOT/tools/start.sh" --reset
URL="http://127.0.0.1:${BRIVARIX_PORT:-8080}/"
status=0
BRIVARIX_URL="$URL" dotnet test "$ROOT/tests/BrivaRix.Tests/BrivaRix.Tests.csproj" | tee "$ROOT/.run/test.log" || status=$?
# The closing line in the plain form: "N passed, N failed".
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\),.*/\2 passed, \1 failed/p' "$ROOT/.run/test.log" | tail -1
exit $status
