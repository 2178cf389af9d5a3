using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Scrutinus.Dialogs.DialogViewModels
{
    /// <summary>
    /// The layout of a winner certificate: its name, the page margins in cm and the elements
    /// placed on it. Stored with the BinaryFormatter and exported as JSON.
    /// </summary>
    [Serializable]
    public class WinnerCertificateDefinition : INotifyPropertyChanged
    {
        private string certificateName;

        private double leftMargin;

        private double rightMargin;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public string CertificateName
        {
            get { return certificateName; }
            set { certificateName = value; OnPropertyChanged(nameof(CertificateName)); }
        }

        public double LeftMargin
        {
            get { return leftMargin; }
            set { leftMargin = value; OnPropertyChanged(nameof(LeftMargin)); }
        }

        public double RightMargin
        {
            get { return rightMargin; }
            set { rightMargin = value; OnPropertyChanged(nameof(RightMargin)); }
        }

        public ObservableCollection<WinnerCertificateElement> Elements { get; set; } = new ObservableCollection<WinnerCertificateElement>();

        public override string ToString()
        {
            return CertificateName;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
