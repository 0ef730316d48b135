/*
 * A CSV table read from a TextAsset under Resources. Rows end at line breaks, fields at commas;
 * a field in double quotes may hold commas and line breaks and keeps its quotes (HeroInfo strips
 * them). Blank lines count as rows, as the readers skip rows by number.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace SoltaRen {
	public class CsvData {

		private List<List<string>> rows = new List<List<string>> ();

		public CsvData (string resourcePath) {
			TextAsset asset = Resources.Load<TextAsset> (resourcePath);
			if (asset == null) {
				Debug.LogError ("CSV not found: " + resourcePath);
				return;
			}
			Parse (asset.text);
		}

		private void Parse (string text) {
			List<string> row = new List<string> ();
			StringBuilder field = new StringBuilder ();
			bool inQuotes = false;
			int start = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
			for (int i = start; i < text.Length; i++) {
				char c = text[i];
				if (c == '"') {
					inQuotes = !inQuotes;
					field.Append (c);
				} else if (inQuotes) {
					field.Append (c);
				} else if (c == ',') {
					row.Add (field.ToString ());
					field.Length = 0;
				} else if (c == '\n' || c == '\r') {
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') {
						i++;
					}
					row.Add (field.ToString ());
					field.Length = 0;
					rows.Add (row);
					row = new List<string> ();
				} else {
					field.Append (c);
				}
			}
			if (field.Length > 0 || row.Count > 0) {
				row.Add (field.ToString ());
				rows.Add (row);
			}
		}

		/// <summary>
		/// The field at row and col (both from 0), or null where the table has none.
		/// </summary>
		public string GetDataByIndex (int row, int col) {
			if (row < 0 || row >= rows.Count || col < 0 || col >= rows[row].Count) {
				return null;
			}
			return rows[row][col];
		}
	}
}
