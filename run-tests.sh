#!/usr/bin/env bash
# Builds every project and runs all tests with xunit's console runner under Mono in a virtual X display.
set -eu
cd "$(dirname "$0")"
need=""
for p in mono-runtime libmono-system-windows-forms4.0-cil mono-devel xvfb xauth; do
   dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
   apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
dotnet build All.slnx -nologo -v q -clp:ErrorsOnly
packages=$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')
results=$(mktemp -d)
status=0
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
   tests/bin/Debug/net48/Tests.dll -noshadow -parallel none -xml "$results/results.xml" || status=$?
python3 - "$results/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find("assembly")
print("%s passed, %s failed" % (a.get("passed"), int(a.get("failed")) + int(a.get("errors", "0"))))
PY
exit $status
