#!/usr/bin/env bash
# For stubs/VendorServices (the stand-in for the maker's web services, written for this project):
# makes, when missing, a local CA and a server certificate for the maker's host names in
# stubs/VendorServices/bin/certs (never committed), and trusts the CA for Mono in this user's store.
set -e
cd "$(dirname "$0")"
mkdir -p bin/certs
cd bin/certs
if [ ! -f server.pfx ]; then
  # A name of its own each time: the Mono store files a CA by its name and keeps an older one of the same name.
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -keyout ca.key -out ca.pem -subj "/CN=TelroVex VendorServices local CA $(date +%s%N)" \
    -addext basicConstraints=critical,CA:TRUE -addext keyUsage=critical,keyCertSign,cRLSign 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -keyout server.key -out server.csr -subj "/CN=services.cadvendor.example" 2>/dev/null
  printf 'subjectAltName=DNS:www.cadvendor.example,DNS:services.cadvendor.example,DNS:vendor.example,DNS:services.vendor.example,DNS:updates.example\nextendedKeyUsage=serverAuth\n' > server.ext
  openssl x509 -req -days 3650 -in server.csr -CA ca.pem -CAkey ca.key -CAcreateserial -out server.pem -extfile server.ext 2>/dev/null
  # Mono reads a .pfx only with the old encryption.
  openssl pkcs12 -export -in server.pem -inkey server.key -out server.pfx -passout pass: -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
fi
cert-sync --user ca.pem >/dev/null
