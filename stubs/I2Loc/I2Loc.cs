// Replacement for I2 Localization (I2.Loc): the current language, and the text of a term in it, read
// from the TextAsset "I2Languages" ({"Language": {"term": "text"}}) where one exists; a term without a
// translation gives itself (the game's terms are its Japanese text).
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, Dictionary<string, string>> sources;

        /// <summary>
        /// Setting this only stores the name, while I2 also relocalizes live components.
        /// </summary>
        public static string CurrentLanguage { get; set; } = "Japanese";

        internal static string Translate(string term)
        {
            if (sources == null)
            {
                var asset = Resources.Load<TextAsset>("I2Languages");
                sources = asset == null
                    ? new Dictionary<string, Dictionary<string, string>>()
                    : JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(asset.text);
            }
            Dictionary<string, string> terms;
            string text;
            if (term != null && sources.TryGetValue(CurrentLanguage, out terms) && terms.TryGetValue(term, out text)) return text;
            return term;
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string term) { return LocalizationManager.Translate(term); }
    }
}
