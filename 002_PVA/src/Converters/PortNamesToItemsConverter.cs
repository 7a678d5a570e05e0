/*
 * Converts between port names and the display items shown for them. A name listed in
 * CompatiblePorts gets the " +" suffix. Convert accepts a single string or a string array, and
 * ConvertBack strips the suffix to recover the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows.Data;

namespace PVA.Converters
{
  internal class PortNamesToItemsConverter : IValueConverter
  {
    public string[] CompatiblePorts { get; set; }

    private const string CompatiblePrefix = " +";

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is string)
      {
        return ConvertPortNameToItem((string) value);
      }
      if (value is string[])
      {
        return ConvertPortNamesToItems((string[]) value);
      }
      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is string)
      {
        return ConvertItemToPortName((string)value);
      }
      return null;
    }

    private string[] ConvertPortNamesToItems(IEnumerable<string> portNames)
    {
      if (portNames == null)
      {
        return new string[0];
      }
      return portNames.Select(ConvertPortNameToItem).ToArray();
    }

    private string ConvertPortNameToItem(string portName)
    {
      string ConvertedValue = portName;
      // A null CompatiblePorts marks nothing. Matching is exact, so "COM3" becomes "COM3 +" only
      // when "COM3" itself is listed.
      if (CompatiblePorts != null && CompatiblePorts.Contains(portName))
      {
        ConvertedValue += CompatiblePrefix;
      }
      return ConvertedValue;
    }

    private string ConvertItemToPortName(string item)
    {
      if (item == null)
      {
        return "";
      }
      else
      {
        // Cuts from the last " +" to the end, so "COM3 +" yields "COM3". An item without the
        // suffix comes back unchanged, and null yields an empty string.
        int indexOfCompatible = item.LastIndexOf(CompatiblePrefix);

        if (indexOfCompatible != -1)
        {
          return item.Remove(indexOfCompatible);
        }
        return item;
      }
    }
  }
}
