/*
 * Holds a host's name and two current URLs as bindable state. Each of those three setters stores
 * the value, then raises PropertyChanged with its own property name, even when the value is
 * unchanged.
 */
using System.ComponentModel;
using Scrutinus.Annotations;

namespace Scrutinus.ViewModels
{
    public class HostEntry : INotifyPropertyChanged
    {
        public string HostName
        {
            get { return hostName; }
            set
            {
                hostName = value;
                OnPropertyChanged();
            }
        }
        public string CurrentUrl1
        {
            get { return currentUrl1; }
            set
            {
                currentUrl1 = value;
                OnPropertyChanged();
            }
        }
        public string CurrentUrl2
        {
            get { return currentUrl2; }
            set
            {
                currentUrl2 = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Endpoint raises no notification, so views bound to it won't see later changes.
        /// </summary>
        public string Endpoint { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The null-conditional call skips raising when nothing subscribes; CallerMemberName
            // supplies the calling setter's name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string hostName;
        private string currentUrl1;
        private string currentUrl2;
    }
}
