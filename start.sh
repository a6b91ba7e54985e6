#!/usr/bin/env bash
# Builds, installs, starts the web server, then starts a program on $DISPLAY with the environment of
# README.md. Usage: bash start.sh [PROGRAM [ARGS...]]   (default TelnoVo.exe, the tray program)
#   bash start.sh TelnoVoMessager.exe 1
#   bash start.sh WebUpdateClient.exe menu
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
cd "$ROOT"
dotnet build Spus.sln -v q -nologo -clp:ErrorsOnly >/dev/null
bash install.sh >/dev/null
bash web.sh
. "$ROOT/install/env.sh"
PROGRAM="${1:-TelnoVo.exe}"; shift || true
# the tray icon needs a system tray; under Xvfb there is none until one is started
if [ "$PROGRAM" = TelnoVo.exe ] && ! pgrep -x trayer >/dev/null && ! pgrep -x stalonetray >/dev/null; then
  (trayer --edge bottom --align right --widthtype pixel --width 120 --height 24 >/dev/null 2>&1 &)
  sleep 1
fi
if [ "$PROGRAM" = WebUpdateClient.exe ]; then cd "$ROOT/install"; else cd "$ROOT/install/css"; fi
exec mono "$PROGRAM" "$@"
