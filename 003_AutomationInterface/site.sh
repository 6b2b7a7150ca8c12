#!/usr/bin/env bash
# Starts or stops the web interface: Debian's fastcgi-mono-server4 serving the built site root
# (site/, laid out by `dotnet build`) behind Debian's nginx on 127.0.0.1.
#   site.sh start [PORT]     (PORT defaults to 8090; the FastCGI server listens on PORT+1)
#   site.sh stop [PORT]
# The code writes its URLs and paths in mixed case (/pages/..., /Pages/..., /design/...); on
# Windows all reach their files. Here each folder of the site with capitals gets a lower-case link
# beside it, so /pages/develop/... and /Pages/Develop/... reach the same page.
set -euo pipefail
site="$(cd "$(dirname "$0")" && pwd)/site"
port="${2:-8090}"
run="${SITE_RUN_DIR:-/tmp/automation-site-$port}"
case "${1:-start}" in
  start)
    find "$site" -mindepth 1 -type d -not -path "$site/bin*" -name '*[A-Z]*' | while read -r dir; do
      lower="$(dirname "$dir")/$(basename "$dir" | tr 'A-Z' 'a-z')"
      [ -e "$lower" ] || ln -s "$(basename "$dir")" "$lower"
    done
    fcgi=$((port + 1))
    mkdir -p "$run"
    cat >"$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
  access_log $run/nginx-access.log;
  client_max_body_size 100m;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi;
  scgi_temp_path $run/scgi;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      index Default.aspx;
      fastcgi_index Default.aspx;
      fastcgi_pass 127.0.0.1:$fcgi;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF
    nohup fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi \
      </dev/null >"$run/fastcgi.log" 2>&1 &
    echo $! >"$run/fastcgi.pid"
    nginx -c "$run/nginx.conf"
    for i in $(seq 1 100); do (exec 3<>"/dev/tcp/127.0.0.1/$fcgi") 2>/dev/null && break; sleep 0.2; done
    echo "web interface on http://127.0.0.1:$port/"
    ;;
  stop)
    [ -s "$run/nginx.pid" ] && nginx -c "$run/nginx.conf" -s stop 2>/dev/null || true
    if [ -s "$run/fastcgi.pid" ]; then
      pid="$(cat "$run/fastcgi.pid")"
      kill "$pid" 2>/dev/null || true
      for i in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
    fi
    rm -f "$run/fastcgi.pid"
    echo "web interface stopped"
    ;;
esac
