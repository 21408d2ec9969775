#!/usr/bin/env bash
# Runs every part's tests (after `dotnet build Station.sln`): each part in a process of its own, since the
# station's services are one static facade per process; each within a time limit, and once more if it fails.
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
passed=0; failed=0
for part in $(cd tests && ls -d */ | tr -d / | grep -vx 'bin\|obj'); do
  for try in 1 2; do
    timeout 420 xvfb-run -a dotnet test tests/Tests.csproj --no-build --filter "FullyQualifiedName~Tests.$part" > /tmp/station-test-$part.log 2>&1 && ok=1 || ok=0
    grep -E 'Passed!|Failed!|\[FAIL\]' /tmp/station-test-$part.log | sed "s/^/$part: /" || true
    [ $ok = 1 ] && break
  done
  line=$(grep -o 'Failed: *[0-9]*, Passed: *[0-9]*' /tmp/station-test-$part.log | tail -1 || true)
  f=$(echo "$line" | sed -nE 's/Failed: *([0-9]*).*/\1/p'); p=$(echo "$line" | sed -nE 's/.*Passed: *([0-9]*)/\1/p')
  f=${f:-0}; p=${p:-0}
  [ $ok = 1 ] || [ "$f" -gt 0 ] || f=1
  passed=$((passed + p)); failed=$((failed + f))
done
echo "$passed passed, $failed failed"
[ $failed = 0 ]
