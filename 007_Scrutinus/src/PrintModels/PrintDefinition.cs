using GalaSoft.MvvmLight;

namespace Scrutinus.PrintModels
{
    /// <summary>
    /// One report on a printing page: whether it can be printed now (Enabled; a page switches off
    /// what does not fit the situation), is ticked (Print), and on which printer (none: the default
    /// printer) in how many copies.
    /// </summary>
    public class PrintDefinition : ObservableObject
    {
        private bool print;
        private bool enabled = true;
        private string printer;
        private int copies = 1;

        public bool Print
        {
            get { return print; }
            set { Set(ref print, value); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { Set(ref enabled, value); }
        }

        public string Printer
        {
            get { return printer; }
            set { Set(ref printer, value); }
        }

        public int Copies
        {
            get { return copies; }
            set { Set(ref copies, value); }
        }
    }
}
