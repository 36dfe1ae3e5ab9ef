#!/usr/bin/env bash
# Builds the suite and runs the tests under Mono (see DESIGN.md); ends with "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
dotnet build LiteSuite.slnx -nologo -v q || exit 1
data=$(mktemp -d)
trap 'rm -rf "$data"' EXIT
export MONO_IOMAP=all XDG_DATA_HOME="$data/data" XDG_CONFIG_HOME="$data/config" HOME="$data/home"
mkdir -p "$XDG_DATA_HOME" "$XDG_CONFIG_HOME" "$HOME"
xvfb-run -a mono bin/xunit.console.exe bin/Suite.Tests.dll -noshadow -xml "$data/results.xml" > "$data/out.txt" 2>&1
rc=$?
cat "$data/out.txt"
passed=$(grep -o 'result="Pass"' "$data/results.xml" 2>/dev/null | wc -l)
failed=$(grep -o 'result="Fail"' "$data/results.xml" 2>/dev/null | wc -l)
echo "$passed passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$passed" -gt 0 ] && [ "$failed" -eq 0 ]
