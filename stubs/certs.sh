#!/bin/bash
# Makes the test client certificates the code loads in place of the banks' own:
# rusCert.pfx in the folder $1 (beside the exe) and D:/Sber/sbercert.pfx below the folder $2
# (the working directory, where MONO_IOMAP=all resolves D:\Sber\sbercert.pfx).
# Legacy PKCS#12 ciphers, since Mono cannot read openssl's default ones.
set -e
key=$(mktemp)
openssl req -x509 -newkey rsa:2048 -nodes -keyout "$key" -out "$key.crt" -days 30 -subj /CN=ComWriter-test 2>/dev/null
mkdir -p "$2/D:/Sber"
for target in "$1/rusCert.pfx:CERT_PASSWORD_PLACEHOLDER" "$2/D:/Sber/sbercert.pfx:123456"; do
    openssl pkcs12 -export -in "$key.crt" -inkey "$key" -out "${target%:*}" -passout "pass:${target##*:}" \
        -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
done
rm -f "$key" "$key.crt"
