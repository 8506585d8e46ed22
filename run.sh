#!/usr/bin/env bash
# Builds the service and serves it at http://127.0.0.1:8090/ in the foreground: nginx passes every request
# to fastcgi-mono-server4 on 127.0.0.1:9000. Both servers stop when this script ends.
set -eu
cd "$(dirname "$0")"
dotnet build src
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
fastcgi=$!
nginx -p "$PWD/" -c nginx.conf -g 'daemon off;' &
web=$!
trap 'kill $fastcgi $web 2>/dev/null' EXIT
trap 'exit 1' INT TERM
wait -n
