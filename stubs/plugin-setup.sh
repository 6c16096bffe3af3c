#!/bin/sh
# STAND-IN for the suite's plug-in setup programs (FennoRix.Plugin.SL.Setup.exe and
# FennoRix.Plugin.FlashFlex.Setup.exe), other programs that are not part of this library.
# It sets nothing up: it prints the argument it was given and exits 0.
echo "$1"
exit 0
