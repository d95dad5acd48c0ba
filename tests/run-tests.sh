#!/usr/bin/env bash
# Builds the solution and runs the tests. Off Windows the test host needs the Windows desktop
# framework: it is laid out in a private dotnet root from the package the test project downloads.
set -euo pipefail
cd "$(dirname "$0")/.."

case "${OS:-}$(uname -s)" in
  Windows_NT*|*MINGW*|*MSYS*|*CYGWIN*) exec dotnet test ;;
esac

export DOTNET_ReadyToRun=0
dotnet build

version=10.0.12
case "$(uname -m)" in aarch64|arm64) rid=win-arm64 ;; *) rid=win-x64 ;; esac
packages=$(dotnet nuget locals global-packages --list | sed 's/^[^:]*: *//')
desktop="$packages/microsoft.windowsdesktop.app.runtime.$rid/$version/runtimes/$rid/lib/net10.0"
installed=$(dirname "$(readlink -f "$(command -v dotnet)")")
root="$PWD/.dotnet-test"

rm -rf "$root"
mkdir -p "$root/shared/Microsoft.WindowsDesktop.App"
cp "$installed/dotnet" "$root/dotnet"
cp -r "$installed/host" "$root/host"
ln -s "$installed/shared/Microsoft.NETCore.App" "$root/shared/Microsoft.NETCore.App"
ln -s "$desktop" "$root/shared/Microsoft.WindowsDesktop.App/$version"

dotnet test --no-build -- RunConfiguration.DotNetHostPath="$root/dotnet"
