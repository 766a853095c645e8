#!/usr/bin/env bash
# Starts the app: the stand-in server (stubs/Server) on 127.0.0.1, then the phone stand-in
# (stubs/Phone) pointed at it. Arguments set the device as the commands do: gps off, net off, at LAT LNG.
set -e
cd "$(dirname "$0")"
dotnet build MyGoogleMaps.slnx -v q -nologo > /dev/null
PORT=${PORT:-5080}
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --urls "http://127.0.0.1:$PORT" > /dev/null &
trap 'kill $!' EXIT
until (echo > "/dev/tcp/127.0.0.1/$PORT") 2> /dev/null; do sleep 0.2; done
export DEALER_API_URL=${DEALER_API_URL:-http://127.0.0.1:$PORT/api}
export PLACES_NEARBY_URL=${PLACES_NEARBY_URL:-http://127.0.0.1:$PORT/maps/api/place/nearbysearch/json}
dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll "$@"
