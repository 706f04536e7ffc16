#!/usr/bin/env bash
# Installs what is missing, builds the solution and the tests, and runs the tests.
set -eu
cd "$(dirname "$0")"
need=""
for p in mono-complete xvfb xauth gcc; do dpkg -s $p >/dev/null 2>&1 || need="$need $p"; done
if [ -n "$need" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
dotnet build TagConverter.sln -nologo -v q
dotnet build tests/Tests.csproj -nologo -v q
bash stubs/S7Api/setup.sh >/dev/null
bash tests/run.sh
