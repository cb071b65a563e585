#!/bin/sh
# Builds every project, then runs the tests under Xvfb, with openbox as the window manager
# (Mono raises Form.Activated only under one).
set -e
cd "$(dirname "$0")"
xbuild /nologo /verbosity:minimal VeldeLio.sln
xvfb-run -a sh -c 'openbox & sleep 1; nunit-console -nologo -noshadow tests/bin/Debug/VeldeLio.Tests.dll; result=$?; kill $!; exit $result'
