#!/usr/bin/env bash
# Stand-in for the host CAD program, which cannot run here: it does the host's part of a plug-in
# call. It copies one folder of stubs/ (settings.xml and the exported drawing.xml) to a fresh
# temporary folder, starts the built plug-in there under mono with the drawing as first argument,
# and when the window has closed prints the drawing as written back.
# Usage: bash stubs/host.sh pattern|component|schematic|board
set -eu
here=$(cd "$(dirname "$0")" && pwd)
exe=$here/../src/bin/Release/net48/DashLine.exe
work=$(mktemp -d)
cp "$here/$1/settings.xml" "$here/$1/drawing.xml" "$work/"
cd "$work"
mono "$exe" "$work/drawing.xml"
cat "$work/drawing.xml"
