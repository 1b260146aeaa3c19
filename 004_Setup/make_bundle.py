#!/usr/bin/env python3
# Makes Setup's bundle (resource Net_4_0) from SP Widget 3.0's built folder, in the layout
# MainForm reads: "SP Widget" at 0, Int32 data offset at 16, zero-ended ASCII start program
# name from 32, ASCII list "name,length,..." from 544 up to the data offset, then the files
# back to back in list order.
# Usage: make_bundle.py FOLDER OUTPUT START_PROGRAM [OTHER_REQUIRED_FILE...]
import os
import struct
import sys


def fail(message):
    sys.exit("make_bundle.py: error: " + message)


folder, output, start = sys.argv[1], sys.argv[2], sys.argv[3]
if not os.path.isdir(folder):
    fail("no built program folder %s (build 003_PrilaNor first)" % folder)
for name in sys.argv[3:]:
    if not os.path.isfile(os.path.join(folder, name)):
        fail("%s is missing from %s" % (name, folder))
if len(start.encode("ascii")) >= 512 - 32:
    fail("start program name too long")

# Every file the build puts beside the program, without debug symbols.
names = sorted(n for n in os.listdir(folder)
               if os.path.isfile(os.path.join(folder, n)) and not n.endswith(".pdb"))
items = []
data = []
for name in names:
    if "," in name or not name.isascii():
        fail("file name %r cannot go into the list" % name)
    with open(os.path.join(folder, name), "rb") as f:
        data.append(f.read())
    items += [name, str(len(data[-1]))]

listing = ",".join(items).encode("ascii")
header = bytearray(544)
header[0:9] = b"SP Widget"
struct.pack_into("<i", header, 16, 544 + len(listing))
header[32:32 + len(start)] = start.encode("ascii")
bundle = bytes(header) + listing + b"".join(data)

# Written only when it changed, so an unchanged program does not rebuild Setup.
if not os.path.isfile(output) or open(output, "rb").read() != bundle:
    os.makedirs(os.path.dirname(os.path.abspath(output)), exist_ok=True)
    with open(output, "wb") as f:
        f.write(bundle)
    print("make_bundle.py: %d files, %d bytes -> %s" % (len(names), len(bundle), output))
