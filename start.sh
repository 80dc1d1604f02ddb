#!/usr/bin/env bash
# Starts Belrevia CMS on 127.0.0.1: the SQL Server stand-in (stubs/SqlServer), fastcgi-mono-server4
# and nginx, after an incremental build. Stops them all on Ctrl-C or TERM.
# Settings: WEB_PORT (8080), FCGI_PORT (9000), DATA (data/belrevia.db); the stand-in listens on the
# port named in Belrevia.Cms.Web/web.config's BelreviaConnStr.
cd "$(dirname "$0")" || exit 1
WEB_PORT=${WEB_PORT:-8080} FCGI_PORT=${FCGI_PORT:-9000} DATA=${DATA:-data/belrevia.db}
DB_PORT=$(grep -o 'Server=127.0.0.1,[0-9]*' Belrevia.Cms.Web/web.config | cut -d, -f2)
SERVER=stubs/SqlServer/bin/Debug/net48/SqlServer.exe
dotnet build -v q -nologo || exit 1
mkdir -p "$(dirname "$DATA")"
RUN=$(mktemp -d)
trap exit INT TERM
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$RUN"' EXIT
mono $SERVER "$DB_PORT" "$DATA" Belrevia.Cms.SQLDAL/Belrevia.sql &
fastcgi-mono-server4 /applications=/:"$PWD"/Belrevia.Cms.Web/ /socket=tcp:127.0.0.1:"$FCGI_PORT" &
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $RUN/body;
  fastcgi_temp_path $RUN/fastcgi;
  server {
    listen 127.0.0.1:$WEB_PORT;
    root $PWD/Belrevia.Cms.Web;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF
nginx -c "$RUN/nginx.conf" -e "$RUN/error.log" &
echo "Belrevia CMS: http://127.0.0.1:$WEB_PORT/Index.aspx (admin: http://127.0.0.1:$WEB_PORT/belreviaLogin.aspx)"
wait
