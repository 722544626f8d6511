#!/usr/bin/env bash
# Installs what the build, the content build and the game need on Debian (run as root; safe to
# run twice), then restores the pinned content builder.
set -euo pipefail
cd "$(dirname "$0")"

export DEBIAN_FRONTEND=noninteractive
apt-get update
apt-get install -y --no-install-recommends libfreetype6 libfreetype-dev fontconfig fonts-dejavu-core \
    libfreeimage3 libfreeimage-dev ffmpeg libsdl2-2.0-0 libopenal1 libopenal-dev libgl1-mesa-dri \
    xvfb xauth xdotool

# The content builder looks for these names on PATH to encode audio.
ln -sf "$(command -v ffmpeg)" /usr/local/bin/mgcb-ffmpeg
ln -sf "$(command -v ffprobe)" /usr/local/bin/mgcb-ffprobe

dotnet tool restore
