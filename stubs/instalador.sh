#!/bin/sh
# Stand-in del instalador del navegador en Windows (no es el navegador): registra <exe> en
# App Paths del registro de Mono del usuario, con la ruta completa del navegador.
# Uso: stubs/instalador.sh chrome.exe /usr/bin/chromium
set -e
clave="$HOME/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/app paths/$1"
mkdir -p "$clave"
printf '<values>\n<value name=""\ntype="string">%s</value>\n</values>\n' "$2" > "$clave/values.xml"
