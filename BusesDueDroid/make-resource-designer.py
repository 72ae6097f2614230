#!/usr/bin/env python3
"""Makes src/Resource.designer.cs from Resources/ with Debian's aapt, as Xamarin.Android's build does.

Needs Debian's packages aapt and android-framework-res. As Xamarin does, the resource files are handed to aapt
under lower-case names, and the C# names keep the case of the files."""
import os, re, subprocess, sys, tempfile

here = os.path.dirname(os.path.abspath(__file__))
res = os.path.join(here, "Resources")
kinds = {"array": "Array", "attr": "Attribute", "color": "Color", "dimen": "Dimension", "drawable": "Drawable",
         "id": "Id", "layout": "Layout", "menu": "Menu", "string": "String", "style": "Style", "xml": "Xml"}

with tempfile.TemporaryDirectory() as tmp:
    names = {}
    for folder in os.listdir(res):
        os.makedirs(os.path.join(tmp, "res", folder))
        for file in os.listdir(os.path.join(res, folder)):
            name = os.path.splitext(file)[0]
            names[name.lower()] = name
            with open(os.path.join(res, folder, file)) as f:
                text = re.sub(r"@(layout|menu|xml|drawable)/(\w+)", lambda m: "@" + m.group(1) + "/" + m.group(2).lower(), f.read())
            with open(os.path.join(tmp, "res", folder, file.lower()), "w") as f:
                f.write(text)
    subprocess.run(["aapt", "package", "-f", "-M", os.path.join(here, "Properties", "AndroidManifest.xml"),
                    "-S", os.path.join(tmp, "res"), "-I", "/usr/share/android-framework-res/framework-res.apk",
                    "-J", tmp, "--output-text-symbols", tmp], check=True)
    symbols = {}
    with open(os.path.join(tmp, "R.txt")) as f:
        for line in f:
            _, kind, name, value = line.split()
            if kind in ("drawable", "layout", "menu", "xml"):
                name = names[name]
            symbols.setdefault(kinds[kind], []).append((name, value))

out = ["#pragma warning disable 1591", "// Made from Resources/ by make-resource-designer.py (Debian's aapt), as Xamarin.Android generates it.",
       "", "namespace BusesDue.Droid", "{", "\tpublic partial class Resource", "\t{"]
for kind in sorted(symbols):
    out += ["\t\tpublic partial class " + kind, "\t\t{"]
    out += ["\t\t\tpublic const int %s = %s;" % s for s in sorted(symbols[kind], key=lambda s: s[0].lower())]
    out += ["\t\t}"]
out += ["\t}", "}", ""]
with open(os.path.join(here, "src", "Resource.designer.cs"), "w") as f:
    f.write("\n".join(out))
