// Stand-in for the I2 Localization SDK: LocalizationManager, which answers a term from the game's English terms file.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		// The terms file of the game's resources (src/Resources/I2Languages.json): one English text per term.
		private const string TermsPath = "I2Languages";

		private static Dictionary<string, string> terms;

		// An unknown term gives "", as the callers expect (UITips counts terms until an empty one).
		public static string GetTermTranslation(string term)
		{
			if (terms == null)
			{
				terms = JsonSerializer.Deserialize<Dictionary<string, string>>(Resources.Load<TextAsset>(TermsPath).text);
			}
			string text;
			return term != null && terms.TryGetValue(term, out text) ? text : "";
		}
	}
}
