#!/usr/bin/env bash
# ./run.sh test   builds everything and runs the tests
# ./run.sh start  builds everything and starts the example site
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD

dotnet build all.slnx -nologo -v quiet

case "${1:-}" in
  test)
    mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
      tests/bin/Debug/net48/Valvilio.Modules.Tests.dll -parallel none
    ;;
  *)
    echo "usage: ./run.sh test|start" >&2
    exit 2
    ;;
esac
