#!/bin/bash
# 启动程序：SQL Server 替身、SMTP 主机、短信网关替身、数据服务宿主、fastcgi-mono-server4 与 nginx。Ctrl-C 停止。
# 端口取自环境变量：WEB_PORT（默认 8080）、SQL_PORT（14330）、FASTCGI_PORT（9000）、SMTP_PORT（2525）、SMS_PORT（2580）；数据服务宿主在 113 的客户端所指的 tcp://localhost:6002 上
# 数据库文件：DB_FILE（默认 run/enterprise.db；不存在时用 db/ 的脚本新建）
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
WEB_PORT=${WEB_PORT:-8080}
SQL_PORT=${SQL_PORT:-14330}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
SMTP_PORT=${SMTP_PORT:-2525}
SMS_PORT=${SMS_PORT:-2580}
RUN_DIR=${RUN_DIR:-$ROOT/run}
DB_FILE=${DB_FILE:-$RUN_DIR/enterprise.db}
mkdir -p "$RUN_DIR"

if [ "${SKIP_BUILD:-0}" != "1" ]; then
    dotnet build "$ROOT/Enterprise.sln" -nologo -v q
fi

# 站点的连接串与端口（web.config 的 appSettings 由此文件覆盖）
CONN="Data Source=127.0.0.1,$SQL_PORT;Initial Catalog=EAF;User ID=sa;Password=sa;Encrypt=false"
cat > "$ROOT/web/local.config" <<CFG
<appSettings>
  <add key="FrameSqlConnStr" value="$CONN" />
  <add key="CommonSqlConnStr" value="$CONN" />
  <add key="DataSqlConnStr" value="$CONN" />
  <add key="HDSSqlConnStr" value="$CONN" />
  <add key="LogSqlConnStr" value="$CONN" />
  <add key="NexmoSmsUrl" value="http://127.0.0.1:$SMS_PORT/sms/json" />
</appSettings>
CFG

PIDS=""
stop() { [ -n "$PIDS" ] && kill $PIDS 2>/dev/null; wait 2>/dev/null; exit 0; }
trap stop INT TERM EXIT

dotnet "$ROOT/stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll" --port "$SQL_PORT" --db "$DB_FILE" --scripts "$ROOT/db" > "$RUN_DIR/sqlserver.log" 2>&1 &
PIDS="$PIDS $!"
/usr/bin/python3 -m aiosmtpd -n -l "127.0.0.1:$SMTP_PORT" > "$RUN_DIR/smtp.log" 2>&1 &
PIDS="$PIDS $!"
/usr/bin/python3 "$ROOT/stubs/SmsGateway/sms_gateway.py" --port "$SMS_PORT" --log "$RUN_DIR/sms.log" > "$RUN_DIR/smsgateway.log" 2>&1 &
PIDS="$PIDS $!"
# 数据服务宿主（DRASANEX.DataService：tcp://localhost:6002/DataCheck）
mono "$ROOT/DataServiceHost/bin/Debug/net48/DataServiceHost.exe" > "$RUN_DIR/dataservice.log" 2>&1 &
PIDS="$PIDS $!"
for i in $(seq 1 100); do
    grep -q "listening" "$RUN_DIR/sqlserver.log" 2>/dev/null && break
    sleep 0.2
done
# 系统根地址（EA_Config 的 SystemRoot）跟随本次的端口：指向本机 127.0.0.1 的根改为 WEB_PORT
python3 - "$DB_FILE" "$WEB_PORT" <<'PY'
import re, sqlite3, sys
db = sqlite3.connect(sys.argv[1])
for rowid, value in db.execute("SELECT rowid, Value FROM EA_Config WHERE Ip = '0.0.0.0' AND Key = 'SystemRoot'").fetchall():
    db.execute("UPDATE EA_Config SET Value = ? WHERE rowid = ?", (re.sub(r'url="http://127\.0\.0\.1:\d+', 'url="http://127.0.0.1:' + sys.argv[2], value), rowid))
db.commit()
PY

MONO_IOMAP=all fastcgi-mono-server4 "/applications=/:$ROOT/web/" "/socket=tcp:127.0.0.1:$FASTCGI_PORT" > "$RUN_DIR/fastcgi.log" 2>&1 &
PIDS="$PIDS $!"

cat > "$RUN_DIR/nginx.conf" <<NGX
worker_processes 1;
daemon off;
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/nginx-error.log;
events { worker_connections 256; }
http {
    access_log off;
    client_body_temp_path $RUN_DIR/nginx-body;
    fastcgi_temp_path $RUN_DIR/nginx-fastcgi;
    proxy_temp_path $RUN_DIR/nginx-proxy;
    uwsgi_temp_path $RUN_DIR/nginx-uwsgi;
    scgi_temp_path $RUN_DIR/nginx-scgi;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:$WEB_PORT;
        root $ROOT/web;
        location = / { return 302 /Login.aspx; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
        }
    }
}
NGX
nginx -c "$RUN_DIR/nginx.conf" -p "$RUN_DIR" &
PIDS="$PIDS $!"

echo "http://127.0.0.1:$WEB_PORT/"
wait
