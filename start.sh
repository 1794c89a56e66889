#!/bin/bash
# Starts the site: the stand-ins it needs from stubs/, then src/ under Mono (fastcgi-mono-server4) behind nginx on
# 127.0.0.1, with a new database loaded from src/app_data/schema.sql. Prints the site's address.
# PORT (default 8080) is the site's port; the database stand-in listens on 14330, as src/web.config says; mail (SMTP
# 2525, Exchange and WeChat Work on 2580, as src/app_data/email.xml and qywx_config.xml say) is written into .run/mail/;
# the directory (web.config's ad_path, port 3389) has the one account aduser / Ad123456.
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
mkdir -p "$ROOT/src/temp" "$ROOT/src/Appform/temp"
dotnet build "$ROOT/Appform.csproj" -nologo -v q -clp:ErrorsOnly
dotnet build "$ROOT/stubs/SqlServer" -nologo -v q -clp:ErrorsOnly -c Release -o "$RUN/sqlserver"
dotnet build "$ROOT/stubs/Mail" -nologo -v q -clp:ErrorsOnly -c Release -o "$RUN/mailserver"
dotnet build "$ROOT/stubs/Ldap" -nologo -v q -clp:ErrorsOnly -c Release -o "$RUN/ldapserver"

rm -f "$RUN/appform.db"
dotnet "$RUN/sqlserver/SqlServer.dll" 14330 "$RUN/appform.db" --init "$ROOT/src/app_data/schema.sql" > "$RUN/sqlserver.log" 2>&1 &
echo $! > "$RUN/sqlserver.pid"
for i in $(seq 1 100); do grep -q listening "$RUN/sqlserver.log" && break; sleep 0.2; done
grep -q listening "$RUN/sqlserver.log" || { cat "$RUN/sqlserver.log"; exit 1; }

rm -rf "$RUN/mail"
dotnet "$RUN/mailserver/Mail.dll" 2525 2580 "$RUN/mail" > "$RUN/mail.log" 2>&1 &
echo $! > "$RUN/mail.pid"
dotnet "$RUN/ldapserver/Ldap.dll" 3389 dc=example,dc=com EXAMPLE aduser:Ad123456 > "$RUN/ldap.log" 2>&1 &
echo $! > "$RUN/ldap.pid"
for i in $(seq 1 50); do grep -q listening "$RUN/mail.log" && grep -q listening "$RUN/ldap.log" && break; sleep 0.2; done
grep -q listening "$RUN/mail.log" || { cat "$RUN/mail.log"; exit 1; }
grep -q listening "$RUN/ldap.log" || { cat "$RUN/ldap.log"; exit 1; }

export MONO_IOMAP=all
# Mono's polling file watcher: the site restarts when web.config is saved, and inotify instances (128 a user)
# would run out after some dozen restarts.
export MONO_MANAGED_WATCHER=1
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
            # A folder without its closing slash: redirected here, with the port (Mono's server would drop it).
            root $ROOT/src;
            if (-d \$request_filename) {
                rewrite [^/]\$ \$uri/ permanent;
            }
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
