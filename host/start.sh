#!/usr/bin/env bash
# The start (see README, "Start"): builds what is out of date, starts the game server stand-in on a free port of
# 127.0.0.1, and the host pointed at it. The host reads the typed commands from standard input, or from the
# file given; the game's data folder (its saved settings, so the registered player) is host/bin/Data, or the
# folder in $DATA; the server's data folder is stubs/GameServer/data as built, with the JSON files of the folder
# in $SERVER_DATA, if set, laid over it (stubs/GameServer/Program.cs). The server stops when the host has quit: its
# standard input closes. With several files the host starts once for each, in turn, against the same server (what
# it kept stays for the next start); $DATA may then name a data folder for each start, separated by ':' (a new
# phone: a folder of its own), the last serving the rest.
#   host/start.sh [COMMANDS_FILE ...]
set -e
cd "$(dirname "$0")/.."
HOST=host/bin/Debug/net48/Host.exe
SERVER=stubs/GameServer/bin/Debug/net48/GameServer.exe
if [ ! -f "$HOST" ] || [ ! -f "$SERVER" ] || [ -n "$(find src host stubs -newer "$HOST" -type f ! -path '*/bin/*' ! -path '*/obj/*' -print -quit)" ]; then
	for project in host/Host.csproj stubs/GameServer/GameServer.csproj; do
		if ! built=$(dotnet build "$project" -nologo -v:q 2>&1); then echo "$built" >&2; exit 1; fi
	done
	touch "$HOST"
fi
PORT=${PORT:-8080}
while (echo >"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; do PORT=$((PORT + 1)); done
coproc SERVER_PROC { exec mono "$SERVER" "$PORT" src/Resources/Settings/Network.json ${SERVER_DATA:+"$SERVER_DATA"}; }
read -r LISTENING <&"${SERVER_PROC[0]}"
echo "$LISTENING" >&2
IFS=: read -ra FOLDERS <<<"${DATA:-host/bin/Data}"
if [ $# -eq 0 ]; then mono "$HOST" --data "${FOLDERS[0]}" "http://127.0.0.1:$PORT"; fi
for ((i = 1; i <= $#; i++)); do mono "$HOST" --data "${FOLDERS[i - 1]:-${FOLDERS[-1]}}" "http://127.0.0.1:$PORT" "${!i}"; done
exec {SERVER_PROC[1]}>&-
wait
