#!/usr/bin/env bash
# Installs what is missing (Debian's mono-devel, xvfb, xauth, mariadb-server), starts MariaDB,
# creates the database and applies the schema, writes the design settings when there are none,
# builds, and runs the tests under xvfb-run.
set -euo pipefail
cd "$(dirname "$0")"

missing=""
for package in mono-devel xvfb xauth mariadb-server; do
    dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi

mysqladmin ping >/dev/null 2>&1 || service mariadb start
mysql <<'SQL'
CREATE DATABASE IF NOT EXISTS milavan_bimdesign DEFAULT CHARSET utf8mb4;
CREATE USER IF NOT EXISTS 'milavan'@'localhost' IDENTIFIED BY 'milavan';
CREATE USER IF NOT EXISTS 'milavan'@'127.0.0.1' IDENTIFIED BY 'milavan';
GRANT ALL ON milavan_bimdesign.* TO 'milavan'@'localhost';
GRANT ALL ON milavan_bimdesign.* TO 'milavan'@'127.0.0.1';
SQL
mysql milavan_bimdesign < core/schema.sql

# The design settings (workspace, database) live in the user's application data.
settings="${XDG_CONFIG_HOME:-$HOME/.config}/milavan/milavanBIMDesign/milavanBIMDesign.ini"
if [ ! -f "$settings" ]; then
    mkdir -p "$(dirname "$settings")" "$HOME/milavan/workspace"
    sed "s|^工作空间 =.*|工作空间 = $HOME/milavan/workspace|" core/milavanBIMDesign.ini > "$settings"
fi

dotnet build tests -c Release -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed "s/^global-packages: //")
xvfb-run -a mono "${packages%/}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Release/net48/Tests.dll -noshadow
