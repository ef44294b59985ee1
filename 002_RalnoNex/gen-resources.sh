#!/bin/bash
# Makes the app's Resource class with aapt: copies both Resources folders into <work dir> with
# lower-cased file names (aapt's rule), runs aapt, and turns its R.txt into <output .cs>, giving
# file-based names back their original casing.
# Usage: gen-resources.sh <work dir> <output .cs> <namespace>
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
work=${1:?} out=${2:?} ns=${3:?}
work=${work%/}
app="$here/Resources" lib=$(cd "$here/../001_SharpAndroidLogic/Resources" && pwd)
framework=/usr/share/android-framework-res/framework-res.apk

rm -rf "$work" && mkdir -p "$work/app" "$work/lib" "$work/gen"
: > "$work/names.txt"
: > "$work/paths.txt"
copy() # <source folder> <target folder>: copy, lower-casing file names; note "type/lower original"
{
    (cd "$1" && find . -type f ! -name '.*') | sort | while read -r f; do
        dir=${f%/*} dir=${dir#./} file=${f##*/}
        mkdir -p "$2/$dir" && cp "$1/$f" "$2/$dir/${file,,}"
        printf '%s\t%s\n' "$2/$dir/${file,,}" "$1/$dir/$file" >> "$work/paths.txt"
        [[ $dir == values* ]] || echo "${dir%%-*}/${file%%.*}" | awk -F/ '{ print $1 "/" tolower($2), $2 }' >> "$work/names.txt"
    done
}
copy "$app" "$work/app"
copy "$lib" "$work/lib"

aapt package -f -m -J "$work/gen" -M "$here/Properties/AndroidManifest.xml" -S "$work/app" -S "$work/lib" \
    --auto-add-overlay -I "$framework" --output-text-symbols "$work" 2>&1 |
    awk -F'\t' 'FNR == NR { copy[$1] = $2; next } { for (c in copy) if (i = index($0, c)) $0 = substr($0, 1, i - 1) copy[c] substr($0, i + length(c)); print }' "$work/paths.txt" - >&2

awk -v ns="$ns" '
    BEGIN {
        split("anim Animation attr Attribute id Id layout Layout string String drawable Drawable array Array color Color dimen Dimension style Style xml Xml bool Boolean", k, " ")
        for (i = 1; i in k; i += 2) { cls[k[i]] = k[i + 1]; if (i < 22) order[++n] = k[i] }
    }
    FNR == NR { original[$1] = $2; next }
    $1 == "int" && $2 != "styleable" {
        name = ($2 "/" $3) in original ? original[$2 "/" $3] : $3
        gsub(/\./, "_", name)
        if (!($2 in cls)) { cls[$2] = toupper(substr($2, 1, 1)) substr($2, 2); order[++n] = $2 }
        fields[$2] = fields[$2] "\t\t\tpublic const int " name " = " $4 ";\n"
    }
    END {
        printf "// Generated at build time from aapt'"'"'s R.txt by gen-resources.sh. Do not edit.\n#pragma warning disable 1591\n\n"
        printf "namespace %s\n{\n\tpublic partial class Resource\n\t{\n", ns
        for (i = 1; i <= n; i++)
            printf "\t\tpublic partial class %s\n\t\t{\n%s\t\t}\n", cls[order[i]], fields[order[i]]
        printf "\t}\n}\n"
    }
' "$work/names.txt" "$work/R.txt" > "$out.tmp"
mv "$out.tmp" "$out"
