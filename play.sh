#!/usr/bin/env bash
# Starts the game server stand-in on 127.0.0.1 (port $PORT, 8080 by default; its requests go to server.log)
# and the game against it. The game takes its input on standard input: click NAME, set NAME VALUE, wait SECONDS, show.
set -e
cd "$(dirname "$0")"
port=${PORT:-8080}
dotnet build stubs/gameserver -nologo -v q > /dev/null
dotnet build src -nologo -v q > /dev/null
dotnet stubs/gameserver/bin/Debug/net10.0/gameserver.dll "$port" > server.log &
server=$!
trap 'kill $server' EXIT
until grep -q listening server.log; do sleep 0.2; done
dotnet src/bin/Debug/net10.0/NinjaLife.dll --server "http://127.0.0.1:$port/" --data data --gallery stubs/gameserver/placeholder.png "$@"
