#!/bin/bash
# Builds QuadeRio and starts it here with the stand-ins from stubs/: the seeded local IMAP server (sign in as
# backup@zoho.com / quaderio-demo), the IMAP setting pointed at it, the Explorer stand-in on PATH,
# MONO_IOMAP=all for the program's '\' paths, and Xvfb where there is no display.
set -e
here=$(cd "$(dirname "$0")" && pwd)
dotnet build "$here/../src/QuadeRio.csproj" -c Release -o "$here/../out" >/dev/null
"$here/imap/start.sh"
sed -i 's|key="ImapServer" value="[^"]*"|key="ImapServer" value="localhost"|' "$here/../out/QuadeRio.exe.config"
export PATH="$here/bin:$PATH" MONO_IOMAP=all
cd "$here/../out"
if [ -n "$DISPLAY" ]; then exec mono QuadeRio.exe; else exec xvfb-run -a mono QuadeRio.exe; fi
