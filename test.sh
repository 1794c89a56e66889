#!/bin/bash
# Builds the site and its tests, starts the site with its stand-ins (start.sh), runs every test under Mono.
# The last line says "N passed, N failed"; the exit code is not 0 when a test failed.
set -e
cd "$(dirname "$0")"
./start.sh
dotnet build tests/Appform.Tests -nologo -v q -clp:ErrorsOnly
packages=$(dotnet nuget locals global-packages --list | sed 's/^[^:]*: *//')
set +e
MONO_IOMAP=all mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/Appform.Tests/bin/Debug/net48/Appform.Tests.dll -noshadow -nologo -xml .run/tests.xml
python3 - <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse('.run/tests.xml').getroot().find('assembly')
passed, failed = int(a.get('passed')), int(a.get('failed')) + int(a.get('errors', 0))
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed or passed == 0 else 0)
PY
