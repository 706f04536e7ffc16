#!/usr/bin/env bash
# Runs the xunit tests in bin/TagConverter.Tests.dll under Mono and Xvfb; extra arguments go to
# xunit.console (e.g. -class TagConverter.Tests.Core.X). Ends with the line "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" bin/TagConverter.Tests.dll -noshadow -parallel none -xml bin/test-results.xml "$@"
rc=$?
python3 - <<'PY'
import xml.etree.ElementTree as ET
try:
    r = ET.parse('bin/test-results.xml').getroot()
    t = sum(int(a.get('total')) for a in r.iter('assembly'))
    f = sum(int(a.get('failed')) + int(a.get('errors', 0)) for a in r.iter('assembly'))
    s = sum(int(a.get('skipped')) for a in r.iter('assembly'))
    print('%d passed, %d failed' % (t - f - s, f))
except Exception as e:
    print('0 passed, 1 failed')
PY
exit $rc
