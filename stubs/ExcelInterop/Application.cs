// A Microsoft.Office.Interop.Excel interop szerelvény helyettesítője (a csomag nem érhető el; az Excel maga
// külső program, amelyet nem építünk újra): az Excel alkalmazás objektuma, csak a Főkönyv által hívott tagokkal.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>Az Excel alkalmazás: a megnyitott munkafüzetei</summary>
    public interface _Application
    {
        /// <summary>Látható-e az alkalmazás ablaka (a helyettesítőnek nincs ablaka)</summary>
        bool Visible { get; set; }

        /// <summary>A megnyitott munkafüzetek</summary>
        Workbooks Workbooks { get; }

        /// <summary>Kilépés: a megnyitott munkafüzetek mentés nélkül bezárulnak</summary>
        void Quit();
    }

    /// <summary>Az Excel alkalmazás példánya (az interopban a CoClass: new Application())</summary>
    public class Application : _Application
    {
        public Application()
        {
            Workbooks = new Workbooks();
        }

        public bool Visible { get; set; }

        public Workbooks Workbooks { get; }

        public void Quit()
        {
            Workbooks.CloseAll();
        }
    }
}
