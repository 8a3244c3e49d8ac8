#!/bin/sh
# Builds and runs the tests, each test class in a test process of its own: every class starts
# real games, and a game leaves process-wide state (audio, window) behind for the next one.
set -e
dotnet build tests/Orbitron.Tests
for class in Start Screen Entity Particle Score Replay Gameplay Menu Save
do
    dotnet test tests/Orbitron.Tests --no-build --filter "FullyQualifiedName~Orbitron.Tests.${class}Tests"
done
