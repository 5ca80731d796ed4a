#!/usr/bin/env bash
# Starts TelroVex in the host stand-in (stubs/AcadHost), installed at setup/TelroVex.
#   ./start.sh [DRAWING ...]      then type commands (tordezo-about, tordezo-regen, ..., quit)
set -e
cd "$(dirname "$0")"
dotnet build TelroVex.sln -nologo -v:q >/dev/null
# The installer's part: HKCU\software\TORDEZO\TelroVex\Settings\InstallPath (Mono keeps HKCU in ~/.mono/registry).
key="$HOME/.mono/registry/CurrentUser/software/tordezo/telrovex/settings"
mkdir -p "$key"
printf '<values>\n<value name="InstallPath" type="string">%s</value>\n</values>\n' "$PWD/setup/TelroVex" > "$key/values.xml"
# The maker's web services: the stand-in stubs/VendorServices, as the proxy of the program's https calls.
stubs/VendorServices/certs.sh
coproc services { exec mono stubs/VendorServices/bin/Debug/net48/VendorServices.exe 0 stubs/VendorServices/bin/certs/server.pfx $$; }
services_pid=$services_PID
trap 'kill $services_pid' EXIT
read -r line <&"${services[0]}"
export http_proxy="http://${line##* }" https_proxy="http://${line##* }"
MONO_IOMAP=all xvfb-run -a mono stubs/AcadHost/bin/Debug/net48/AcadHost.exe src/bin/Debug/net48/TelroVex.dll "$@"
