#!/usr/bin/env bash
# Starts the game's server stand-in on a free port of this machine, points the web calls at it
# through the standard proxy setting, and runs the example, which reads commands from standard input.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Game.slnx -v q -nologo > /dev/null
port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("localhost", 0)); print(s.getsockname()[1])')
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$port" > "${TMPDIR:-/tmp}/rcgame-server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
http_proxy="http://localhost:$port" dotnet example/bin/Debug/net10.0/Example.dll
