#!/usr/bin/env bash
# Builds the add-in, the stand-ins in stubs/ and the tests, then runs the tests under Mono and Xvfb.
# Ends with the line "N passed, N failed"; exits non-zero on any failure.
set -uo pipefail
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q -clp:ErrorsOnly || { echo "0 passed, 1 failed"; exit 1; }
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
results=$(mktemp -d)
# A home of its own keeps Mono's registry and settings of earlier runs out of the tests.
HOME="$results" MONO_IOMAP=all xvfb-run -a -s "-screen 0 1280x1024x24" \
  mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow -parallel none -xml "$results/results.xml" "$@"
code=$?
python3 - "$results/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().find("assembly")
    print(f"{int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed")
except Exception as e:
    print("0 passed, 1 failed")
PY
exit $code
