#!/usr/bin/env bash
# Starts the game's server stand-in and the host together; the server stops when the host quits.
set -e
cd "$(dirname "$0")"
dotnet build stubs/Host -v q -nologo > /dev/null
dotnet build stubs/GameServer -v q -nologo > /dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll > /dev/null &
server=$!
trap 'kill $server 2> /dev/null' EXIT
sleep 1
dotnet stubs/Host/bin/Debug/net10.0/Host.dll "$@"
