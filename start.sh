#!/bin/bash
# Starts the web application on this machine: MariaDB (database dravafen, made and seeded on the
# first request), the build, fastcgi-mono-server4 behind nginx on http://127.0.0.1:8080 and
# https://127.0.0.1:8443 (a self-signed certificate made here), an SMTP sink on 127.0.0.1:25 and
# the FTP media host of the photo sync job on 127.0.0.1:21 (folder $RUN_DIR/ftp).
# Files it makes go to $RUN_DIR (default /tmp/dravafen-run). Stop: ./start.sh stop
set -e
cd "$(dirname "$0")"
APP="$PWD/src/Dravafen.Automotive.WebClient"
RUN_DIR="${RUN_DIR:-/tmp/dravafen-run}"
if [ "$1" = "stop" ]; then
    # Ends only the processes that this command started, by the ids it kept.
    for name in nginx fastcgi smtp ftp; do
        [ -f "$RUN_DIR/$name.pid" ] && kill "$(cat "$RUN_DIR/$name.pid")" 2>/dev/null || true
        rm -f "$RUN_DIR/$name.pid"
    done
    exit 0
fi
mkdir -p "$RUN_DIR"
# BundleConfig names asset folders of a client application that is not part of this repository:
# they are made empty so that the bundles can be registered.
mkdir -p "$APP"/Assets/jquery "$APP"/Assets/modernizr "$APP"/Scripts/common/{controllers,directives,services} \
    "$APP"/Scripts/shared/{services,controllers} "$APP"/Scripts/client/controllers "$APP"/Scripts/admin/controllers
if ! mysqladmin ping >/dev/null 2>&1; then
    service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
    for i in $(seq 30); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -e "CREATE USER IF NOT EXISTS 'dravafen'@'localhost' IDENTIFIED BY 'dravafen'; GRANT ALL ON *.* TO 'dravafen'@'localhost';"
dotnet build Dravafen.slnx >/dev/null
[ -f "$RUN_DIR/cert.pem" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=localhost \
    -keyout "$RUN_DIR/key.pem" -out "$RUN_DIR/cert.pem" 2>/dev/null
cat > "$RUN_DIR/nginx.conf" <<CONF
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/nginx-error.log;
events {}
http {
    access_log $RUN_DIR/nginx-access.log;
    client_max_body_size 50m;
    server {
        listen 127.0.0.1:8080;
        listen 127.0.0.1:8443 ssl;
        ssl_certificate $RUN_DIR/cert.pem;
        ssl_certificate_key $RUN_DIR/key.pem;
        root $APP;
        location / {
            fastcgi_pass 127.0.0.1:9000;
            include /etc/nginx/fastcgi_params;
            fastcgi_param HTTP_HOST \$host:\$server_port;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param HTTPS \$https if_not_empty;
        }
    }
}
CONF
nginx -c "$RUN_DIR/nginx.conf"
nohup fastcgi-mono-server4 /applications=/:"$APP"/ /socket=tcp:127.0.0.1:9000 > "$RUN_DIR/fastcgi.log" 2>&1 &
echo $! > "$RUN_DIR/fastcgi.pid"
nohup /usr/bin/python3 -m smtpd -n -c DebuggingServer 127.0.0.1:25 > "$RUN_DIR/smtp.log" 2>&1 &
echo $! > "$RUN_DIR/smtp.pid"
mkdir -p "$RUN_DIR/ftp"
nohup /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 21 -w -u "uploader@media-host.example" -P "<ftp-password>" -d "$RUN_DIR/ftp" > "$RUN_DIR/ftp.log" 2>&1 &
echo $! > "$RUN_DIR/ftp.pid"
echo "http://127.0.0.1:8080/ and https://127.0.0.1:8443/ (the first request compiles views: allow 30 s)"
