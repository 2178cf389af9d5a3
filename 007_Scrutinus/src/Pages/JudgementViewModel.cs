using System;
using System.ComponentModel;
using DataModel.Models;

namespace Scrutinus.Pages
{
    /// <summary>
    /// One cross of a judge for a couple in a dance, as the marking page shows and edits it.
    /// </summary>
    public class JudgementViewModel : INotifyPropertyChanged, IDisposable
    {
        private bool mark;

        public event PropertyChangedEventHandler PropertyChanged;

        public DanceInRound Dance { get; set; }

        public Participant Participant { get; set; }

        public Official Official { get; set; }

        public bool Mark
        {
            get { return mark; }
            set
            {
                if (mark == value)
                {
                    return;
                }

                mark = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Mark)));
            }
        }

        public void Dispose()
        {
            PropertyChanged = null;
        }
    }
}
