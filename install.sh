#!/usr/bin/env bash
# Lays out the install tree from the build output, as the Windows installer does (README.md).
# Usage: bash install.sh [INSTALL]   (default ./install; run `dotnet build Spus.sln` first)
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
INSTALL="$(mkdir -p "${1:-$ROOT/install}" && cd "${1:-$ROOT/install}" && pwd)"
REG="$INSTALL/registry"

mkdir -p "$INSTALL/css/data" "$INSTALL/css/warehouse" "$INSTALL/css/backup"

# programs and their libraries
for part in 003_UFIDATelnoVo 004_UFIDATelnoVoSearchAndDownSpLib 005_TelnoVoMsgBox 006_UFIDATelnoVo 010_UFIDATelnoVoTelnoVoDbAccess 011_UFIDATelnoVoTaskManage; do
  [ -d "$ROOT/$part/bin/Debug" ] && cp -r --remove-destination "$ROOT/$part/bin/Debug/." "$INSTALL/css/"
done
# the tools' updater, one level above the programs
[ -d "$ROOT/012_WebUpdateClient/bin/Debug" ] && cp -r --remove-destination "$ROOT/012_WebUpdateClient/bin/Debug/." "$INSTALL/"
[ -f "$INSTALL/UpdateConfig.xml" ] || cp "$ROOT/012_WebUpdateClient/UpdateConfig.xml" "$INSTALL/"
rm -f "$INSTALL"/css/*.pdb "$INSTALL"/*.pdb
chmod +x "$INSTALL"/css/*.exe "$INSTALL"/*.exe

# the SpusInfoCenter web application (007) and its update tree
mkdir -p "$INSTALL/css/web/bin" "$INSTALL/css/web/Updates/CSS/AppFiles" "$INSTALL/css/web/Updates/CSS/ConfigFiles"
cp --remove-destination "$ROOT"/007_UFIDA/web/* "$INSTALL/css/web/"
cp --remove-destination "$ROOT"/007_UFIDA/bin/Debug/*.dll "$INSTALL/css/web/bin/"

# the SpusInfo web application (001)
mkdir -p "$INSTALL/css/spusinfo/bin"
cp --remove-destination "$ROOT"/001_SpusInfo/web/* "$INSTALL/css/spusinfo/"
cp --remove-destination "$ROOT"/001_SpusInfo/bin/Debug/*.dll "$INSTALL/css/spusinfo/bin/"

# the patch database
[ -f "$INSTALL/css/data/sp.mdb" ] || sqlite3 "$INSTALL/css/data/sp.mdb" < "$ROOT/010_UFIDATelnoVoTelnoVoDbAccess/sp.sql"

# HKLM\SOFTWARE\UFIDA\Spus\install (default) = INSTALL, in Mono's registry files
mkdir -p "$REG/LocalMachine/software/ufida/spus/install"
printf '<values><value name="" type="string">%s</value></values>' "$INSTALL" \
  > "$REG/LocalMachine/software/ufida/spus/install/values.xml"

# the class key of the Excel stand-in (stubs/Excel), as installing Excel registers it
mkdir -p "$REG/ClassesRoot/clsid/{00024500-0000-0000-c000-000000000046}"
printf '<values><value name="" type="string">Excel.Application</value></values>' \
  > "$REG/ClassesRoot/clsid/{00024500-0000-0000-c000-000000000046}/values.xml"

# Common Files: \ufidaspus\css (also spelt \UFIDASPUS\css) with the shipped defaults
mkdir -p /ufidaspus/css/SpusLog
[ -e /UFIDASPUS ] || ln -s /ufidaspus /UFIDASPUS
for f in 003_UFIDATelnoVo/SpusConfig.xml 003_UFIDATelnoVo/UfProductInfo.xml 003_UFIDATelnoVo/TelnoVoInfo.xml 011_UFIDATelnoVoTaskManage/SpusTask.xml; do
  [ -f "/ufidaspus/css/$(basename "$f")" ] || cp "$ROOT/$f" /ufidaspus/css/
done

# the pages save the folders in lower case (CtrlBaseSetting): that spelling of the install folder leads to it
LOWER="$(echo "$INSTALL" | tr '[:upper:]' '[:lower:]')"
[ -e "$LOWER" ] || { mkdir -p "$(dirname "$LOWER")"; ln -s "$INSTALL" "$LOWER"; }

# the web server's start script in the install folder (web.sh, README.md)
printf '#!/usr/bin/env bash\nSPUS_INSTALL="%s" exec bash "%s/web.sh" "$@"\n' "$INSTALL" "$ROOT" > "$INSTALL/web.sh"

# the forms' font 宋体: fontconfig draws it with a Chinese font (Debian's fonts-droid-fallback); the Chinese
# captions in the default font (DejaVu Sans here) take the lower AR PL UMing (fonts-arphic-uming), so that
# they fit the 22-pixel buttons
cat > "$INSTALL/fonts.conf" <<EOF
<?xml version="1.0"?>
<!DOCTYPE fontconfig SYSTEM "fonts.dtd">
<fontconfig>
  <include>/etc/fonts/fonts.conf</include>
  <alias binding="same"><family>宋体</family><prefer><family>Droid Sans Fallback</family></prefer></alias>
  <alias binding="same"><family>DejaVu Sans</family><prefer><family>DejaVu Sans</family><family>AR PL UMing CN</family></prefer></alias>
</fontconfig>
EOF

# the environment of every start command and test
cat > "$INSTALL/env.sh" <<EOF
export MONO_IOMAP=all
export MONO_REGISTRY_PATH="$REG"
export SPUS_INSTALL="$INSTALL"
export FONTCONFIG_FILE="$INSTALL/fonts.conf"
export PATH="$ROOT/stubs/windows:\$PATH"
EOF
echo "installed in $INSTALL"
