// Az IWshRuntimeLibrary interop szerelvény helyettesítője (a csomag nem érhető el): a Windows Script Host héj
// objektuma (az interopban WshShell / IWshShell3), csak a Főkönyv által hívott tagokkal.
using System;

namespace IWshRuntimeLibrary
{
    /// <summary>A héj objektum: különleges mappák és parancsikon készítése (az interopban IWshShell3)</summary>
    public interface IShortcutCollection
    {
        /// <summary>A különleges mappák (az interopban SpecialFolders)</summary>
        IWshCollection Items { get; }

        /// <summary>Parancsikon objektum a megadott fájlhoz; a fájl csak a Save-nél íródik (az interopban CreateShortcut)</summary>
        object GetItem(string PathLink);
    }

    /// <summary>A héj objektum példánya (az interopban a CoClass: new WshShell())</summary>
    public class ShellHost : IShortcutCollection
    {
        public IWshCollection Items { get; } = new IWshCollection();

        public object GetItem(string PathLink)
        {
            if (string.IsNullOrEmpty(PathLink))
                throw new ArgumentException("A parancsikon fájl neve üres", nameof(PathLink));
            return new ShortcutFile(PathLink);
        }
    }
}
