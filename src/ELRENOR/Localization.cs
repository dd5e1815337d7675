using System.Collections.Generic;
using UnityEngine;

namespace ELRENOR
{
	/// <summary>
	/// Texts by localization id, read once from the Localization resource: one "id = text" a line.
	/// </summary>
	public static class Localization
	{
		private static Dictionary<string, string> texts;

		/// <summary>
		/// An id missing from the table is shown as it is.
		/// </summary>
		public static string Localize(string id)
		{
			if (texts == null) {
				texts = new Dictionary<string, string>();
				foreach (string line in Resources.Load<TextAsset>("Localization").text.Split('\n')) {
					int equals = line.IndexOf('=');
					if (equals > 0) {
						texts[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
					}
				}
			}

			string text;
			return texts.TryGetValue(id, out text) ? text : id;
		}
	}
}
