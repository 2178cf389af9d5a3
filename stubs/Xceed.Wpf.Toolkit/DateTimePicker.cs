// Stand-in for Xceed.Wpf.Toolkit.DateTimePicker: a date picker whose Value keeps the time of day.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// This stub derives from the WPF DatePicker, so only a date can be picked. The toolkit's
    /// DateTimePicker also lets the user edit the time of day.
    /// </summary>
    public class DateTimePicker : DatePicker
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public DateTimePicker()
        {
            this.SelectedDateChanged += (s, e) =>
            {
                var time = this.Value?.TimeOfDay ?? TimeSpan.Zero;
                var value = this.SelectedDate?.Date + time;
                if (value != this.Value)
                {
                    this.Value = value;
                }
            };
        }

        public DateTime? Value
        {
            get { return (DateTime?)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DateTimePicker)d;
            var date = ((DateTime?)e.NewValue)?.Date;
            if (picker.SelectedDate != date)
            {
                picker.SelectedDate = date;
            }
        }
    }
}
