#!/usr/bin/env bash
# Starts what the Alarms API needs on this machine: RabbitMQ (installed from Debian's packages if missing)
# and the AMS stand-in (sign-in, events API, event source) on http://localhost:5001.
#   ./start.sh        then runs the API (ComponentTesting environment, in-memory database) on http://localhost:5000
#   ./start.sh deps   only starts RabbitMQ and the stand-in, in the background
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p logs

if ! command -v rabbitmq-server >/dev/null 2>&1; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq rabbitmq-server
fi
if ! rabbitmqctl -q status >/dev/null 2>&1; then
  rabbitmq-server -detached
  for _ in $(seq 1 60); do rabbitmqctl -q await_startup >/dev/null 2>&1 && break; sleep 1; done
fi

dotnet build Ixdalin.Alarms.sln -v q -nologo
if ! curl -sf http://localhost:5001/.well-known/openid-configuration >/dev/null; then
  (cd stubs/Ixdalin.Ams.StandIn && exec nohup dotnet bin/Debug/net10.0/Ixdalin.Ams.StandIn.dll) > logs/standin.log 2>&1 &
  for _ in $(seq 1 60); do curl -sf http://localhost:5001/.well-known/openid-configuration >/dev/null && break; sleep 1; done
fi

[ "${1:-}" = deps ] && exit 0
cd src/Ixdalin.Alarms.Api
ASPNETCORE_ENVIRONMENT=${ASPNETCORE_ENVIRONMENT:-ComponentTesting} exec dotnet bin/Debug/net10.0/Ixdalin.Alarms.Api.dll
