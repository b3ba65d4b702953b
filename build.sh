#!/usr/bin/env bash
# Builds every part and the stand-ins in stubs/; `bash build.sh test` also runs the tests and ends
# with the line "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"

dotnet build BackEnd.slnx -nologo -v q -clp:ErrorsOnly

if [ "${1:-}" = "test" ]; then
  runner=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
  set +e
  (cd tests/bin/Debug && MONO_IOMAP=all mono "$runner" BackEnd.Tests.dll -noshadow) | tee /tmp/backend-tests.log
  status=${PIPESTATUS[0]}
  set -e
  totals=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' /tmp/backend-tests.log | tail -n 1)
  read -r total errors failed skipped <<<"$(echo "$totals" | tr -dc '0-9 ' | tr -s ' ')"
  echo "$((${total:-0} - ${errors:-0} - ${failed:-0} - ${skipped:-0})) passed, $((${failed:-0} + ${errors:-0})) failed"
  [ -n "$totals" ] || status=1
  exit "$status"
fi
