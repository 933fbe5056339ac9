#!/usr/bin/env bash
# bash run.sh start|stop|test — the site at http://127.0.0.1:8080/ (MariaDB, fastcgi-mono-server4 behind nginx).
set -euo pipefail
cd "$(dirname "$(readlink -f "$0")")"
SITE=$PWD/src/EvreTix/WebSite RUN=$PWD/.run

build() {
  dotnet build -nologo -v q src/EvreTix/EvreTix.csproj
  dotnet build -nologo -v q stubs/YeePay.csproj
}

start() {
  mkdir -p "$RUN"
  service mariadb start
  if ! mysql -uroot -e "USE evretix" 2>/dev/null; then
    mysql -uroot -e "CREATE DATABASE evretix CHARACTER SET utf8mb4;
      CREATE USER IF NOT EXISTS 'evretix'@'localhost' IDENTIFIED BY 'evretix';
      GRANT ALL ON evretix.* TO 'evretix'@'localhost';"
    cat db/schema.sql db/sample.sql | mysql -uroot --default-character-set=utf8mb4 evretix
  fi
  build
  nohup fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:9000 >"$RUN/fastcgi.log" 2>&1 &
  echo $! >"$RUN/fastcgi.pid"
  cat >"$RUN/nginx.conf" <<CONF
daemon off; pid $RUN/nginx.pid; error_log $RUN/nginx.log;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:8080; root $SITE;
    location / { fastcgi_pass 127.0.0.1:9000; include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; fastcgi_param PATH_INFO ""; }
  }
}
CONF
  nohup nginx -c "$RUN/nginx.conf" >"$RUN/nginx.out" 2>&1 &
  # the first request compiles the pages
  for _ in $(seq 60); do
    curl -sf -o /dev/null http://127.0.0.1:8080/User/Login.aspx && { echo "site at http://127.0.0.1:8080/"; return; }
    sleep 2
  done
  echo "site did not answer; see $RUN" >&2; stop; exit 1
}

stop() {
  [ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -s stop 2>/dev/null || true
  [ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
  rm -f "$RUN"/*.pid
  service mariadb stop
}

test_() {
  dotnet build -nologo -v q tests/EvreTix.Tests.csproj
  start
  local nuget rc=0
  nuget=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
  mono "$nuget/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/EvreTix.Tests.dll | tee "$RUN/test.log" || rc=$?
  stop
  # the plain summary line: N passed, N failed
  grep -E 'Total: [0-9]+' "$RUN/test.log" | tail -n 1 | sed -E 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/' |
    awk '{print $1 - $2 - $3 - $4 " passed, " $2 + $3 " failed"}'
  return $rc
}

case "${1:-}" in
  start) start ;;
  stop) stop ;;
  test) test_ ;;
  *) echo "usage: bash run.sh start|stop|test" >&2; exit 2 ;;
esac
