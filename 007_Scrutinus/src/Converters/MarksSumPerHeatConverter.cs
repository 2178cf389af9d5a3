using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using DataModel.Models;
using Scrutinus.Pages;

namespace Scrutinus.Converters
{
    /// <summary>
    /// Counts the crosses a judge gave in one dance (the converter parameter is the dance id)
    /// and shows them against the number of marks the round asks for.
    /// </summary>
    public class MarksSumPerHeatConverter : IValueConverter
    {
        private readonly List<JudgementViewModel> judgements;

        private readonly Official official;

        private readonly Round round;

        public MarksSumPerHeatConverter(List<JudgementViewModel> judgements, Official official, Round round)
        {
            this.judgements = judgements;
            this.official = official;
            this.round = round;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var danceId = (int)parameter;
            var marks = judgements.Count(j => j.Mark && j.Official.Id == official.Id && j.Dance.Dance.Id == danceId);
            var wanted = round.MarksFrom == round.MarksTo ? round.MarksFrom.ToString() : round.MarksFrom + "-" + round.MarksTo;
            return marks + " / " + wanted;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
