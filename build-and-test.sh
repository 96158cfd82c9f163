#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono; prints "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Program.slnx -c Release
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
rc=0
xvfb-run -a mono "$runner" tests/Program.Tests/bin/Release/net48/Program.Tests.dll -parallel none -xml results.xml || rc=$?
python3 - <<'PY'
import xml.etree.ElementTree as ET
r = ET.parse('results.xml').getroot()
a = r.findall('assembly')
print(f"{sum(int(x.get('passed', 0)) for x in a)} passed, "
      f"{sum(int(x.get('failed', 0)) + int(x.get('errors', 0)) for x in a)} failed")
PY
exit $rc
