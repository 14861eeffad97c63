// Stand-in for the game's server: its data tables. The real server hands out artifacts, pets, equipment, skills and
// rewards from the game's own InfoDocs tables; this one reads the same tab-separated files (header row = column names).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace GameServer
{
	public partial class Server
	{
		private string infoDocsFolder;
		private readonly Dictionary<string, List<Dictionary<string, string>>> tables = new Dictionary<string, List<Dictionary<string, string>>>();
		private readonly Random random = new Random();

		/// <summary>
		/// The rows of the table InfoDocs/iName.txt, each a column name to cell dictionary; none when the file is missing.
		/// </summary>
		private List<Dictionary<string, string>> Table(string iName)
		{
			List<Dictionary<string, string>> rows;
			if (tables.TryGetValue(iName, out rows))
				return rows;
			rows = new List<Dictionary<string, string>>();
			string path = Path.Combine(infoDocsFolder ?? string.Empty, iName + ".txt");
			if (File.Exists(path))
			{
				string[] lines = File.ReadAllText(path).TrimStart('\uFEFF').Split('\n');
				string[] header = lines[0].TrimEnd('\r').Split('\t');
				for (int i = 1; i < lines.Length; i++)
				{
					string line = lines[i].TrimEnd('\r');
					if (line.Trim().Length == 0)
						continue;
					string[] cells = line.Split('\t');
					Dictionary<string, string> row = new Dictionary<string, string>();
					for (int c = 0; c < header.Length; c++)
						row[header[c].Trim()] = c < cells.Length ? cells[c].Trim() : string.Empty;
					rows.Add(row);
				}
			}
			tables[iName] = rows;
			return rows;
		}

		private static string Cell(Dictionary<string, string> iRow, string iColumn)
		{
			string value;
			return iRow != null && iRow.TryGetValue(iColumn, out value) ? value : string.Empty;
		}

		private static double CellNumber(Dictionary<string, string> iRow, string iColumn, double iDefault = 0)
		{
			double value;
			if (double.TryParse(Cell(iRow, iColumn), NumberStyles.Any, CultureInfo.InvariantCulture, out value))
				return value;
			return iDefault;
		}

		private Dictionary<string, string> FindRow(string iTable, string iColumn, string iValue)
		{
			foreach (Dictionary<string, string> row in Table(iTable))
				if (Cell(row, iColumn) == iValue)
					return row;
			return null;
		}

		/// <summary>
		/// A server variable from ServerVarsInfo (the Android column, the platform ServerRequest names).
		/// </summary>
		private double Var(string iKey, double iDefault)
		{
			return CellNumber(FindRow("ServerVarsInfo", "ServerVarsKey", iKey), "Google", iDefault);
		}

		private T Pick<T>(IList<T> iList)
		{
			return iList[random.Next(iList.Count)];
		}
	}
}
