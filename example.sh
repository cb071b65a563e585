#!/bin/sh
# Runs the example here: builds, starts the stand-in device, then the example under Xvfb with openbox,
# scanning 127.0.0.1. The stand-in stops when the example ends.
set -e
cd "$(dirname "$0")"
xbuild /nologo /verbosity:minimal VeldeLio.sln
mono stubs/CameraDevice/bin/Debug/CameraDevice.exe &
device=$!
xvfb-run -a sh -c 'openbox & mono example/bin/Debug/Example.exe 127.0.0.1; kill $!' || true
kill $device
