#!/usr/bin/env bash
# Builds everything and runs the tests under mono; exits with the test runner's status.
set -eu
cd "$(dirname "$0")"
dotnet build OPCXmlDaClient.sln
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/OPCXmlDaClient.Tests.dll
