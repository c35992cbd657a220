#!/bin/bash
# Starts the back end on this machine: builds if needed, starts the stand-ins (stubs/, README),
# then serves src/WebServices through fastcgi-mono-server4 behind nginx on http://127.0.0.1:8080/.
# Stays up until stopped (Ctrl-C or a signal), and then stops all that it started.
set -e
cd "$(dirname "$0")"
ROOT=$PWD RUN=$PWD/run
mkdir -p "$RUN/nginx" "$RUN/C:"; ln -sfn C: "$RUN/c:"   # the code's C:\ and c:\ paths land here (MONO_IOMAP)
[ -f src/WebServices/bin/WebServices.dll -a -d stubs/Services/bin -a -d stubs/SqlServer/bin ] || dotnet build Backend.slnx -v q
export MONO_IOMAP=all

up() { for i in $(seq 240); do (echo > /dev/tcp/127.0.0.1/$1) 2>/dev/null && return; sleep 0.5; done; }
trap 'kill $(jobs -p) 2>/dev/null; wait' EXIT
trap 'exit 0' INT TERM

# SQL Server: stubs/SqlServer on a fresh SQLite database with src/Database's schema and data
dotnet run --no-build --project stubs/SqlServer -- "$RUN/backend.sqlite" src/Database/schema.sql src/Database/data.sql > "$RUN/sqlserver.log" 2>&1 &
# Active Directory: OpenLDAP slapd configured from stubs/ldap
stubs/ldap/start.sh > "$RUN/ldap.log" 2>&1 &
# the outside web servers (stubs/Services), reached through the proxy that Web.config names
dotnet run --no-build --project stubs/Services > "$RUN/services.log" 2>&1 &
# SMTP server and SMS gateway: every message becomes a file in run/mail/new
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$RUN/mail" &

up 1433; up 3389; up 8090; up 2525

cat > "$RUN/nginx/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx/nginx.pid;
error_log $RUN/nginx/error.log;
events {}
http {
  access_log $RUN/nginx/access.log;
  client_body_temp_path $RUN/nginx;
  fastcgi_temp_path $RUN/nginx;
  server {
    listen 127.0.0.1:8080;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:9000;
    }
    root $ROOT/src/WebServices;
  }
}
CONF
(cd "$RUN" && exec fastcgi-mono-server4 /applications=/:"$ROOT/src/WebServices" /socket=tcp:127.0.0.1:9000 > "$RUN/fastcgi.log" 2>&1) &
nginx -c "$RUN/nginx/nginx.conf" &
wait
