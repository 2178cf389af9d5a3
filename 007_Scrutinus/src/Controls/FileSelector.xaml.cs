/*
 * A WPF user control that lets the user choose a file path in an Open File dialog and exposes the
 * chosen path as the bindable SelectedFile dependency property. The constructor wraps FileOpen in
 * a RelayCommand, which the XAML can bind to through FileOpenCommand. FileOpen reads the
 * FileFilter and Extension properties when the dialog opens and writes SelectedFile only when the
 * user confirms.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;

namespace Scrutinus.Controls
{
    /// <summary>
    /// Interaction logic for FileSelector.xaml
    /// </summary>
    public partial class FileSelector
    {
        public static DependencyProperty FileFilterProperty = DependencyProperty.Register("FileFilter",
            typeof(string),
            typeof(FileSelector),
            new PropertyMetadata(""));

        public static DependencyProperty SelectedFileProperty = DependencyProperty.Register("SelectedFile",
            typeof(string),
            typeof(FileSelector),
            new PropertyMetadata(""));

        public static DependencyProperty ExtensionProperty = DependencyProperty.Register("Extension",
            typeof(string),
            typeof(FileSelector),
            new PropertyMetadata(""));

        public FileSelector()
        {
            // FileOpenCommand is a plain auto-property with no change notification, so it is set
            // before the XAML is loaded.
            FileOpenCommand = new RelayCommand(FileOpen);

            InitializeComponent();
        }

        private void FileOpen()
        {
            // With CheckFileExists off, the user may type the name of a file that does not exist
            // yet.
            var dialog = new OpenFileDialog
            {
                CheckFileExists = false,
                Filter = FileFilter
            };
            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, and cancelling leaves SelectedFile unchanged.
            if (result == true)
            {
                // The extension is appended exactly as given, so it should include its dot: with
                // ".xml", a typed "plan" becomes "plan.xml", while "plan.xml" stays as it is.
                if (!string.IsNullOrEmpty(Extension) && !dialog.FileName.EndsWith(Extension))
                {
                    dialog.FileName += Extension;
                }
                SelectedFile = dialog.FileName;
            }
        }

        public string FileFilter
        {
            get => (string)GetValue(FileFilterProperty);
            set => SetValue(FileFilterProperty, value);
        }

        public ICommand FileOpenCommand { get; set; }

        public string SelectedFile
        {
            get => (string)GetValue(SelectedFileProperty);
            set => SetValue(SelectedFileProperty, value);
        }

        public string Extension
        {
            get => (string)GetValue(ExtensionProperty);
            set => SetValue(ExtensionProperty, value);
        }
    }
}
