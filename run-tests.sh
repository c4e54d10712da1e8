#!/usr/bin/env bash
# Builds the whole solution and runs every test assembly under Mono.
# Prints "N passed, N failed" as its last line; exits non-zero on any failure.
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build CalraRa.sln -c Release -nologo -v minimal || { echo "0 passed, 1 failed"; exit 1; }
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
passed=0; failed=0; rc=0
for dll in tests/*/bin/Release/net48/*.Tests.dll; do
  # Mono's socket code can end the process from a pool thread when a library closes the wait
  # handle of a read that has just completed (ObjectDisposedException in SocketAsyncResult,
  # seen with FluentFTP's timed reads); a run that ends without its summary is run once more.
  for attempt in 1 2; do
    out=$(mono "$runner" "$dll" -noappdomain -parallel none 2>&1); r=$?
    echo "$out"
    line=$(echo "$out" | grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" | tail -1)
    [ -n "$line" ] && break
  done
  [ $r -eq 0 ] || rc=1
  if [ -z "$line" ]; then failed=$((failed + 1)); rc=1; continue; fi
  t=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/'); e=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
  f=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/'); s=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
  passed=$((passed + t - f - s)); failed=$((failed + f + e))
done
echo "$passed passed, $failed failed"
[ $rc -eq 0 ] && [ $failed -eq 0 ]
