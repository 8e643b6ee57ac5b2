#!/usr/bin/env bash
# Stand-in for the ASP.NET host (IIS): nginx (Debian's nginx-light) on 127.0.0.1 in front of
# fastcgi-mono-server4 (Debian's mono-fastcgi-server4), serving the web root
# 002_AlviNor/src/DirectoryUpdate. Run it after the build; a run while the site is served changes
# nothing. WEB_PORT (8080) and FASTCGI_PORT (9000) choose the ports.
set -e
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../../002_AlviNor/src/DirectoryUpdate" && pwd)
port=${WEB_PORT:-8080}
state=${WEB_STATE:-/var/tmp/directoryupdate-web}
url="http://127.0.0.1:$port/Login.aspx"

if ! curl -sf -o /dev/null "$url"; then
  mkdir -p "$state"
  nohup fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:${FASTCGI_PORT:-9000} >"$state/fastcgi.log" 2>&1 &
  sed -e "s|@STATE@|$state|g; s|@PORT@|$port|; s|@ROOT@|$root|; s|@FASTCGI_PORT@|${FASTCGI_PORT:-9000}|" \
    "$here/nginx.conf" >"$state/nginx.conf"
  [ -f "$state/nginx.pid" ] && kill "$(cat "$state/nginx.pid")" 2>/dev/null && sleep 1
  nginx -c "$state/nginx.conf" -p "$state"
  for i in $(seq 120); do
    curl -sf -o /dev/null "$url" && break
    sleep 1
  done
fi
echo "Directory Update: $url"
