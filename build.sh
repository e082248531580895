#!/usr/bin/env bash
# Builds the library, the example and the tests (Release, net48); "./build.sh test" then runs the
# tests under mono with the xunit console runner, one at a time (libgdiplus and fontconfig are not
# safe to call from several threads).
set -e
cd "$(dirname "$0")"
dotnet build tests/BarCode.Tests.csproj -c Release -nologo -v quiet
dotnet build example/Example.csproj -c Release -nologo -v quiet
# stubs/User32: GetDC/ReleaseDC for the EMF output, beside each assembly that loads BarCode.dll
for dir in src/bin/Release/net48 example/bin/Release/net48 tests/bin/Release/net48; do
  gcc -shared -fPIC -O2 -o "$dir/libUser32.so" stubs/User32/user32.c
done
if [ "${1:-}" = test ]; then
  packages=$(dotnet nuget locals global-packages --list | sed 's/^[^:]*: *//')
  mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Release/net48/BarCode.Tests.dll -noshadow -parallel none
fi
