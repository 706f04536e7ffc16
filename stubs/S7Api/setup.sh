#!/usr/bin/env bash
# Setup step of the stand-in for the STEP 7 automation API: records STEP 7 as installed, as its
# installer would, by writing HKLM\SOFTWARE\Siemens\AUTSW\STEP7 Version = 5.6 into Mono's registry
# (kept in files under /etc/mono/registry, so run it as root). The plug-in only reads this key.
# Optional argument: the version to write (default 5.6).
set -eu
version="${1:-5.6}"
csharp -e "using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"SOFTWARE\\Siemens\\AUTSW\\STEP7\")) key.SetValue(\"Version\", \"$version\");"
csharp -e 'print(Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Siemens\AUTSW\STEP7", "Version", null));'
