// Az IWshRuntimeLibrary interop szerelvény helyettesítője (a csomag nem érhető el): a parancsikon objektum,
// csak a Főkönyv által hívott tagokkal. A Save egyszerű szöveges fájlt ír (lásd ShortcutFile).
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    /// <summary>Egy parancsikon: mit indít, milyen paraméterekkel, melyik mappából, milyen leírással</summary>
    public interface IWshShortcut
    {
        /// <summary>A parancsikon leírása (megjegyzés)</summary>
        string Description { get; set; }

        /// <summary>Az indítandó program útvonala</summary>
        string TargetPath { get; set; }

        /// <summary>A program parancssori paraméterei</summary>
        string Arguments { get; set; }

        /// <summary>Az indítás mappája</summary>
        string WorkingDirectory { get; set; }

        /// <summary>A parancsikon fájl megírása</summary>
        void Save();
    }

    /// <summary>
    /// A parancsikon egyszerű szöveges alakban (UTF-8, INI formájú):
    /// [Shortcut] / TargetPath=... / Arguments=... / WorkingDirectory=... / Description=...
    /// </summary>
    internal sealed class ShortcutFile : IWshShortcut
    {
        private readonly string path;

        internal ShortcutFile(string p_Path)
        {
            path = p_Path;
        }

        public string Description { get; set; } = string.Empty;

        public string TargetPath { get; set; } = string.Empty;

        public string Arguments { get; set; } = string.Empty;

        public string WorkingDirectory { get; set; } = string.Empty;

        public void Save()
        {
            var text = new StringBuilder();
            text.Append("[Shortcut]\r\n");
            text.Append("TargetPath=").Append(OneLine(TargetPath)).Append("\r\n");
            text.Append("Arguments=").Append(OneLine(Arguments)).Append("\r\n");
            text.Append("WorkingDirectory=").Append(OneLine(WorkingDirectory)).Append("\r\n");
            text.Append("Description=").Append(OneLine(Description)).Append("\r\n");
            File.WriteAllText(path, text.ToString(), new UTF8Encoding(false));
        }

        static string OneLine(string p_Text)
        {
            return (p_Text ?? string.Empty).Replace("\r", " ").Replace("\n", " ");
        }
    }
}
