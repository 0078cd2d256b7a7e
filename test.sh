#!/usr/bin/env bash
# The test command: installs what is missing from Debian's packages, builds the serial stand-in
# and runs the tests under Mono and Xvfb with the stand-in preloaded.
set -euo pipefail
cd "$(dirname "$0")"
missing=()
for p in mono-devel socat xvfb xauth gcc; do
  dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p")
done
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}"
fi
mkdir -p stubs/serial/bin
gcc -shared -fPIC -o stubs/serial/bin/libptyioctl.so stubs/serial/ptyioctl.c -ldl
LD_PRELOAD="$PWD/stubs/serial/bin/libptyioctl.so" xvfb-run -a dotnet test tests/CSR.Tests.csproj
