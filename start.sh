#!/usr/bin/env bash
# Builds, starts the stand-in server on STANDIN_SERVER and the app (example/), which reads typed
# commands from standard input; the server stops when the app ends. --offline starts the app alone.
set -e
cd "$(dirname "$0")"
dotnet build ArApp.slnx -nologo -v q -clp:ErrorsOnly >&2
if [ "$1" != "--offline" ]; then
  dotnet stubs/Server/bin/Debug/net10.0/Server.dll stubs/content server-record.txt >&2 &
  server=$!
  trap 'kill $server 2>/dev/null' EXIT
  address=${STANDIN_SERVER:-http://127.0.0.1:8765}; address=${address#*://}; address=${address%%/*}
  for i in $(seq 100); do (echo > "/dev/tcp/${address%:*}/${address#*:}") 2>/dev/null && break; sleep 0.1; done
fi
dotnet example/bin/Debug/net10.0/Example.dll
