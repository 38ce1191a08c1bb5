#!/usr/bin/env bash
# Builds the add-in, the stand-ins in stubs/ and the tests, then runs the tests under Mono and Xvfb.
# Ends with the line "N passed, N failed"; exits non-zero on any failure.
set -uo pipefail
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q -clp:ErrorsOnly || { echo "0 passed, 1 failed"; exit 1; }
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
results=$(mktemp -d)
# Each test class runs in a Mono process of its own: Mono's WinForms keeps state of a process's
# first UI thread, and may abort while tearing the UI down; the counts come from the results files.
classes=$(grep -ohP 'public class \K\w+Tests\b' tests/*.cs | sort -u)
for class in $classes; do
  [ $# -gt 0 ] && [[ " $* " != *" $class "* ]] && continue
  # A run whose runner dies before writing its results (seen: an abort while it sorts them) is tried once more.
  for try in 1 2; do
    HOME="$results" MONO_IOMAP=all timeout 600 xvfb-run -a -s "-screen 0 1280x1024x24" \
      mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow -parallel none -class "Tests.$class" -xml "$results/$class.xml" \
      2>&1 | grep -vE "^\s*(at |0x)|^#[0-9]|GLib-WARNING|out of sync|cant resolve internal call"
    [ -s "$results/$class.xml" ] && break
  done
  [ -s "$results/$class.xml" ] || echo "$class: no results (the run did not finish)" | tee "$results/$class.missing"
done
python3 - "$results" <<'PY'
import sys, glob, xml.etree.ElementTree as ET
passed = failed = 0
for f in glob.glob(sys.argv[1] + "/*.xml"):
    try:
        a = ET.parse(f).getroot().find("assembly")
        passed += int(a.get("passed")); failed += int(a.get("failed")) + int(a.get("errors", 0))
    except Exception:
        failed += 1
failed += len(glob.glob(sys.argv[1] + "/*.missing"))
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed or not passed else 0)
PY
