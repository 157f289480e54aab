#!/usr/bin/env bash
# Builds everything, starts the stand-in OPC XML-DA server on 127.0.0.1, runs the tests under
# mono and stops the server; exits with the test runner's status.
set -eu
cd "$(dirname "$0")"
dotnet build OPCXmlDaClient.sln
mono stubs/OpcXmlDaServer/bin/Debug/net48/OpcXmlDaServer.exe http://127.0.0.1:18080/OpcXmlDa/ &
server=$!
trap 'kill $server' EXIT
for i in $(seq 100); do
  (exec 3<>/dev/tcp/127.0.0.1/18080) 2>/dev/null && break
  sleep 0.1
done
packages=$(dotnet nuget locals global-packages --list | sed "s/^global-packages: //")
mono "${packages%/}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/OPCXmlDaClient.Tests.dll
