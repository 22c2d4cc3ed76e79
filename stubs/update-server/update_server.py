#!/usr/bin/env python3
"""Stand-in for the TorvaNo update server (the real one cannot be had).

From a folder of game files and a build number it writes what the launcher
(003_TorvaNoLauncher, MainWindow) downloads, into a site folder:
  manifest.json             {"buildNumber", "launcherBuildNumber", "files": [{"path", "sha256"}]}
  full/TorvaNo_<N>.zip      every file of the build
  patches/patch_<A>_to_<N>.zip  (with --from OLD_DIR A) patch_manifest.json
                            {"added", "changed", "deleted"} plus new/<path> and changed/<path>
then serves the site folder on 127.0.0.1 with Python's http.server.

  python3 update_server.py GAME_DIR BUILD [--from OLD_DIR OLD_BUILD] [--launcher-build N]
                           [--site DIR] [--port 8765] [--no-serve]
"""
import argparse
import hashlib
import json
import os
import sys
import tempfile
import zipfile


def game_files(folder):
    """Relative path (with /) -> SHA-256 hex of every file under folder."""
    files = {}
    for base, _, names in os.walk(folder):
        for name in names:
            full = os.path.join(base, name)
            rel = os.path.relpath(full, folder).replace(os.sep, "/")
            with open(full, "rb") as f:
                files[rel] = hashlib.sha256(f.read()).hexdigest()
    return dict(sorted(files.items()))


def write_zip(path, entries):
    """entries: (name in zip, file on disk) pairs; Unix modes are kept, so the client stays executable."""
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with zipfile.ZipFile(path, "w", zipfile.ZIP_DEFLATED) as z:
        for name, src in entries:
            z.write(src, name)


def main():
    p = argparse.ArgumentParser(description="TorvaNo update-server stand-in")
    p.add_argument("game_dir")
    p.add_argument("build", type=int)
    p.add_argument("--from", dest="old", nargs=2, metavar=("OLD_DIR", "OLD_BUILD"))
    p.add_argument("--launcher-build", type=int, default=0)
    p.add_argument("--site", default=os.path.join(tempfile.gettempdir(), "torvano-update-site"))
    p.add_argument("--port", type=int, default=8765)
    p.add_argument("--no-serve", action="store_true")
    a = p.parse_args()

    files = game_files(a.game_dir)
    manifest = {"buildNumber": a.build, "files": [{"path": k, "sha256": v} for k, v in files.items()]}
    if a.launcher_build:
        manifest["launcherBuildNumber"] = a.launcher_build
    os.makedirs(a.site, exist_ok=True)
    with open(os.path.join(a.site, "manifest.json"), "w") as f:
        json.dump(manifest, f, indent=2)
    full = os.path.join(a.site, "full", f"TorvaNo_{a.build}.zip")
    write_zip(full, [(k, os.path.join(a.game_dir, k)) for k in files])
    print(f"build {a.build}: {len(files)} files -> {full}")

    if a.old:
        old_dir, old_build = a.old[0], int(a.old[1])
        old = game_files(old_dir)
        patch = {"added": [k for k in files if k not in old],
                 "changed": [k for k in files if k in old and old[k] != files[k]],
                 "deleted": [k for k in old if k not in files]}
        path = os.path.join(a.site, "patches", f"patch_{old_build}_to_{a.build}.zip")
        write_zip(path, [("new/" + k, os.path.join(a.game_dir, k)) for k in patch["added"]]
                  + [("changed/" + k, os.path.join(a.game_dir, k)) for k in patch["changed"]])
        with zipfile.ZipFile(path, "a") as z:
            z.writestr("patch_manifest.json", json.dumps(patch, indent=2))
        print(f"patch {old_build}->{a.build}: {len(patch['added'])} added, "
              f"{len(patch['changed'])} changed, {len(patch['deleted'])} deleted -> {path}")

    if not a.no_serve:
        print(f"serving {a.site} on http://127.0.0.1:{a.port}", flush=True)
        os.execv(sys.executable, [sys.executable, "-m", "http.server", str(a.port),
                                  "--bind", "127.0.0.1", "--directory", a.site])


if __name__ == "__main__":
    main()
