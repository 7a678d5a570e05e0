using System.Collections.Generic;
using Microsoft.VisualBasic.FileIO;

namespace KivaCore.Utils
{
    public static class CsvUtils
    {
        /// <summary>
        /// Reads a comma separated file into its rows, each split into its cells. Quoted cells may
        /// hold commas; blank lines are skipped.
        /// </summary>
        public static IList<string[]> ReadCsvToList(string filePath)
        {
            var rows = new List<string[]>();
            using (var parser = new TextFieldParser(filePath))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(",");
                while (!parser.EndOfData)
                {
                    rows.Add(parser.ReadFields());
                }
            }
            return rows;
        }
    }
}
