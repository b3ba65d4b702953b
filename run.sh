#!/usr/bin/env bash
# Builds and starts one of the programs, in the foreground until stopped (Ctrl+C):
#   bash run.sh woonlasten     the Woonlasten WCF service on http://127.0.0.1:8090/WoonlastenService
#   bash run.sh soap           the two SOAP services on http://127.0.0.1:8080/ (hosting/soap.sh)
#   bash run.sh upgrade [args] the database upgrade tool, with the SQL Server stand-in on 127.0.0.1,14330
#   bash run.sh installatiescherm   the install launcher in out/installatie, with the same stand-in
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
export MONO_IOMAP=all

bash build.sh > /dev/null

# the SQL Server stand-in with its sample state, for the upgrade tool, until this script ends
sqlserver() {
  mkdir -p "$root/out"
  mono stubs/SqlServer/bin/Debug/SqlServer.exe stubs/SqlServer/sqlserver.txt 14330 "$root/out/sqlserver.log" &
  trap "kill $!" EXIT
  for _ in $(seq 50); do (echo > /dev/tcp/127.0.0.1/14330) 2> /dev/null && break; sleep 0.2; done
}

# a WinForms program on the display, or else under Xvfb without its reset between connections
winforms() {
  if [ -n "${DISPLAY:-}" ]; then mono "$@"; else xvfb-run -a -s -noreset mono "$@"; fi
}

case "${1:-}" in
  woonlasten)
    cd WoonlastenServiceHost/bin/Debug
    exec mono WoonlastenServiceHost.exe
    ;;
  soap)
    exec bash hosting/soap.sh
    ;;
  upgrade)
    sqlserver
    cd database-upgrade/bin/Debug
    winforms database-upgrade.exe "${@:2}"
    ;;
  installatiescherm)
    sqlserver
    cd out/installatie
    winforms Installatiescherm.exe
    ;;
  *)
    sed -n '2,/^set/p' "$0" | grep '^#' >&2
    exit 2
    ;;
esac
