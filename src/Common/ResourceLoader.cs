using System.IO;
using System.Reflection;

/// <summary>A program szerelvényébe ágyazott erőforrások olvasása</summary>
internal sealed class ResourceLoader {
    private static readonly ResourceLoader instance = new ResourceLoader();

    /// <summary>A közös olvasó</summary>
    public static ResourceLoader wd() {
        return instance;
    }

    /// <summary>A program saját szerelvénye</summary>
    public static Assembly wf() {
        return typeof(ResourceLoader).Assembly;
    }

    /// <summary>A szerelvény megnevezett beágyazott erőforrásának bájtjai; ha nincs ilyen, a megadott alapérték</summary>
    public object ys(Assembly assembly, string name, object defaultValue) {
        using (Stream stream = assembly.GetManifestResourceStream(name)) {
            if (stream == null) {
                return defaultValue;
            }

            MemoryStream memory = new MemoryStream();
            stream.CopyTo(memory);
            return memory.ToArray();
        }
    }
}
