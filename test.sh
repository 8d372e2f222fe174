#!/bin/bash
# Builds the solution and runs all tests. Starts MariaDB and creates the test databases
# that the tests open (dravafen_test, dravafen_ef_test, dravafen_frame_test, dravafen_job_test;
# user dravafen/dravafen) when they are not there, and starts the web application
# (./start.sh) for the host tests; X tests run under xvfb-run.
set -e
cd "$(dirname "$0")"
if ! mysqladmin ping >/dev/null 2>&1; then
    service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
    for i in $(seq 30); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -e "CREATE DATABASE IF NOT EXISTS dravafen_test; CREATE DATABASE IF NOT EXISTS dravafen_ef_test; CREATE DATABASE IF NOT EXISTS dravafen_frame_test; CREATE DATABASE IF NOT EXISTS dravafen_job_test; CREATE USER IF NOT EXISTS 'dravafen'@'localhost' IDENTIFIED BY 'dravafen'; GRANT ALL ON *.* TO 'dravafen'@'localhost';"
# The host tests call the application that the start command serves, on a new database.
./start.sh stop >/dev/null 2>&1
mysql -e "DROP DATABASE IF EXISTS dravafen"
./start.sh >/dev/null
trap './start.sh stop >/dev/null 2>&1' EXIT
xvfb-run -a dotnet test Dravafen.slnx "$@"
