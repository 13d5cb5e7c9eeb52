#!/usr/bin/env bash
# Serves the demo site at http://127.0.0.1:PORT/WebForm.aspx until stopped, through nginx and
# Mono's FastCGI server. Usage: ./start.sh [PORT] [SITE_FOLDER]
# (defaults: 8080 and the SyleTo.Installation folder beside this script; build it first).
set -eu
here="$(cd "$(dirname "$0")" && pwd)"
port="${1:-8080}"
site="$(cd "${2:-$here/SyleTo.Installation}" && pwd)"
run="$(mktemp -d)"
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
# FindBinPath builds paths with "\bin": MONO_IOMAP lets Mono find them.
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$site" /socket=unix:"$run/fastcgi.sock" &
sed -e "s|@PORT@|$port|g" -e "s|@SITE@|$site|g" -e "s|@RUN@|$run|g" "$here/nginx.conf" > "$run/nginx.conf"
nginx -p "$run" -e "$run/error.log" -c "$run/nginx.conf" -g 'daemon off;' &
echo "Serving $site at http://127.0.0.1:$port/WebForm.aspx"
wait -n
