/*
 * WPF binding converter that yields true only for a list with at least one element; any value that
 * is not an IList, null included, yields false, and converting back throws.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace CheckIn.ValueConverter
{
  class ListHasElementsConverter: IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var list = value as IList;
      if (null != list)
      {
        return list.Count > 0;
      }
      return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
