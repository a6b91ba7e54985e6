#!/usr/bin/env bash
# Starts (or stops, with "stop") the web server on 127.0.0.1, as IIS does on Windows:
#   http://127.0.0.1:8090  this server: /spusinfocenter (INSTALL/css/web), /UfidaSpusWarehouse (INSTALL/css/warehouse)
#                          and /spusinfo (INSTALL/css/spusinfo)
#   http://127.0.0.1:8091  the vendor's patch server stand-in: the same application in its own install
#                          folder USS, its sp.mdb seeded from stubs/uss/ (README.md)
# nginx passes the applications to fastcgi-mono-server4, one process per install folder; its workers run as the
# user who starts it, so that they read the install tree wherever the checkout lies.
# SpusInfo asks a cloud address service over HTTP; that service cannot be reached here, so its process
# gets http_proxy pointing at 127.0.0.1:8092, where nginx answers the service's path from the file
# .run/cloud/GetHostAddress when a test has written one (README.md).
# Usage: bash web.sh [stop]   (after test.sh or install.sh)
ROOT="$(cd "$(dirname "$0")" && pwd)"
INSTALL="${SPUS_INSTALL:-$ROOT/install}"
USS="$ROOT/uss"
RUN="$ROOT/.run"
mkdir -p "$RUN"

stop() {
  [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null
  for f in "$RUN"/fastcgi-*.pid; do [ -f "$f" ] && kill "$(cat "$f")" 2>/dev/null; rm -f "$f"; done
  rm -f "$RUN/nginx.pid"; sleep 1
}
stop
[ "$1" = "stop" ] && exit 0

# the vendor's patch server: its own install tree and seeded database
if [ ! -f "$USS/css/data/sp.mdb" ]; then
  bash "$ROOT/install.sh" "$USS" >/dev/null
  sqlite3 "$USS/css/data/sp.mdb" < "$ROOT/stubs/uss/seed.sql"
fi
cp -u "$ROOT"/stubs/uss/warehouse/* "$USS/css/warehouse/"
cp -u "$ROOT"/007_UFIDA/bin/Debug/*.dll "$USS/css/web/bin/"

fastcgi() { # name, install folder, port, applications
  ( export MONO_IOMAP=all MONO_REGISTRY_PATH="$2/registry" http_proxy=http://127.0.0.1:8092; cd "$2/css"
    exec fastcgi-mono-server4 --socket=tcp:127.0.0.1:$3 --applications="$4" --logfile="$RUN/fastcgi-$1.log" --loglevels=Standard ) >"$RUN/fastcgi-$1.out" 2>&1 &
  echo $! > "$RUN/fastcgi-$1.pid"
}
fastcgi local "$INSTALL" 9090 "/spusinfocenter:$INSTALL/css/web,/spusinfo:$INSTALL/css/spusinfo"
fastcgi uss "$USS" 9091 "/spusinfocenter:$USS/css/web"

app() { # url, fastcgi port, folder
cat <<CONF
    location $1/ {
      fastcgi_pass 127.0.0.1:$2;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME $3\$fastcgi_script_name;
      fastcgi_read_timeout 300;
    }
CONF
}
site() { # port, fastcgi port, install folder
cat <<CONF
  server {
    listen 127.0.0.1:$1;
    client_max_body_size 100m;
    location /UfidaSpusWarehouse/ { alias $3/css/warehouse/; }
$(app /spusinfocenter $2 $3/css/web)
$(app /spusinfo $2 $3/css/spusinfo)
  }
CONF
}
cat > "$RUN/nginx.conf" <<CONF
user $(id -un);
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
  access_log $RUN/nginx-access.log;
  default_type application/octet-stream;
$(site 8090 9090 "$INSTALL")
$(site 8091 9091 "$USS")
  server {
    listen 127.0.0.1:8092;
    location /ISD/Service/BoundAccountsService.svc/ { alias $RUN/cloud/; default_type text/xml; }
  }
}
CONF
nginx -c "$RUN/nginx.conf" -p "$RUN" -g "daemon on;"

# wait until both applications answer
for port in 8090 8091; do
  for i in $(seq 1 60); do
    curl -s -o /dev/null -w "%{http_code}" "http://127.0.0.1:$port/spusinfocenter/SpusInfoService.asmx?WSDL" | grep -q 200 && break
    sleep 1
  done
done
echo "web server on 127.0.0.1:8090 (this server) and 127.0.0.1:8091 (patch server stand-in)"
