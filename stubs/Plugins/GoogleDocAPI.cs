// Stand-in for the doc connector plug-in (GoogleDocAPI): reads a spreadsheet saved in
// Resources/<doc name>/ as one CSV file a worksheet (<worksheet name>.csv) and worksheets.csv, the
// worksheets' names and ids in order (the first is the default worksheet).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

public enum GDRanageDirection
{
    Collumn,
    Row
}

public class GDCell
{
    internal int Row;
    internal int Column;

    /// <summary>
    /// A cell name such as "B12": column letters, then the row number.
    /// </summary>
    public GDCell(string name)
    {
        int i = 0;
        while (i < name.Length && char.IsLetter(name[i]))
        {
            Column = Column * 26 + char.ToUpperInvariant(name[i]) - 'A' + 1;
            i++;
        }
        Column--;
        Row = int.Parse(name.Substring(i), CultureInfo.InvariantCulture) - 1;
    }
}

public class GDCellRange
{
    internal GDCell StartCell;
    internal GDRanageDirection Direction;

    public GDCellRange(string startCell, GDRanageDirection direction)
    {
        StartCell = new GDCell(startCell);
        Direction = direction;
    }
}

public static class GoogleDocAPI
{
    private const string Index_File_Name = "worksheets";

    private static Dictionary<string, List<List<string>>> _Sheets = new Dictionary<string, List<List<string>>>();

    public static T GetValue<T>(string docName, GDCell cell, int worksheetId)
    {
        foreach (List<string> worksheet in GetSheet(docName, Index_File_Name))
        {
            if (int.Parse(worksheet[1], CultureInfo.InvariantCulture) == worksheetId)
            {
                return Parse<T>(GetCell(GetSheet(docName, worksheet[0]), cell.Row, cell.Column));
            }
        }
        throw new ArgumentException("No worksheet with id " + worksheetId + " in " + docName);
    }

    public static T GetValue<T>(string docName, GDCell cell)
    {
        string defaultWorksheet = GetSheet(docName, Index_File_Name)[0][0];
        return Parse<T>(GetCell(GetSheet(docName, defaultWorksheet), cell.Row, cell.Column));
    }

    /// <summary>
    /// Reads from the start cell down the column or along the row up to the first empty cell.
    /// </summary>
    public static List<T> GetList<T>(string docName, GDCellRange range, string worksheetName)
    {
        List<List<string>> sheet = GetSheet(docName, worksheetName);
        List<T> list = new List<T>();
        int row = range.StartCell.Row;
        int column = range.StartCell.Column;
        string value = GetCell(sheet, row, column);
        while (value != string.Empty)
        {
            list.Add(Parse<T>(value));
            if (range.Direction == GDRanageDirection.Collumn)
            {
                row++;
            }
            else
            {
                column++;
            }
            value = GetCell(sheet, row, column);
        }
        return list;
    }

    private static T Parse<T>(string value)
    {
        if (value == string.Empty)
        {
            return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
        }
        return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }

    private static string GetCell(List<List<string>> sheet, int row, int column)
    {
        if (row < sheet.Count && column < sheet[row].Count)
        {
            return sheet[row][column];
        }
        return string.Empty;
    }

    private static List<List<string>> GetSheet(string docName, string worksheetName)
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", docName, worksheetName + ".csv");
        if (!_Sheets.ContainsKey(path))
        {
            _Sheets.Add(path, ParseCsv(File.ReadAllText(path)));
        }
        return _Sheets[path];
    }

    /// <summary>
    /// Fields are separated by commas and rows by line breaks; a quoted field may hold commas,
    /// line breaks and doubled quotes.
    /// </summary>
    private static List<List<string>> ParseCsv(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                {
                    field.Append(c);
                    i++;
                }
                else if (c == '"')
                {
                    quoted = false;
                }
                else
                {
                    field.Append(c);
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                row.Add(field.ToString());
                field.Length = 0;
            }
            else if (c == '\r' || c == '\n')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                {
                    i++;
                }
                row.Add(field.ToString());
                field.Length = 0;
                rows.Add(row);
                row = new List<string>();
            }
            else
            {
                field.Append(c);
            }
        }
        if (field.Length > 0 || row.Count > 0)
        {
            row.Add(field.ToString());
            rows.Add(row);
        }
        return rows;
    }
}
