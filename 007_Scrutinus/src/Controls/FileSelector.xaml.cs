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

        /// <summary>
        /// Registered as "SelectedFile", the name the XAML binds to, so it differs from the field
        /// name.
        /// </summary>
        public static DependencyProperty SelectedPathProperty = DependencyProperty.Register("SelectedFile",
            typeof(string),
            typeof(FileSelector),
            new PropertyMetadata(""));

        public static DependencyProperty ExtensionProperty = DependencyProperty.Register("Extension",
            typeof(string),
            typeof(FileSelector),
            new PropertyMetadata(""));

        public FileSelector()
        {
            // Assigned before InitializeComponent because this property raises no change notice,
            // and the button's binding reads it only once.
            FileOpenCommand = new RelayCommand(FileOpen);

            InitializeComponent();
        }

        private void FileOpen()
        {
            var o = new OpenFileDialog
            {
                CheckFileExists = false,
                Filter = FileFilter
            };
            var r = o.ShowDialog();
            // A cancelled dialog returns false or null and leaves SelectedFile unchanged.
            if (r == true)
            {
                // Extension is appended as given, so with ".xml" a chosen "plan" becomes
                // "plan.xml".
                if (!string.IsNullOrEmpty(Extension) && !o.FileName.EndsWith(Extension))
                {
                    o.FileName += Extension;
                }
                SelectedFile = o.FileName;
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
            get => (string)GetValue(SelectedPathProperty);
            set => SetValue(SelectedPathProperty, value);
        }

        public string Extension
        {
            get => (string)GetValue(ExtensionProperty);
            set => SetValue(ExtensionProperty, value);
        }
    }
}
