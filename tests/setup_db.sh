#!/bin/bash
# Creates the company database CALLAZA_TEST and its user from the schema files.
set -e
cd "$(dirname "$0")/.."
mariadb -e "DROP DATABASE IF EXISTS CALLAZA_TEST; CREATE DATABASE CALLAZA_TEST; CREATE USER IF NOT EXISTS 'callaza'@'localhost' IDENTIFIED BY 'callaza'; GRANT ALL ON *.* TO 'callaza'@'localhost' WITH GRANT OPTION;"
mariadb CALLAZA_TEST < stubs/host_schema.sql
mariadb CALLAZA_TEST < CALLAZAEFAKTURY/data/schema.sql
