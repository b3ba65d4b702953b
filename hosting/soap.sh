#!/usr/bin/env bash
# Starts the two SOAP services from the web root the build laid out, with what they need: the
# Connector stand-in with its sample stock, fastcgi-mono-server4 and nginx, all on 127.0.0.1.
# Runs until stopped. Settings from the environment (defaults in brackets): SOAP_PORT [8080],
# FASTCGI_PORT [9001], CONNECTOR_PORT [25000, as in bin/wsconfig.xml], WEBROOT [out/webroot],
# VOORRAAD [stubs/ConnectorServer/voorraad.xml].
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
webroot=$(cd "${WEBROOT:-$root/out/webroot}" && pwd)
port=${SOAP_PORT:-8080}
fastcgi=${FASTCGI_PORT:-9001}
run=$(mktemp -d)
pids=()
trap 'kill "${pids[@]}" 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' TERM INT
export MONO_IOMAP=all

mono "$root/stubs/ConnectorServer/bin/Debug/ConnectorServer.exe" "${VOORRAAD:-$root/stubs/ConnectorServer/voorraad.xml}" "${CONNECTOR_PORT:-25000}" &
pids+=($!)
(cd "$webroot" && exec fastcgi-mono-server4 /applications=/:"$webroot" /socket=tcp:127.0.0.1:"$fastcgi") > "$run/fastcgi.log" 2>&1 &
pids+=($!)
sed -e "s#@PORT@#$port#; s#@FASTCGI_PORT@#$fastcgi#; s#@WEBROOT@#$webroot#; s#@RUN@#$run#" "$root/hosting/nginx-soap.conf" > "$run/nginx.conf"
nginx -p "$run" -e "$run/error.log" -c "$run/nginx.conf" &
pids+=($!)

for _ in $(seq 120); do
  [ "$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$port/SoapConnector.asmx?wsdl")" = 200 ] && break
  sleep 0.5
done
echo "SoapConnector:          http://127.0.0.1:$port/SoapConnector.asmx"
echo "SoapConnectorStateless: http://127.0.0.1:$port/SoapConnectorStateless.asmx"
wait
