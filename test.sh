#!/bin/bash
# Builds the program, its stand-ins and the tests, then runs the tests under Mono.
set -e
cd "$(dirname "$0")"
dotnet build tests/ValraTro.Tests/ValraTro.Tests.csproj -c Release -nologo -v q
export MONO_IOMAP=all
out=$(mktemp)
trap 'rm -f "$out"' EXIT
set +e
xvfb-run -a mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
    tests/ValraTro.Tests/bin/Release/net48/ValraTro.Tests.dll -parallel none | tee "$out"
rc=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$out" |
    { read t e f s && echo "$((t - e - f - s)) passed, $((e + f)) failed, $s skipped"; }
exit $rc
