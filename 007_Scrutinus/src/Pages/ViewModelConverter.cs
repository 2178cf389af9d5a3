/*
 * Supports a grid of marks per dance and judge. The converter takes one marking's Mark20 from a
 * nested dictionary, chosen by a dance and judge pair, and parses edited text back into a double.
 * The view model holds that dictionary for each participant and raises a change for it as a whole.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using DataModel.Models;
using General.Extensions;

namespace Scrutinus.Pages
{
    public class BindingParameter
    {
        public Dance Dance { get; set; }
        public Official Judge { get; set; }
    }
    public class ViewModelConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Both the dance and the judge must be keys, or the lookup throws.
            var markings = value as Dictionary<Dance, Dictionary<Official, Marking>>;
            var bindingParameter = parameter as BindingParameter;
            return markings[bindingParameter.Dance][bindingParameter.Judge].Mark20.ToString();
        }

        public object ConvertBack(object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (!(value is string))
                return value;
            var number = 0.0;
            // Text that does not parse becomes 0.0, and values that are not strings pass through
            // unchanged.
            if (Double.TryParse(value as string, out number))
            {
                return number;
            }
            else
            {
                return 0.0;
            }
        }
    }

    public class NewJudgingMarkingViewModel : ViewModels.BaseViewModel
    {
        public Dictionary<Dance, Dictionary<Official, Marking>> Marking { get; set; }
        public Participant Participant { get; set; }

        /// <summary>
        /// Edits inside the dictionary raise no notification, so this call makes the bound
        /// converters run again.
        /// </summary>
        public void RaiseMarkingEvent()
        {
             RaisePropertyChanged(() => Marking);
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
