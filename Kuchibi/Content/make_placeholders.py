#!/usr/bin/env python3
"""Writes the placeholder effects (FX/*.xnb) and XACT audio (Audio/*) that can't be built on Linux.

Effects: MonoGame's compiled effect format (MGFX version 10, OpenGL profile) in an XNB wrapper, each
with the techniques and parameters the code uses and one pass-through GLSL pixel shader, which
draws the texture tinted by the vertex colour as the sprite shader does. XACT: a global settings
file with the categories Global, Default and Music, a wave bank with one short silent 16-bit PCM
wave, and a sound bank whose cues (one simple cue each) all play that wave.
Run from Kuchibi/Content: python3 make_placeholders.py
"""
import struct, zlib

def s7(text):
    data = text.encode("utf-8")
    n, out = len(data), b""
    while True:
        b = n & 0x7F
        n >>= 7
        out += bytes([b | (0x80 if n else 0)])
        if not n:
            return out + data

i32, i16, u16, u8, f32 = (lambda v: struct.pack("<i", v)), (lambda v: struct.pack("<h", v)), \
    (lambda v: struct.pack("<H", v)), (lambda v: struct.pack("<B", v)), (lambda v: struct.pack("<f", v))

# ---- effects ---------------------------------------------------------------------------------
SCALAR, VECTOR, OBJECT = 0, 1, 3
INT32, SINGLE, TEXTURE2D = 2, 3, 7
PIXEL_SHADER = b"""uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
void main()
{
	gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
"""

def param(name, cls=SCALAR, typ=SINGLE, cols=1, elements=0):
    head = u8(cls) + u8(typ) + s7(name) + s7("") + i32(0) + u8(1 if cls != OBJECT else 0) + u8(cols if cls != OBJECT else 0)
    if elements:
        return head + i32(elements) + b"".join(param("", cls, typ, cols) for _ in range(elements)) + i32(0)
    data = b"" if cls == OBJECT else f32(0.0) * cols
    return head + i32(0) + i32(0) + data

def effect(name, techniques, params):
    # Parameter 0 is the texture the pixel shader's sampler reads (SpriteBatch binds its own).
    params = [param("Texture", OBJECT, TEXTURE2D)] + params
    body = i32(0)                                              # constant buffers
    body += i32(1) + u8(0) + i32(len(PIXEL_SHADER)) + PIXEL_SHADER  # one pixel shader
    body += u8(1) + u8(0) + u8(0) + u8(0) + u8(0) + s7("ps_s0") + u8(0)  # its sampler, on parameter 0
    body += u8(0) + u8(0)                                      # no constant buffers, no attributes
    body += i32(len(params)) + b"".join(params)
    body += i32(len(techniques))
    for t in techniques:
        body += s7(t) + i32(0) + i32(1) + s7("P0") + i32(0) + i32(-1) + i32(0) + u8(0) * 3
    mgfx = b"MGFX" + u8(10) + u8(0) + i32(zlib.crc32(name.encode()) & 0x7FFFFFFF) + body + b"MGFX"
    content = s7("Microsoft.Xna.Framework.Content.EffectReader") + i32(0)
    content = u8(1) + content + u8(0) + u8(1) + i32(len(mgfx)) + mgfx
    with open("FX/" + name + ".xnb", "wb") as f:
        f.write(b"XNBd" + u8(5) + u8(0) + i32(10 + len(content)) + content)

effect("Exclamation", ["Exclamation"], [param("bandingFactor"), param("color1", VECTOR, cols=4),
       param("color2", VECTOR, cols=4), param("offset")])
effect("CreditsFade", ["CreditsFade"], [param("fadeStartYPos"), param("fadeEndYPos")])
effect("Warp", ["WarpRipple", "WarpRender", "WarpBubble"], [param("aspectRatio"),
       param("displacementTexture", OBJECT, TEXTURE2D), param("pos", VECTOR, cols=2), param("bulgeRadius"),
       param("bulgeStrength"), param("rippleCount", typ=INT32), param("rippleRingWidth")])
effect("BloomExtract", ["BloomExtract"], [param("BloomThreshold")])
effect("GaussianBlur", ["GaussianBlur"], [param("SampleWeights", elements=15),
       param("SampleOffsets", VECTOR, cols=2, elements=15)])
effect("BloomCombine", ["BloomCombine"], [param("BloomIntensity"), param("BaseIntensity"),
       param("BloomSaturation"), param("BaseSaturation")])

# ---- XACT ------------------------------------------------------------------------------------
CATEGORIES = ["Global", "Default", "Music"]
MUSIC = ["Game Won Music", "Double Drift", "Griphop", "Tea Roots", "Lachaim", "One Sly Move"]
SOUNDS = ["Menu Select", "Menu Change", "Stone Pop", "Stone Fall", "Stone Flip", "Tutorial", "Bomb",
          "Skull In", "Skull No Pop", "Time Orb Added", "Time Orb Removed", "Medal", "Activate Joker",
          "Close Joker", "Game Won Cheer", "Game Over", "Kuchibi", "Loop", "Streak", "Multiplier Value",
          "Multiplier", "New Level", "Kuchibi Power Charged", "Board Cleared", "Locked Stones Cleared"]
ZERO_DB = 0xB4

# Global settings (.xgs, format 42): categories, no variables, curves or effects.
names = b"".join(c.encode() + b"\0" for c in CATEGORIES)
cats = b"".join(u8(0xFF) + u16(0) + u16(0) + u8(0) + u16(0) + u8(ZERO_DB) + u8(0x2) for _ in CATEGORIES)
head_len = 4 + 2 + 2 + 2 + 4 + 4 + 1 + 2 * 7 + 4 * 11
cats_at, names_at = head_len, head_len + len(cats)
xgs = b"XGSF" + u16(46) + u16(42) + u16(0) + i32(0) + i32(0) + u8(3) + u16(len(CATEGORIES)) + u16(0) \
    + u16(0x16) + u16(0x16) + u16(0) + u16(0) + u16(0) + i32(cats_at) + i32(names_at + len(names)) \
    + i32(0) + i32(0) + i32(0) + i32(0) + i32(names_at) + i32(names_at + len(names)) + i32(0) + i32(0) + i32(0)
assert len(xgs) == head_len
open("Audio/Kuchibi.xgs", "wb").write(xgs + cats + names)

# Wave bank (.xwb, version 46): one entry, 0.1 s of silence, mono 22050 Hz 16-bit PCM.
RATE, wave = 22050, b"\0\0" * 2205
fmt = 0 | (1 << 2) | (RATE << 5) | (2 << 23)
bank_data = i32(0) + i32(1) + b"Wave Bank".ljust(64, b"\0") + i32(24) + i32(0) + i32(4)
meta = i32(0) + i32(fmt) + i32(0) + i32(len(wave)) + i32(0) + i32(0)
head_len = 4 + 4 + 4 + 5 * 8
segments = [(head_len, len(bank_data)), (head_len + len(bank_data), len(meta)), (0, 0), (0, 0),
            (head_len + len(bank_data) + len(meta), len(wave))]
open("Audio/Wave Bank.xwb", "wb").write(b"WBND" + i32(46) + i32(44)
    + b"".join(i32(o) + i32(l) for o, l in segments) + bank_data + meta + wave)

# Sound bank (.xsb, format 43): one simple cue a name, each a simple sound of wave 0 in its category.
cues = SOUNDS + MUSIC
cue_names = b"".join(c.encode() + b"\0" for c in cues)
head_len = 4 + 2 + 2 + 2 + 4 + 4 + 1 + 2 * 4 + 1 + 2 * 3 + 4 * 10
banks_at = head_len
cues_at = banks_at + 64
sounds_at = cues_at + 5 * len(cues)
names_at = sounds_at + 12 * len(cues)
simple = b"".join(u8(0) + i32(sounds_at + 12 * i) for i in range(len(cues)))
sounds = b"".join(u8(0) + u16(CATEGORIES.index("Music" if c in MUSIC else "Default")) + u8(ZERO_DB) + i16(0)
                  + u8(0) + u16(0) + u16(0) + u8(0) for c in cues)
xsb = b"SDBK" + u16(46) + u16(43) + u16(0) + i32(0) + i32(0) + u8(3) + u16(len(cues)) + u16(0) + u16(0) \
    + u16(len(cues)) + u8(1) + u16(len(cues)) + u16(len(cue_names)) + u16(0) + i32(cues_at) + i32(0) \
    + i32(names_at) + i32(0) + i32(0) + i32(0) + i32(banks_at) + i32(0) + i32(0) + i32(sounds_at)
assert len(xsb) == head_len
open("Audio/Sound Bank.xsb", "wb").write(xsb + b"Wave Bank".ljust(64, b"\0") + simple + sounds + cue_names)

# ---- textures --------------------------------------------------------------------------------
# Blank art: each image one flat colour, at least the size of what the code cuts from it.
def png(path, width, height, rgb):
    row = b"\0" + bytes(rgb) * width
    chunk = lambda kind, data: i32be(len(data)) + kind + data + i32be(zlib.crc32(kind + data) & 0xFFFFFFFF)
    with open(path, "wb") as f:
        f.write(b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0))
                + chunk(b"IDAT", zlib.compress(row * height, 9)) + chunk(b"IEND", b""))

i32be = lambda v: struct.pack(">I", v)
import os
os.makedirs("Images/Backgrounds", exist_ok=True)
os.makedirs("Images/Boards", exist_ok=True)
SCREEN = (1280, 720)
TEXTURES = {
    "white": ((16, 16), (255, 255, 255)), "stones": ((720, 720), (70, 110, 170)),
    "stones with connectors": ((120, 540), (90, 130, 190)), "extras": ((240, 240), (230, 180, 40)),
    "cursors": ((222, 296), (255, 90, 90)), "particles": ((148, 152), (255, 220, 120)),
    "hudStrips": ((78, 278), (25, 25, 40)), "time orbs": ((180, 60), (80, 200, 255)),
    "joker pointer": ((552, 92), (255, 120, 255)), "medals": ((81, 27), (220, 180, 60)),
    "medalsLarge": ((372, 124), (220, 180, 60)), "medalsListHighlight": ((800, 40), (255, 230, 120)),
    "titleSafeCornerArrow": ((64, 64), (255, 255, 255)), "ui background": ((128, 128), (235, 242, 250)),
    "ui background opaque": ((128, 128), (235, 242, 250)), "trial teaser screen": (SCREEN, (230, 215, 235)),
    "controller": ((900, 500), (190, 195, 200)), "kuchibi title": ((600, 150), (230, 120, 40)),
    "help": ((400, 300), (190, 215, 190)), "dalriNoLogo": ((300, 150), (200, 200, 200)),
    "moreDalriNoGames": ((800, 300), (100, 100, 160)), "braneviaDoctorLogo": ((300, 150), (150, 200, 150)),
    "dalriNoSplashScreen": ((400, 200), (240, 240, 240)), "noProfileGamerpic": ((64, 64), (128, 128, 128)),
    "Backgrounds/start screen": (SCREEN, (214, 228, 240)),
}
for i in range(1, 4):
    TEXTURES["Backgrounds/backgroundMain-%d" % i] = (SCREEN, (200 + 5 * i, 220, 235))
for level in range(1, 10):
    TEXTURES["Boards/boardLevel%d" % level] = ((736, 736), (150 + 5 * level, 125, 95))
    for i in range(1, 4):
        TEXTURES["Backgrounds/backgroundLevel%d-%d" % (level, i)] = (SCREEN, (150 + 8 * level, 190 + 5 * i, 210))
for name, ((width, height), rgb) in TEXTURES.items():
    png("Images/" + name + ".png", width, height, rgb)
