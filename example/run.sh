#!/bin/bash
# Builds the example, makes a fresh OIS store from example/store and runs one session against it.
set -e
cd "$(dirname "$0")"
dotnet build Example.csproj -nologo -v q -clp:NoSummary
out=bin/Debug/net48
store="$PWD/bin/ois"
rm -rf "$store"
mkdir -p "$store"
cp store/ScheduleList.xml "$store/"
for dump in store/*.dump; do
    dump2dcm -q +te "$dump" "$store/$(basename "$dump" .dump).dcm"
done
export OIS_STORE="$store"
cd "$out"
MONO_IOMAP=all mono Example.exe
