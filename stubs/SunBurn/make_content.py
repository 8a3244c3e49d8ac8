#!/usr/bin/env python3
"""Writes the two SunBurn placeholder assets as DesktopGL .xnb files (uncompressed, XNB version 5):
  Content/Environment/EnvironmentPC.xnb  (SceneEnvironment, read by SceneEnvironmentReader)
  Content/Lights/Lights.xnb              (Scene of the lights the game finds by name, read by SceneReader)
The data layout is the one ContentReaders.cs reads. Run from anywhere: python3 stubs/SunBurn/make_content.py
"""
import os, struct

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "..", "Content")

# The ring (scaled by the game's 0.1 world matrix) has a radius of about 670 and the camera sits 500-800 from its
# centre, so the far side is under 1,600 away; 4,000 takes in the whole ring with room to spare.
VISIBLE_DISTANCE = 4000.0

NONE, ALL_OBJECTS = 0, 1
WHITE, WARM, COOL = (1.0, 1.0, 1.0), (1.0, 0.9, 0.75), (0.6, 0.7, 1.0)
BAY = (584.75, 0.0, -13.2)          # between the ship select menu's two ship rest positions

# name, enabled, intensity, diffuse colour, radius, position, shadow type
LIGHTS = [
    ("AmbientGameplay",   True,  0.3, WHITE, 0.0,    (0.0, 0.0, 0.0), NONE),
    ("AmbientShipBay",    False, 0.3, COOL,  0.0,    BAY, NONE),
    ("BayLight01",        False, 1.0, WHITE, 60.0,   (BAY[0], 25.0, BAY[2] - 24.0), NONE),
    ("BayLight02",        False, 1.0, WHITE, 60.0,   (BAY[0], 25.0, BAY[2] + 24.0), NONE),
    ("BayOmniSO01",       False, 0.8, COOL,  40.0,   (BAY[0] - 20.0, 10.0, BAY[2]), NONE),
    ("BayOmniSO02",       False, 0.8, COOL,  40.0,   (BAY[0] + 20.0, 10.0, BAY[2]), NONE),
    ("BaySpotSO01",       False, 1.0, WHITE, 80.0,   (BAY[0], 40.0, BAY[2]), NONE),
    ("SpotSectorA",       True,  1.0, WARM,  300.0,  (670.0, 100.0, 0.0), NONE),
    ("SpotSectorB",       True,  1.0, WARM,  300.0,  (0.0, 100.0, 670.0), NONE),
    ("SpotSectorC",       True,  1.0, WARM,  300.0,  (-670.0, 100.0, 0.0), NONE),
    ("SpotSectorD",       True,  1.0, WARM,  300.0,  (0.0, 100.0, -670.0), NONE),
    ("SpotShipBayRotate", False, 1.0, WHITE, 80.0,   (BAY[0], 30.0, BAY[2]), NONE),
    ("SunGameplay",       True,  1.0, WARM,  5000.0, (2000.0, 2000.0, 0.0), ALL_OBJECTS),
    ("SunShipBay",        False, 1.0, WARM,  5000.0, (2000.0, 2000.0, 0.0), NONE),
]

def uleb(n):
    out = bytearray()
    while True:
        b = n & 0x7F
        n >>= 7
        out.append(b | (0x80 if n else 0))
        if not n:
            return bytes(out)

def string(s):
    data = s.encode("utf-8")
    return uleb(len(data)) + data

def xnb(reader, payload):
    body = uleb(1) + string(reader + ", SunBurn") + struct.pack("<i", 0) + uleb(0) + uleb(1) + payload
    return b"XNBd" + bytes([5, 0]) + struct.pack("<i", 10 + len(body)) + body

def write(name, data):
    path = os.path.normpath(os.path.join(ROOT, name))
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as f:
        f.write(data)
    print(path, len(data), "bytes")

write("Environment/EnvironmentPC.xnb",
      xnb("SynapseGaming.LightingSystem.Core.SceneEnvironmentReader", struct.pack("<f", VISIBLE_DISTANCE)))

scene = struct.pack("<i", len(LIGHTS))
for name, enabled, intensity, colour, radius, position, shadow in LIGHTS:
    scene += string(name) + struct.pack("<?f3ff3fi", enabled, intensity, *colour, radius, *position, shadow)
write("Lights/Lights.xnb", xnb("SynapseGaming.LightingSystem.Core.SceneReader", scene))
