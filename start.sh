#!/usr/bin/env bash
# Builds the module and serves web/ on http://127.0.0.1:${PORT:-8080}/ with Debian's Mono ASP.NET
# hosting: fastcgi-mono-server4 behind nginx (Debian 12's xsp4 front end does not start; see README).
set -euo pipefail
cd "$(dirname "$0")"
PORT=${PORT:-8080}
missing=()
command -v mono >/dev/null 2>&1 || missing+=(mono-devel)
command -v fastcgi-mono-server4 >/dev/null 2>&1 || missing+=(mono-fastcgi-server4)
command -v nginx >/dev/null 2>&1 || [ -x /usr/sbin/nginx ] || missing+=(nginx-light)
if [ ${#missing[@]} -gt 0 ]; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
fi
dotnet build LicenseReview.slnx
run=$(mktemp -d)
sed -e "s#@RUN@#$run#g" -e "s#@WEB@#$PWD/web#g" -e "s#@PORT@#$PORT#g" -e "s#@FCGI@#$((PORT + 1))#g" nginx.conf > "$run/nginx.conf"
fastcgi-mono-server4 /applications=/:"$PWD/web" /socket=tcp:127.0.0.1:$((PORT + 1)) &
trap 'kill $! 2>/dev/null; rm -rf "$run"' EXIT
echo "Serving http://127.0.0.1:$PORT/ (Ctrl-C stops)"
/usr/sbin/nginx -c "$run/nginx.conf"
