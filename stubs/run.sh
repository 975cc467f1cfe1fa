#!/usr/bin/env bash
# Builds the solution, starts the two stand-ins (the pinpad behind socat on a pseudo-terminal, the
# Elmevia network on 127.0.0.1), runs the command given with where they are exported, stops them
# and exits with the command's status.
set -u
raiz=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$raiz/Elmevia.slnx" -nologo -v q || exit 1
tmp=$(mktemp -d)
bin=bin/Debug/net10.0
puerto=$((20000 + RANDOM % 20000))
export PINPAD_PUERTO=$tmp/pinpad PINPAD_BITACORA=$tmp/bitacora.log ELMEVIA_URL=http://127.0.0.1:$puerto/
if [ -z "${PINPAD_TARJETA:-}" ]; then
  export PINPAD_TARJETA=$tmp/tarjeta
  echo '%B4111111111111111^PRUEBA/TARJETA^28121010000000000000?|;4111111111111111=28121010000000000?' > "$PINPAD_TARJETA"
fi
socat pty,raw,echo=0,link="$PINPAD_PUERTO" EXEC:"dotnet $raiz/stubs/PinPadSimulado/$bin/PinPadSimulado.dll $PINPAD_TARJETA" 2>"$PINPAD_BITACORA" &
pids=$!
dotnet "$raiz/stubs/RedElmevia/$bin/RedElmevia.dll" "$ELMEVIA_URL" &
pids="$pids $!"
for _ in $(seq 100); do
  [ -e "$PINPAD_PUERTO" ] && (: < "/dev/tcp/127.0.0.1/$puerto") 2>/dev/null && break
  sleep 0.1
done
"$@"
estado=$?
kill $pids
wait
rm -rf "$tmp"
exit $estado
