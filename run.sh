#!/usr/bin/env bash
# ./run.sh test   builds everything, starts the site and its stand-ins on a fresh database, runs the tests
# ./run.sh start  builds everything, starts the example site and its stand-ins; Ctrl-C stops them
# Everything listens on 127.0.0.1 only: nginx 8080, fastcgi-mono-server4 9000, the SQL Server
# stand-in 14330, the Google Maps stand-in 8091. Generated files go under .run/.
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT

wait_port() {
  for _ in $(seq 150); do
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return
    sleep 0.2
  done
  echo "nothing listens on 127.0.0.1:$1" >&2
  exit 1
}

# Lays the site out in $1/site (bin, DesktopModules/GalroVik, controls, Portals/0, App_Data) and
# starts it: the SQL Server stand-in on $1/site.db (a new file gets the module's install script),
# the Google Maps stand-in, fastcgi-mono-server4 and nginx.
start_site() {
  local run=$1 site=$1/site
  mkdir -p "$site/bin" "$site/DesktopModules/GalroVik" "$site/controls" "$site/Portals/0" "$site/App_Data" "$run/nginx"
  cp Valvilio.Modules.StoreLocator/bin/Debug/net48/*.dll "$site/bin/"
  tar -C Valvilio.Modules.StoreLocator --exclude='*.cs' --exclude='*.csproj' --exclude=bin --exclude=obj -cf - . | tar -C "$site/DesktopModules/GalroVik" -xf -
  cp stubs/DotNetNuke/controls/*.ascx "$site/controls/"
  cp example/* "$site/"

  dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14330 "$run/site.db" \
    Valvilio.Modules.StoreLocator/01.00.00.SqlDataProvider dbo. "" &
  pids+=($!)
  dotnet stubs/GoogleMaps/bin/Debug/net10.0/GoogleMaps.dll --urls http://127.0.0.1:8091 >"$run/googlemaps.log" &
  pids+=($!)
  fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9000 >"$run/fastcgi.log" 2>&1 &
  pids+=($!)
  cat >"$run/nginx.conf" <<CONF
daemon off;
worker_processes 1;
pid $run/nginx/nginx.pid;
error_log $run/nginx/error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_max_body_size 10m;
    client_body_temp_path $run/nginx/body;
    fastcgi_temp_path $run/nginx/fastcgi;
    proxy_temp_path $run/nginx/proxy;
    uwsgi_temp_path $run/nginx/uwsgi;
    scgi_temp_path $run/nginx/scgi;
    server {
        listen 127.0.0.1:8080;
        root $site;
        location = / { return 302 /Default.aspx; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
  nginx -p "$run/nginx" -c "$run/nginx.conf" 2>>"$run/nginx/error.log" &
  pids+=($!)
  for port in 14330 8091 9000 8080; do wait_port $port; done
}

# The Debian packages the site and the tests run on, installed when missing.
packages="mono-runtime mono-devel libmono-system-data-linq4.0-cil mono-fastcgi-server4 nginx"
if ! dpkg -s $packages >/dev/null 2>&1; then
  sudo=$([ "$(id -u)" = 0 ] || echo sudo)
  $sudo apt-get update
  $sudo env DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $packages
fi

dotnet build all.slnx -nologo -v quiet

case "${1:-}" in
  test)
    rm -rf .run/test
    start_site "$root/.run/test"
    mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
      tests/bin/Debug/net48/Valvilio.Modules.Tests.dll -parallel none
    ;;
  start)
    start_site "$root/.run/start"
    echo "The store locator is at http://127.0.0.1:8080/ (Ctrl-C stops it)"
    wait
    ;;
  *)
    echo "usage: ./run.sh test|start" >&2
    exit 2
    ;;
esac
