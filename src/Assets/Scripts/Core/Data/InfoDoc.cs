using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One game data table: tab separated text, the first line holds the column names,
/// every next line is one row (row 0 is the first line after the header).
/// </summary>
public class InfoDoc
{
	private Dictionary<string, int> columnIndexes = new Dictionary<string, int>();
	private List<List<string>> rows = new List<List<string>>();

	public InfoDoc(string iText)
	{
		string[] lines = iText.Split('\n');
		bool headerRead = false;
		for (int i = 0; i < lines.Length; i++) {
			string line = lines[i].TrimEnd('\r');
			if (line.Length == 0) {
				continue;
			}
			List<string> cells = new List<string>(line.Split('\t'));
			if (!headerRead) {
				headerRead = true;
				for (int column = 0; column < cells.Count; column++) {
					string columnName = cells[column].Trim();
					if (!columnIndexes.ContainsKey(columnName)) {
						columnIndexes.Add(columnName, column);
					}
				}
				continue;
			}
			rows.Add(cells);
		}
	}

	public int GetRowCount()
	{
		return rows.Count;
	}

	public List<string> GetRow(int iRow)
	{
		return rows[iRow];
	}

	/// <summary>The cell as written, or an empty string when the row or the column does not exist.</summary>
	public string GetCellString(int iRow, string iColumn)
	{
		int column;
		if (iRow < 0 || iRow >= rows.Count || !columnIndexes.TryGetValue(iColumn, out column) || column >= rows[iRow].Count) {
			return string.Empty;
		}
		return rows[iRow][column];
	}

	/// <summary>Parses the cell as T (numbers, bool, DateTime, enums by name, string). False when the cell is missing, empty or does not parse.</summary>
	public bool TryGetCell<T>(int iRow, string iColumn, out T oValue, bool iLogError = false)
	{
		oValue = default(T);
		string cell = GetCellString(iRow, iColumn);
		if (cell.Length == 0) {
			if (iLogError) {
				GHDebug.LogError("InfoDoc: no value at row " + iRow + ", column " + iColumn);
			}
			return false;
		}

		Type type = typeof(T);
		try {
			object value;
			if (type == typeof(string)) {
				value = cell;
			} else if (type.IsEnum) {
				value = Enum.Parse(type, cell.Trim());
			} else if (type == typeof(bool)) {
				string text = cell.Trim();
				value = (text == "1") ? true : (text == "0") ? false : bool.Parse(text);
			} else if (type == typeof(DateTime)) {
				value = DateTime.Parse(cell.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
			} else {
				value = Convert.ChangeType(cell.Trim(), type, CultureInfo.InvariantCulture);
			}
			oValue = (T)value;
			return true;
		} catch (Exception) {
			if (iLogError) {
				GHDebug.LogError("InfoDoc: can't parse \"" + cell + "\" as " + type.Name + " at row " + iRow + ", column " + iColumn);
			}
			return false;
		}
	}

	public T TryGetCellOrDefault<T>(int iRow, string iColumn, T iDefault)
	{
		T value;
		if (TryGetCell<T>(iRow, iColumn, out value)) {
			return value;
		}
		return iDefault;
	}
}
