#!/bin/bash
# Builds the add-in, the example and the tests, then runs the tests under Mono and Xvfb.
set -e
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q
runner=$(ls ~/.nuget/packages/nunit.consolerunner/3.16.3/tools/nunit3-console.exe)
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll --noresult
