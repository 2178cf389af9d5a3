using System.Windows;
using DataModel.Models;
using GongSolutions.Wpf.DragDrop;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// The delete area of the print manager: a printer or report definition dropped on it is
    /// removed through the print manager's view model.
    /// </summary>
    public class PrintManagerDeleteViewModel : IDropTarget
    {
        private readonly PrintManagerViewModel printManager;

        public PrintManagerDeleteViewModel(PrintManagerViewModel printManager)
        {
            this.printManager = printManager;
        }

        public void DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data is Printer || dropInfo.Data is PrintReportDefinition)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                dropInfo.Effects = DragDropEffects.Move;
            }
        }

        public void Drop(IDropInfo dropInfo)
        {
            if (dropInfo.Data is Printer printer)
            {
                printManager.RemovePrinter(printer);
            }
            else if (dropInfo.Data is PrintReportDefinition definition)
            {
                printManager.RemovePrintReportDefintion(definition);
            }
        }
    }
}
