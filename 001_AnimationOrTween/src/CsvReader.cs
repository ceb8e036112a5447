using System;
using System.Collections.Generic;

public class CsvReader  {
// Helper method to parse a single row from the CSV
  public static string[] ParseCsvRow(string r ){

    string[] fileRows = r.Split(',');
    List<string> strings = new List<string>();
    bool ignoreSeparator = false;
    string multiLine = string.Empty;
    foreach(var row in fileRows)
    {
      if (ignoreSeparator)
      {
        //end condition of an igonored string
        if (row.EndsWith("\"") && (!row.EndsWith("\"\"") || row.EndsWith("\"\"\"")))
        {
          multiLine = multiLine + "," + row.Substring(0, row.Length - 1);

          //add obviously (and reset the variables)
          strings.Add(multiLine);
          multiLine = string.Empty;
          ignoreSeparator = false;
        }
        else
        {
          multiLine = multiLine + "," + row;
        }
      }
      else
      {
        if (row.StartsWith("\"") && row.EndsWith("\""))
        {
          // A piece ending in two quotes, but not three and not just "", or a lone quote, is taken as an unfinished
          // quoted field.
          if ((row.EndsWith("\"\"") || row == "\"") &&
              //if last one is closed, dont af all
              !row.EndsWith("\"\"\"") &&
              //if last one is only one quote, open it also
              row != "\"\"")
          {
            //...then dont add it, cause it is a multiline text not finished
            ignoreSeparator = true;
            multiLine = row.Substring(1);
          }
          else
          {
            //this implies to forget the  first \" and remove it with workarounds in substring
            strings.Add(row.Substring(1, row.Length - 2));
          }
        }
        //for the case: "To United Kingdom, Ireland, ... and the Republic of Ireland."
        else if (row.StartsWith("\"") && !row.EndsWith("\""))
        {
          ignoreSeparator = true;

          //only skip the first 1, to skip the "
          multiLine += row.Substring(1);
        }
        else
        {
          //add the normal string
          strings.Add(row);
        }
      }
    }

    return strings.ToArray();
  }
}
