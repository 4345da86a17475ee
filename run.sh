#!/usr/bin/env bash
# Builds and serves the site (Mono's ASP.NET through FastCGI behind nginx, PostgreSQL), and runs the tests.
#   ./run.sh start   install what is missing, build, start PostgreSQL, the FastCGI server and nginx
#   ./run.sh test    start, then run the tests in tests/
#   ./run.sh stop    stop what start started
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
run="$root/run"
port=8080
fcgi_port=9000
db=mohaseb

install_missing() {
    local need=()
    command -v fastcgi-mono-server4 >/dev/null || need+=(mono-fastcgi-server4)
    command -v mcs >/dev/null || need+=(mono-mcs)
    command -v nginx >/dev/null || need+=(nginx-light)
    command -v pg_ctlcluster >/dev/null || need+=(postgresql)
    [ -e /usr/share/fonts/truetype/dejavu/DejaVuSans.ttf ] || need+=(fonts-dejavu-core)
    [ -e /usr/lib/mono/4.5/System.Web.Extensions.dll ] || need+=(libmono-system-web-extensions4.0-cil)
    [ -e /usr/lib/mono/4.5/System.Management.dll ] || need+=(libmono-system-management4.0-cil)
    [ -e /usr/lib/mono/4.5/System.Web.Services.dll ] || need+=(libmono-system-web-services4.0-cil)
    if [ ${#need[@]} -gt 0 ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
    fi
}

start_db() {
    local ver
    ver=$(pg_lsclusters -h | awk 'NR==1{print $1}')
    if ! pg_lsclusters -h | awk 'NR==1{print $4}' | grep -q online; then
        pg_ctlcluster "$ver" main start
        touch "$run/pg_started"
    fi
    runuser -u postgres -- psql -qtAc "select 1 from pg_roles where rolname='$db'" | grep -q 1 ||
        runuser -u postgres -- psql -qc "create role $db login password '$db'"
    runuser -u postgres -- psql -qtAc "select 1 from pg_database where datname='$db'" | grep -q 1 ||
        runuser -u postgres -- psql -qc "create database $db owner $db"
}

write_nginx_conf() {
    mkdir -p "$run/tmp"
    cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 128; }
http {
    include /etc/nginx/mime.types;
    access_log off;
    client_body_temp_path $run/tmp;
    fastcgi_temp_path $run/tmp;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:$port;
        root $root/src;
        location = / { return 302 /Default.aspx; }
        location /vendor/ { alias $root/stubs/vendor/; default_type text/plain; }
        location / {
            fastcgi_split_path_info ^(.+?\.(?:aspx|asmx|ashx))(/.*)$;
            fastcgi_pass 127.0.0.1:$fcgi_port;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO \$fastcgi_path_info;
        }
    }
}
CONF
}

running() { [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null; }

start() {
    mkdir -p "$run"
    install_missing
    dotnet build "$root/src/Web.csproj" -nologo -v q
    start_db
    if ! running "$run/fastcgi.pid"; then
        (cd "$root/src" || exit 1; MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$root/src" \
            /socket=tcp:127.0.0.1:$fcgi_port /printlog=True /loglevels=Standard \
            > "$run/fastcgi.log" 2>&1 < /dev/null & echo $! > "$run/fastcgi.pid")
    fi
    if ! running "$run/nginx.pid"; then
        write_nginx_conf
        nginx -c "$run/nginx.conf"
    fi
    for _ in $(seq 1 240); do
        code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$port/Default.aspx" || true)
        case "$code" in 200|302) echo "The site is at http://127.0.0.1:$port/"; return 0 ;; esac
        sleep 1
    done
    echo "the site did not answer; see $run/fastcgi.log" >&2
    return 1
}

stop() {
    if running "$run/nginx.pid"; then nginx -c "$run/nginx.conf" -s stop; fi
    if running "$run/fastcgi.pid"; then
        pid=$(cat "$run/fastcgi.pid")
        kill "$pid"
        for _ in $(seq 1 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
        kill -9 "$pid" 2>/dev/null || true
    fi
    rm -f "$run/fastcgi.pid"
    if [ -f "$run/pg_started" ]; then
        pg_ctlcluster "$(pg_lsclusters -h | awk 'NR==1{print $1}')" main stop
        rm -f "$run/pg_started"
    fi
}

case "${1:-}" in
    start) start ;;
    test) start; dotnet test "$root/tests/Tests.csproj" -nologo ;;
    stop) stop ;;
    *) echo "usage: $0 start|test|stop" >&2; exit 2 ;;
esac
