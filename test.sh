#!/usr/bin/env bash
# Builds everything, lays out the install tree, and runs all tests under mono and Xvfb.
# Ends with the line "N passed, N failed"; a run that hangs (a window that stops answering) is stopped after 15 minutes.
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
cd "$ROOT"
dotnet build Spus.sln -v q -nologo -clp:ErrorsOnly
bash install.sh "$ROOT/install" >/dev/null
. "$ROOT/install/env.sh"
bash "$ROOT/web.sh" >/dev/null
export SPUS_ROOT="$ROOT"
# the runner sits in the program folder, so that each program finds its files beside its entry assembly
cp -u "$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"/xunit.runner.console/2.9.3/tools/net48/* "$ROOT/install/css/"
cd "$ROOT/install/css"
set +e
timeout 900 xvfb-run -a -s "-screen 0 1280x1024x24" mono xunit.console.exe "$ROOT/tests/bin/Debug/Spus.Tests.dll" -parallel none -noshadow -appdomains denied "$@" 2>&1 | tee "$ROOT/install/test.log"
bash "$ROOT/web.sh" stop
set -e
SUMMARY=$(grep -E "^\s*=== TEST EXECUTION SUMMARY|Total: [0-9]+" "$ROOT/install/test.log" | grep -oE "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" | tail -1)
TOTAL=$(echo "$SUMMARY" | sed -E 's/Total: ([0-9]+).*/\1/'); ERR=$(echo "$SUMMARY" | sed -E 's/.*Errors: ([0-9]+).*/\1/'); FAIL=$(echo "$SUMMARY" | sed -E 's/.*Failed: ([0-9]+)/\1/')
SKIP=$(grep -oE "Skipped: [0-9]+" "$ROOT/install/test.log" | tail -1 | grep -oE "[0-9]+"); SKIP=${SKIP:-0}
[ -n "$TOTAL" ] || { echo "0 passed, 1 failed"; exit 1; }
echo "$((TOTAL - FAIL - ERR - SKIP)) passed, $((FAIL + ERR)) failed"
[ "$FAIL" -eq 0 ] && [ "$ERR" -eq 0 ]
