#!/usr/bin/env bash
# Builds src/ and tests/, starts the stand-ins (stubs/start.sh) and runs the tests under Mono.
set -e
cd "$(dirname "$0")"
dotnet build tests/Pragma32ToGPAIS.Tests.csproj
stubs/start.sh
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
MONO_IOMAP=all mono "$runner" tests/bin/Debug/net48/Pragma32ToGPAIS.Tests.dll -noshadow -parallel none
