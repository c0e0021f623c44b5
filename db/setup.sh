#!/usr/bin/env bash
# Installs and starts MariaDB when needed, creates the ProjectManagement database and the pm user,
# then loads the core tables and the report tables and procedures. Running it again is harmless.
set -euo pipefail
cd "$(dirname "$0")/.."
if ! command -v mariadbd >/dev/null 2>&1 && [ ! -x /usr/sbin/mariadbd ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
if ! mariadb-admin ping --silent >/dev/null 2>&1; then
  service mariadb start || { mkdir -p /run/mysqld; chown mysql:mysql /run/mysqld; (mariadbd-safe >/dev/null 2>&1 &); }
  for _ in $(seq 1 30); do mariadb-admin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS ProjectManagement CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE USER IF NOT EXISTS 'pm'@'localhost' IDENTIFIED BY 'pm';
CREATE USER IF NOT EXISTS 'pm'@'127.0.0.1' IDENTIFIED BY 'pm';
GRANT ALL PRIVILEGES ON ProjectManagement.* TO 'pm'@'localhost';
GRANT ALL PRIVILEGES ON ProjectManagement.* TO 'pm'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL
mariadb ProjectManagement < stubs/Sql/ProjectManagement.sql
mariadb ProjectManagement < src/Sql/ProjectReport.sql
