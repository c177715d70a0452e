// Az IWshRuntimeLibrary interop szerelvény helyettesítője (a csomag nem érhető el): a héj különleges mappái
// (SpecialFolders), csak a Főkönyv által hívott tagokkal.
using System;

namespace IWshRuntimeLibrary
{
    /// <summary>A különleges mappák a Windows Script Host nevükkel (Desktop, Programs, StartMenu, ...)</summary>
    public class IWshCollection
    {
        /// <summary>A megnevezett különleges mappa útvonala; ismeretlen névre (vagy ha a gépen nincs ilyen) üres szöveg</summary>
        public object Item(ref object Index)
        {
            string name = Convert.ToString(Index) ?? string.Empty;
            Environment.SpecialFolder folder;
            switch (name.ToLowerInvariant())
            {
                case "desktop": folder = Environment.SpecialFolder.DesktopDirectory; break;
                case "allusersdesktop": folder = Environment.SpecialFolder.CommonDesktopDirectory; break;
                case "allusersstartmenu": folder = Environment.SpecialFolder.CommonStartMenu; break;
                case "allusersprograms": folder = Environment.SpecialFolder.CommonPrograms; break;
                case "allusersstartup": folder = Environment.SpecialFolder.CommonStartup; break;
                case "mydocuments": folder = Environment.SpecialFolder.MyDocuments; break;
                default:
                    if (!Enum.TryParse(name, true, out folder))
                        return string.Empty;
                    break;
            }
            return Environment.GetFolderPath(folder);
        }
    }
}
