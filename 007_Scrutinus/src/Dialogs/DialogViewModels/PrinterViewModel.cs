using System.Printing;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// An installed print queue by name; the "Standard" entry has no queue.
    /// </summary>
    public class PrinterViewModel
    {
        public string Name { get; set; }

        public PrintQueue PrintQueue { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
