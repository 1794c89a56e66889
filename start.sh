#!/bin/bash
# Starts the site: the stand-ins it needs from stubs/, then src/ under Mono (fastcgi-mono-server4) behind nginx on
# 127.0.0.1, with a new database loaded from src/app_data/schema.sql. Prints the site's address.
# PORT (default 8080) is the site's port; the database stand-in listens on 14330, as src/web.config says.
set -e
cd "$(dirname "$0")"
ROOT=$(pwd)
PORT=${PORT:-8080}
RUN=$ROOT/.run
mkdir -p "$RUN"

need=""
for p in mono:mono-complete fastcgi-mono-server4:mono-fastcgi-server4 nginx:nginx-light; do
    command -v "${p%%:*}" >/dev/null 2>&1 || [ -x "/usr/sbin/${p%%:*}" ] || need="$need ${p#*:}"
done
if [ -n "$need" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi

bash "$ROOT/stop.sh" >/dev/null 2>&1 || true
dotnet build "$ROOT/Appform.csproj" -nologo -v q
dotnet build "$ROOT/stubs/SqlServer" -nologo -v q -c Release -o "$RUN/sqlserver"

rm -f "$RUN/appform.db"
dotnet "$RUN/sqlserver/SqlServer.dll" 14330 "$RUN/appform.db" --init "$ROOT/src/app_data/schema.sql" > "$RUN/sqlserver.log" 2>&1 &
echo $! > "$RUN/sqlserver.pid"
for i in $(seq 1 100); do grep -q listening "$RUN/sqlserver.log" && break; sleep 0.2; done
grep -q listening "$RUN/sqlserver.log" || { cat "$RUN/sqlserver.log"; exit 1; }

export MONO_IOMAP=all
fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:9001 > "$RUN/mono.log" 2>&1 &
echo $! > "$RUN/mono.pid"

cat > "$RUN/nginx.conf" <<CONF
daemon on;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/nginx-body;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:$PORT;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME $ROOT/src\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9001;
        }
    }
}
CONF
/usr/sbin/nginx -c "$RUN/nginx.conf" -p "$RUN" -e "$RUN/nginx-error.log"

for i in $(seq 1 150); do
    code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/Appform/login.aspx" || true)
    [ "$code" = "200" ] && break
    sleep 0.4
done
[ "$code" = "200" ] || { echo "the site did not answer ($code)"; tail -20 "$RUN/mono.log"; exit 1; }
echo "http://127.0.0.1:$PORT/Appform/login.aspx"
