// Stand-in for I2 Localization's LocalizationManager, not the library: it reads the terms from
// Resources/I2Languages.csv beside the program (a header, then one row a term: its key, then its
// text in each language) and answers a term's text in the first language.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, string> _terms;

        public static string GetTranslation(string term, bool fixForRtl, int maxLineLengthForRtl, bool ignoreRtlNumbers,
            bool applyParameters, object localParametersRoot, string overrideLanguage)
        {
            _terms ??= File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv"))
                .Skip(1).Select(l => l.Split(',')).ToDictionary(c => c[0], c => c[1]);
            return _terms.TryGetValue(term, out var text) ? text : null;
        }
    }
}
