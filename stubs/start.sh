#!/usr/bin/env bash
# Starts the app's server replacement (stubs/Server) on 127.0.0.1, then the app on the plain iOS
# stand-in, pointed at it through the preferences file. Screen commands come on standard input.
# State is kept under ELTATO_HOME (default ~/.eltato), so preferences survive a restart.
set -euo pipefail
cd "$(dirname "$0")/.."
home="${ELTATO_HOME:-$HOME/.eltato}"
mkdir -p "$home/data" "$home/server"
export PREFERENCES_FILE="$home/preferences.json" DATA_FOLDER="$home/data"
port="$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')"
dotnet build stubs/Server/Server.csproj -v q -nologo >&2
dotnet build 001_EltaToiOS/EltaTo.iOS.csproj -v q -nologo >&2
dotnet run --no-build --project stubs/Server -- --urls "http://127.0.0.1:$port" --data "$home/server" >"$home/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until grep -q listening "$home/server.log" 2>/dev/null; do
	kill -0 $server 2>/dev/null || { cat "$home/server.log" >&2; exit 1; }
	sleep 0.2
done
python3 - "$PREFERENCES_FILE" "http://127.0.0.1:$port" <<'PY'
import json, os, sys
path, url = sys.argv[1], sys.argv[2]
prefs = json.load(open(path)) if os.path.exists(path) else {}
prefs["setting_baseurl"] = url
json.dump(prefs, open(path, "w"), indent=2)
PY
dotnet run --no-build --project 001_EltaToiOS
