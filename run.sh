#!/usr/bin/env bash
# ./run.sh test   builds everything, starts what the tests need on a fresh database, runs the tests
# ./run.sh start  builds everything and starts the example site
set -euo pipefail
cd "$(dirname "$0")"
run=$PWD/.run
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT

wait_port() {
  for _ in $(seq 100); do
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return
    sleep 0.2
  done
  echo "nothing listens on 127.0.0.1:$1" >&2
  exit 1
}

# The SQL Server stand-in on 127.0.0.1:14330; a new database file gets the module's install script.
start_sql() {
  dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14330 "$1" \
    002_ValvilioModulesStoreLocator/src/01.00.00.SqlDataProvider dbo. "" &
  pids+=($!)
  wait_port 14330
}

dotnet build all.slnx -nologo -v quiet

case "${1:-}" in
  test)
    rm -rf "$run/test" && mkdir -p "$run/test"
    start_sql "$run/test/site.db"
    mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
      tests/bin/Debug/net48/Valvilio.Modules.Tests.dll -parallel none
    ;;
  *)
    echo "usage: ./run.sh test|start" >&2
    exit 2
    ;;
esac
