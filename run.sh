#!/usr/bin/env bash
# Builds and starts one of the programs, in the foreground until stopped (Ctrl+C):
#   bash run.sh woonlasten     the Woonlasten WCF service on http://127.0.0.1:8090/WoonlastenService
#   bash run.sh soap           the two SOAP services on http://127.0.0.1:8080/ (hosting/soap.sh)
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
  *)
    sed -n '2,/^set/p' "$0" | grep '^#' >&2
    exit 2
    ;;
esac
