#!/bin/bash
# Starts the site: fastcgi-mono-server4 behind nginx on 127.0.0.1:PORT (default 8080).
# Usage: ./start.sh [PORT] [WEB_ROOT (default: src)]. Ctrl-C or the end of either server stops both.
set -e
here=$(cd "$(dirname "$0")" && pwd)
port=${1:-8080}
root=$(cd "${2:-$here/src}" && pwd)
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
user root;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  include /etc/nginx/mime.types;
  access_log off;
  client_max_body_size 100m;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi;
  scgi_temp_path $run/scgi;
  server {
    listen 127.0.0.1:$port;
    location /ClientScript/media/ { alias $here/stubs/ClientScript/; }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME $root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass unix:$run/fastcgi.sock;
    }
  }
}
CONF
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
MONO_IOMAP=all fastcgi-mono-server4 --applications=/:"$root" --socket=unix --filename="$run/fastcgi.sock" &
nginx -c "$run/nginx.conf" &
echo "Site: http://127.0.0.1:$port/Default.aspx?pageid=1"
wait -n
