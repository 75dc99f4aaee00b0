#!/usr/bin/env bash
# Starts the stand-ins that the program needs on this machine, and can be run again and again:
# - MariaDB with the database "pragma" (user pragma, password pragma) and stubs/pragma-db.sql,
#   the stand-in for the Pragma database;
# - stubs/gpais.py, the stand-in for the GPAIS web service and the TLS check service, on
#   https://localhost:8443, with a self-signed certificate for localhost that Mono trusts,
#   and the user's id_rsa and username put beside the built exe.
set -e
here=$(cd "$(dirname "$0")" && pwd)
run="$here/run"
exe_dir="$here/../src/bin/Debug/net48"
mkdir -p "$run/received" "$exe_dir"

# Pragma duomenų bazė
if ! mariadb-admin ping --silent >/dev/null 2>&1; then
    service mariadb start >/dev/null
fi
mariadb -e "CREATE DATABASE IF NOT EXISTS pragma;
    CREATE USER IF NOT EXISTS 'pragma'@'localhost' IDENTIFIED BY 'pragma';
    GRANT ALL ON pragma.* TO 'pragma'@'localhost';"
mariadb pragma < "$here/pragma-db.sql"

# sertifikatas localhost, kuriuo pasitiki Mono; kiekvieno sertifikato subjektas kitas, kad cert-sync
# pakeistų ankstesnįjį, o ne jį pašalintų kartu su naujuoju
if [ ! -f "$run/cert.pem" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost/O=GPAIS stand-in $(date +%s%N)" \
        -addext subjectAltName=DNS:localhost -keyout "$run/key.pem" -out "$run/cert.pem" 2>/dev/null
fi
cert-sync --user "$run/cert.pem" >/dev/null

# vartotojo raktai, kaip juos išduoda GPAIS: id_rsa - DER privataus rakto base64 be antraščių
if [ ! -f "$run/id_rsa" ]; then
    openssl genpkey -algorithm RSA -pkeyopt rsa_keygen_bits:2048 -out "$run/private.pem" 2>/dev/null
    openssl pkey -in "$run/private.pem" -pubout -out "$run/public.pem"
    openssl pkcs8 -topk8 -nocrypt -in "$run/private.pem" -outform DER | base64 -w0 > "$run/id_rsa"
    echo "pragma-gpais-test" > "$run/username"
fi
cp "$run/id_rsa" "$run/username" "$exe_dir/"

# GPAIS paslaugos pakaitalas
listening() { python3 -c "import socket; socket.create_connection(('127.0.0.1', 8443), 1)" 2>/dev/null; }
if ! listening; then
    setsid nohup python3 "$here/gpais.py" "$run" 8443 >> "$run/gpais.log" 2>&1 < /dev/null &
    for i in $(seq 50); do listening && break; sleep 0.2; done
    listening
fi
