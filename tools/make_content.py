#!/usr/bin/env python3
"""Writes the game's placeholder content under Content/ as DesktopGL .xnb files (XNB version 5):
blank textures, one black closed mesh per model, the XACT audio files (silent waves) and the seven fonts.
Textures and models are written directly (the layouts MonoGame 3.8.1's content readers read); the fonts are built
from DejaVu Sans by MonoGame's content builder (dotnet tool install -g dotnet-mgcb --version 3.8.1.303).
Run from anywhere: python3 tools/make_content.py   (--no-fonts skips the fonts)
"""
import os, shutil, struct, subprocess, sys, tempfile

ROOT = os.path.normpath(os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "Content"))
READER = "Microsoft.Xna.Framework.Content.%sReader"
CLEAR, BLACK, WHITE = (0, 0, 0, 0), (0, 0, 0, 255), (255, 255, 255, 255)

# Textures: name, width, height, colour. The plain size is laid out for 1280x720; names in HD also get an "_HD"
# twin at 1.5 times the size (1920x1080), as JustLoadObjectProperly (and the FE selector) add "_HD" in high res.
HD = ["PauseHUD 400 300", "DialogBoxHUD 400 300",
      "MainMenu/OrbitronLogo 640 160", "MainMenu/OrbitronLogoGlow 640 160", "MainMenu/FireBaseHUD 160 90",
      "MainMenu/FESelector 420 40", "MainMenu/Options/Options_Video 480 220",
      "MainMenu/Credits/CreditsHUDA 1100 480", "ShipSelectMenu/ShipSelectHUD 1280 720",
      "ShipSelectMenu/WildFireHUD 1280 190", "ShipSelectMenu/BlindFireHUD 1280 190",
      "ShipSelectMenu/PilotRedHUD 200 250", "ShipSelectMenu/PilotBlueHUD 200 250",
      "HUD/ScoreHUD 1280 80", "HUD/RingHUD_Countdown 1280 108", "HUD/RingHUD_Guardian 1280 108",
      "HUD/GuardianStatsHUD 500 120", "HUD/ExtraStatsHUD 500 120",
      "ReplayButtons/ReplayScoreHUD 1280 80", "ReplayButtons/ReplayHUD 600 100",
      "ReplayButtons/CDScoreMultiStats 300 100", "ReplayButtons/CDCellsWaveStats 300 100",
      "MainMenu/Options/WaveForm 480 130", "MainMenu/Milestones/Selected 96 96", "MainMenu/Milestones/UnSelected 96 96"]
HD += ["MainMenu/%s 120 40" % n for n in ("ASelectHUD", "EnterSelectHUD", "BBackHUD", "EscBackHUD")]
HD += ["MainMenu/UDNavigateHUD 160 40", "MainMenu/Options/LRModifyHUD 160 40"]
HD += ["LensFlare/%s 64 64" % n for n in ("Glow", "Flare1", "Flare2", "Flare3")]
HD += ["HUD/%sHUD 32 32" % n for n in ("PowerShot", "Ship", "BoostGate", "Enemy", "Driller", "Carrier", "Location",
                                        "SectorDead")]
HD += ["MainMenu/Milestones/%s%s 96 96" % (s, n) for s in ("Empty", "Won")
       for n in ("PowerCell", "BoostGate", "Scanner", "Driller", "Atom", "Carrier", "Recon", "Pilot", "100X", "Drone")]
HD += ["MainMenu/Options/%sTop_%s 480 60" % (n, s) for n in ("Music", "Effects") for s in ("Selected", "Unselected")]
HD += ["MainMenu/Options/MusicBottom 480 220", "MainMenu/Options/EffectsBottom 480 220",
       "MainMenu/GameModes/ModeLockedHUD 480 220", "MainMenu/GameModes/ExtraModeLockHUD 480 220"]
HD += ["MainMenu/GameModes/%s_%s 480 220" % (s, n) for s in ("Selected", "Unselected")
       for n in ("Guardian", "Countdown", "Extra")]
HD += ["MainMenu/Scoreboards/PC/%s_%sSBMiniHUDPC 480 220" % (s, n) for s in ("Selected", "Unselected")
       for n in ("GR", "CD", "EX")]
HD += ["ReplayButtons/%s%s%s 64 64" % (pc, n, s) for pc in ("", "PC/")
       for n in ("Rewind", "Play", "Pause", "FastForward", "Camera", "HideHUD", "ReStart")
       for s in (("Unselected", "Selected") if not pc else ("UnselectedPC", "SelectedPC"))]
PLAIN = ["MainMenu/Controller%dHUD 64 64" % i for i in range(1, 5)]
PLAIN += ["HUD/Waves/Wave%dHUD 400 100" % i for i in range(1, 16)]
PLAIN += ["ShipSelectMenu/ShipLockedHUD 200 60", "HUD/GameOverHUD 600 120", "HUD/DestroyHUD 300 40",
          "HUD/WarningHUD 128 64", "HUD/PowerHUD 48 16", "HUD/PowerHUDFull 48 16", "HoloBay1_CM 64 64",
          "HoloBay2_CM 64 64", "Particle 64 64"]
# FadeToBlack/White are drawn from the top-left at scale 4: 960x540 covers screens up to 3840x2160.
COLOURED = [("FadeToBlack", 960, 540, BLACK), ("FadeToWhite", 960, 540, WHITE), ("WhiteLine", 8, 8, WHITE)]

# Models: name, radius of the collision sphere the game reads. SceneObject.ObjectBoundingSphere is the mesh's sphere
# moved by the world matrix (scale 0.1), so each mesh is made 10 times that radius; the game compares the radii with
# distances between positions around the ring (6700 out from its centre, +-460 up and down, shots move ~100 a frame).
MODELS = [("ShipRed", 40), ("ShipBlue", 40),      # RADIUS_SPACESHIP: hits, sword line (r/2), own powershot (2r)
          ("Recon", 50), ("Fighter", 50), ("Scout", 45), ("Scanner", 60), ("Carrier", 70), ("Driller", 70),
          ("Atom", 50), ("Quark", 15),            # RADIUS_QUARK is doubled by the game: 30
          ("PowerCell", 15),                      # RADIUS_POWERCELL is multiplied by 4: pick-up within 60
          ("boostgate", 120),                     # RADIUS_BOOSTGATE = r - 50: the ship boosts within 70
          ("ScannerFire", 20),                    # shots hit it within 2.5 r = 50
          ("missile", 10), ("ShipShield", 60), ("sword", 30), ("DrillerBeam", 40)]
MODELS += [("Multipliers/Multiplier_%d" % n, 30) for n in (5, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100)]
RING_RADIUS = 6600.0     # "scene": the ring itself, just inside the 6700 the ship flies at (no radius is taken)
SKY_RADIUS = 50.0        # "skybox/skybox": drawn around the camera, inward-facing, black vertex colours

# Audio: XACT categories in AudioManager's order; cues by category (looped ones marked with *).
CATEGORIES = ["Global", "Default", "Music", "AmbientLoops", "Fighters", "Drillers", "Swords", "Powershots",
              "ShipThrust", "Boostgates", "Sectors"]
CUES = {
    "Music": "Orbitron_Menu* CountdownnModeMusic* Orbitron_Guardian* Orbitron_Countdown* Orbitron_Ship_Select*",
    "AmbientLoops": "SND_ShipSelectScreen_ShipBayAmb*",
    "Fighters": "SND_Fighter_Thust*",
    "Drillers": "SND_Driller_Firing* SND_Driller_SpinUp SND_Driller_WarpIn SND_Driller_Explosion SND_Driller_Damage",
    "Swords": "SND_Sword_Explosion SND_Sword_Absorbtion",
    "Powershots": "SND_ProtonPowerShot_Amb* SND_ProtonPowerShot_Firing",
    "ShipThrust": "SND_PlayerShip_ForwardThrustSustained* SND_PlayerShip_ForwardThrustRampUp"
                  " SND_PlayerShip_ForwardThrustWindDown",
    "Boostgates": "SND_Boostgate_Travel SND_Boostgate_Amb*",
    "Sectors": "SND_TheRing_SectorPortAmb* SND_TheRing_SectorPortDestroyed SND_TheRing_Explosion SectorAboutToDie",
    "Default": " ".join(["VO_Orbitron VO_Wave_NextWave VO_Y8 VO_X8 VO_Mode_Gaurdian VO_Mode_Countdown VO_Mode_Extra"
                         " VO_Mode_Extra_Unlocked VO_GameOver_A03 SND_GenericEnemy_Explosion01"
                         " SND_GenericEnemy_Explosion02 SND_GenericEnemy_Explosion03 SND_GenericEnemy_WarpIn"
                         " SND_PlayerShip_180WhipTurn SND_PlayerShip_Fire01 SND_PlayerShip_Fire02"
                         " SND_PlayerShip_Destroyed SND_PowerCells_Pickup SND_PowerCells_SelfDestruct"
                         " SND_Carrier_Explosion SND_Carrier_Damage SND_Atom_ExplosionSplit SND_Scanner_Firing"
                         " SND_Scout_Activation SND_MultiplierReset SND_UI_OptionSelection SND_UI_OptionNavigation"
                         " SND_UI_ReplayFastForward SND_UI_ReplayFastRewind SND_UI_BackSelection SND_UI_Pause"
                         " SND_UI_OptionsSlideIn SND_ShipSelectScreen_Camera EmptyClip PowerUpGained"
                         " TrialMode_CantAccess MilestoneAchieved"]
                        + ["VO_Wave_%02d" % i for i in range(1, 21)] + ["VO_CountDown_%02d" % i for i in range(1, 6)]
                        + ["VO_Multiplier_X%03d" % i for i in (5, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100)]
                        + ["VO_Sector%s_%s" % (s, n) for s in "ABCD" for n in ("UnderAttack", "Critical", "Destroyed")]),
}
WAVE_RATE, WAVE_SAMPLES = 22050, 1102    # one silent 16-bit mono wave of 0.05 s, shared by every cue

FONT_SIZES = (12, 14, 20, 24, 32, 36, 45)


def uleb(n):
    out = bytearray()
    while True:
        out.append((n & 0x7F) | (0x80 if n > 0x7F else 0))
        n >>= 7
        if not n:
            return bytes(out)


def string(s):
    return uleb(len(s)) + s.encode()


def lz4(data, start):
    # One LZ4 block: everything up to start + 4 as literals, then a repeat (offset 4) of the uniform pixels
    def length(n):
        return b"\xff" * (n // 255) + bytes([n % 255])
    lit, rest = data[:start + 4], len(data) - start - 4 - 5
    token = bytes([(min(len(lit), 15) << 4) | min(rest - 4, 15)])
    out = token + (length(len(lit) - 15) if len(lit) >= 15 else b"") + lit + struct.pack("<H", 4)
    out += length(rest - 4 - 15) if rest - 4 >= 15 else b""
    return out + bytes([5 << 4]) + data[-5:]


def write(name, data):
    path = os.path.join(ROOT, name)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as f:
        f.write(data)


def xnb(name, readers, body, pixels_at=None):
    data = uleb(len(readers)) + b"".join(string(READER % r) + struct.pack("<i", 0) for r in readers) + body
    if pixels_at is None:
        write(name + ".xnb", b"XNBd\x05\x00" + struct.pack("<i", 10 + len(data)) + data)
    else:
        packed = lz4(data, pixels_at + len(data) - len(body))
        write(name + ".xnb", b"XNBd\x05\x40" + struct.pack("<ii", 14 + len(packed), len(data)) + packed)


def texture(name, w, h, colour=CLEAR):
    head = uleb(0) + uleb(1) + struct.pack("<5i", 0, w, h, 1, w * h * 4)    # Color format, one mip level
    xnb("Textures/" + name, ["Texture2D"], head + bytes(colour) * (w * h), len(head))


def model(name, radius, inward=False):
    # An octahedron: six vertices (position, normal, colour), eight triangles wound clockwise as seen from outside
    dirs = [(1, 0, 0), (-1, 0, 0), (0, 1, 0), (0, -1, 0), (0, 0, 1), (0, 0, -1)]
    verts = b"".join(struct.pack("<6f4B", *[radius * c for c in d], *d, 0, 0, 0, 255) for d in dirs)
    tris = [(x, y, z) for x in (0, 1) for y in (2, 3) for z in (4, 5)]
    tris = [(a, c, b) if ((a == 0) + (b == 2) + (c == 4) + inward) % 2 else (a, b, c) for a, b, c in tris]
    indices = b"".join(struct.pack("<3H", *t) for t in tris)
    decl = struct.pack("<2i", 28, 3) + struct.pack("<12i", 0, 2, 0, 0, 12, 2, 3, 0, 24, 4, 1, 0)
    body = uleb(3)                                                            # shared resources: VB, IB, effect
    body += uleb(1) + struct.pack("<I", 1) + uleb(6) + string("Root") + struct.pack("<16f", *identity())
    body += b"\x00" + struct.pack("<I", 0)                                   # the bone: no parent, no children
    body += struct.pack("<i", 1) + uleb(6) + string(name.split("/")[-1]) + b"\x01"
    body += struct.pack("<4f", 0, 0, 0, radius) + uleb(0) + struct.pack("<i", 1)
    body += struct.pack("<4i", 0, 6, 0, 8) + uleb(0) + uleb(1) + uleb(2) + uleb(3)
    body += b"\x01" + uleb(0)                                                 # root bone, no tag
    body += uleb(3) + decl + struct.pack("<I", 6) + verts
    body += uleb(4) + b"\x01" + struct.pack("<i", len(indices)) + indices
    body += uleb(5) + uleb(0) + struct.pack("<11f", 0, 0, 0, 0, 0, 0, 0, 0, 0, 16, 1) + bytes([inward])
    xnb("Models/" + name, ["Model", "VertexDeclaration", "VertexBuffer", "IndexBuffer", "BasicEffect", "String"],
        body)


def identity():
    return [1.0 if i % 5 == 0 else 0.0 for i in range(16)]


def audio():
    cues = [(c.rstrip("*"), CATEGORIES.index(cat), c.endswith("*")) for cat, s in CUES.items() for c in s.split()]
    # cat.xgs: settings with the categories and the two per-cue variables Cue.Apply3D sets
    names = b"".join(n.encode() + b"\0" for n in CATEGORIES)
    variables = [("Distance", 0.0, 3.4e38), ("OrientationAngle", 0.0, 180.0)]
    varnames = b"".join(v[0].encode() + b"\0" for v in variables)
    cats = b"".join(struct.pack("<BHHBHBB", 255, 0, 0, 0, 0xFFFF, 180, 2 | (n == "Music")) for n in CATEGORIES)
    vs = b"".join(struct.pack("<Bfff", 0x0D, lo, lo, hi) for _, lo, hi in variables)
    o_cats = 77
    o_vars, o_names = o_cats + len(cats), o_cats + len(cats) + len(vs)
    head = b"XGSF" + struct.pack("<HHHIIB", 46, 42, 0, 0, 0, 1)
    head += struct.pack("<7H", len(CATEGORIES), len(variables), 0, 0, 0, 0, 0)
    head += struct.pack("<11I", o_cats, o_vars, 0, 0, 0, 0, o_names, o_names + len(names), 0, 0, 0)
    write("Audio/cat.xgs", head + cats + vs + names + varnames)
    # Wave Bank.xwb: one in-memory bank named "Wave Bank" holding the silent wave
    wave = bytes(WAVE_SAMPLES * 2)
    fmt = 0 | (1 << 2) | (WAVE_RATE << 5) | (2 << 23) | (1 << 31)
    bank = struct.pack("<ii", 0, 1) + b"Wave Bank".ljust(64, b"\0") + struct.pack("<3i", 24, 64, 4).ljust(24, b"\0")
    entry = struct.pack("<IIiiii", (WAVE_SAMPLES << 4), fmt, 0, len(wave), 0, 0)
    segs = [(52, len(bank)), (52 + len(bank), len(entry)), (0, 0), (0, 0), (52 + len(bank) + len(entry), len(wave))]
    write("Audio/Wave Bank.xwb",
          b"WBND" + struct.pack("<ii", 44, 44) + b"".join(struct.pack("<ii", *s) for s in segs) + bank + entry + wave)
    # Sound Bank.xsb: one simple cue per name; each plays a plain sound of its category, or a looped one (a complex
    # sound with one clip whose play-wave event loops forever)
    table = b"".join(c[0].encode() + b"\0" for c in cues)
    o_bank = 74
    o_names = o_bank + 64
    o_cues = o_names + len(table)
    o_sounds = o_cues + 5 * len(cues)
    sounds, where = b"", {}
    for i in range(len(CATEGORIES)):
        where[i, False] = o_sounds + len(sounds)
        sounds += struct.pack("<BHBhBHHB", 0, i, 180, 0, 0, 0, 0, 0)
        where[i, True] = o_sounds + len(sounds)
        events = o_sounds + len(sounds) + 19
        sounds += struct.pack("<BHBhBHB", 1, i, 180, 0, 0, 0, 1) + struct.pack("<BIHH", 180, events, 0, 0)
        sounds += struct.pack("<BIHBBHBBHH", 1, 1, 0, 0, 0, 0, 0, 255, 0, 0)
    entries = b"".join(struct.pack("<BI", 0, where[cat, loop]) for _, cat, loop in cues)
    head = b"SDBK" + struct.pack("<HHHIIB", 46, 43, 0, 0, 0, 1)
    head += struct.pack("<HHHHBHHH", len(cues), 0, 0, 0, 1, 0, len(table), 0)
    head += struct.pack("<10I", o_cues, 0, o_names, 0, 0, 0, o_bank, 0, 0, 0)
    write("Audio/Sound Bank.xsb", head + b"Wave Bank".ljust(64, b"\0") + table + entries + sounds)


def fonts():
    # mgcb finds DejaVu Sans through fontconfig and loads FreeType by the name "freetype6": point it at the system's
    tmp = tempfile.mkdtemp()
    try:
        os.symlink("/usr/lib/%s-linux-gnu/libfreetype.so.6" % os.uname().machine, os.path.join(tmp, "libfreetype6.so"))
        args = ["/platform:DesktopGL", "/outputDir:" + ROOT, "/intermediateDir:" + tmp, "/workingDir:" + tmp,
                "/importer:FontDescriptionImporter", "/processor:FontDescriptionProcessor",
                "/processorParam:TextureFormat=Color", "/compress"]
        os.makedirs(os.path.join(tmp, "Fonts"))
        for size in FONT_SIZES:
            with open(os.path.join(tmp, "Fonts", "font_%d.spritefont" % size), "w") as f:
                f.write('<?xml version="1.0" encoding="utf-8"?><XnaContent xmlns:Graphics="Microsoft.Xna.Framework.'
                        'Content.Pipeline.Graphics"><Asset Type="Graphics:FontDescription"><FontName>DejaVu Sans'
                        '</FontName><Size>%d</Size><Spacing>0</Spacing><UseKerning>true</UseKerning><Style>Regular'
                        '</Style><DefaultCharacter>*</DefaultCharacter><CharacterRegions><CharacterRegion><Start>'
                        '&#32;</Start><End>&#126;</End></CharacterRegion><CharacterRegion><Start>&#160;</Start><End>'
                        '&#255;</End></CharacterRegion></CharacterRegions></Asset></XnaContent>' % size)
            args.append("/build:Fonts/font_%d.spritefont" % size)
        mgcb = shutil.which("mgcb") or os.path.expanduser("~/.dotnet/tools/mgcb")
        env = dict(os.environ, LD_LIBRARY_PATH=tmp + ":" + os.environ.get("LD_LIBRARY_PATH", ""))
        subprocess.run([mgcb] + args, check=True, env=env)
    finally:
        shutil.rmtree(tmp)


for spec in HD + PLAIN:
    name, w, h = spec.split()
    texture(name, int(w), int(h))
    if spec in HD:
        texture(name + "_HD", int(w) * 3 // 2, int(h) * 3 // 2)
for name, w, h, colour in COLOURED:
    texture(name, w, h, colour)
for name, radius in MODELS:
    model(name, radius * 10.0)
model("scene", RING_RADIUS)
model("skybox/skybox", SKY_RADIUS, inward=True)
audio()
if "--no-fonts" not in sys.argv:
    fonts()
