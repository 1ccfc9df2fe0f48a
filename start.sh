#!/bin/bash
# Starts MariaDB, loads the schema and the local login ft/ft, builds the site and serves it on 127.0.0.1:8080.
set -e
cd "$(dirname "$0")"
mysqladmin ping >/dev/null 2>&1 || service mariadb start
mysql -e "CREATE DATABASE IF NOT EXISTS ft; CREATE USER IF NOT EXISTS 'ft'@'127.0.0.1' IDENTIFIED BY 'ft'; GRANT ALL ON ft.* TO 'ft'@'127.0.0.1';"
mysql ft < db/schema.sql
dotnet build src -v q -nologo
pkill -f fastcgi-mono-server4 || true
nginx -p "$PWD" -c nginx.conf -s stop 2>/dev/null || true
setsid fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > fastcgi.log 2>&1 < /dev/null &
nginx -p "$PWD" -c nginx.conf
until (echo > /dev/tcp/127.0.0.1/9000) 2>/dev/null; do sleep 1; done
