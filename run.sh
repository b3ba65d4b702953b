#!/usr/bin/env bash
# Builds and starts one of the programs, in the foreground until stopped (Ctrl+C):
#   bash run.sh woonlasten     the Woonlasten WCF service on http://127.0.0.1:8090/WoonlastenService
#   bash run.sh soap           the two SOAP services on http://127.0.0.1:8080/ (hosting/soap.sh)
#   bash run.sh upgrade [args] the database upgrade tool, with the SQL Server stand-in on 127.0.0.1,14330
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
export MONO_IOMAP=all

bash build.sh > /dev/null

case "${1:-}" in
  woonlasten)
    cd 012_WCFServiceHost/bin/Debug
    exec mono WoonlastenServiceHost.exe
    ;;
  soap)
    exec bash hosting/soap.sh
    ;;
  upgrade)
    mkdir -p out
    mono stubs/SqlServer/bin/Debug/SqlServer.exe stubs/SqlServer/sqlserver.txt 14330 "$root/out/sqlserver.log" &
    trap 'kill $!' EXIT
    for _ in $(seq 50); do (echo > /dev/tcp/127.0.0.1/14330) 2> /dev/null && break; sleep 0.2; done
    cd 004_Databaseupgrade/bin/Debug
    if [ -n "${DISPLAY:-}" ]; then mono database-upgrade.exe "${@:2}"; else xvfb-run -a mono database-upgrade.exe "${@:2}"; fi
    ;;
  *)
    sed -n '2,/^set/p' "$0" | grep '^#' >&2
    exit 2
    ;;
esac
