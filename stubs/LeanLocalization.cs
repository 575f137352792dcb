// Stand-in for Lean Localization (Lean.Localization): the phrases of the current language, by name, as the
// scene hands them over.
using System.Collections.Generic;

namespace Lean.Localization
{
    public class LeanLocalization
    {
        public static Dictionary<string, string> Phrases = new Dictionary<string, string>();

        public static string GetTranslationText(string name)
        {
            return name != null && Phrases.TryGetValue(name, out string text) ? text : null;
        }
    }
}
