#!/usr/bin/env bash
# Builds everything and runs the tests under Mono; the tests start the site themselves (ports 18080,
# 19000 and web.config's stand-in port), so stop a running ./start.sh first.
cd "$(dirname "$0")" || exit 1
dotnet build || exit 1
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" Tests/bin/Debug/net48/Belrevia.Cms.Tests.dll "$@"
