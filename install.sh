#!/bin/bash
# 安装程序与测试所需的 Debian 软件包（以 root 运行，可重复执行）
set -e
PACKAGES="mono-complete mono-fastcgi-server4 nginx-light python3-aiosmtpd"
missing=""
for p in $PACKAGES; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
