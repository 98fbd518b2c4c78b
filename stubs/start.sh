#!/bin/bash
# Starts the utility on this machine with its stand-ins from stubs/: the banks' services on
# 127.0.0.1:8090, the test certificates, and the customer display on COM5 (a pty pair made by
# socat, which prints here what the display receives).
set -e
cd "$(dirname "$0")/.."
dotnet build src
dotnet build stubs/Bank
gcc -shared -fPIC -o stubs/display/modemlines.so stubs/display/modemlines.c -ldl
bash stubs/certs.sh src/bin/Debug/net48 .
trap 'kill $(jobs -p) 2>/dev/null' EXIT
mono stubs/Bank/bin/Debug/net48/BankStub.exe http://127.0.0.1:8090/ TestPassword &
socat -v -x pty,link=COM5,raw,echo=0 pty,link=display,raw,echo=0 &
sleep 1
LANG=ru_RU.UTF-8 MONO_IOMAP=all LD_PRELOAD=$PWD/stubs/display/modemlines.so mono src/bin/Debug/net48/ComWriter.exe
