using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ixdelia.E300T.Infrastructure.ChineseInput
{
    /// <summary>
    /// Pinyin to Hanzi lookup over the embedded table PinYin.txt ("syllable characters" a line).
    /// </summary>
    public static class CacheHelper
    {
        private static readonly Lazy<Dictionary<string, string>> table = new(Load);

        private static Dictionary<string, string> Load()
        {
            using var stream = typeof(CacheHelper).Assembly.GetManifestResourceStream("Ixdelia.E300T.Infrastructure.ChineseInput.PinYin.txt");
            using var reader = new StreamReader(stream);
            return reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Trim().Split(' '))
                .ToDictionary(p => p[0], p => p[1]);
        }

        /// <summary>
        /// The characters of the syllable typed so far, else of every syllable it begins; null when
        /// nothing matches.
        /// </summary>
        public static string[] Get(string pinyinKeys)
        {
            if (string.IsNullOrEmpty(pinyinKeys)) return null;
            var chars = table.Value.TryGetValue(pinyinKeys, out var exact) ? exact
                : string.Concat(table.Value.Where(p => p.Key.StartsWith(pinyinKeys)).OrderBy(p => p.Key).Select(p => p.Value));
            return chars.Length == 0 ? null : chars.Select(c => c.ToString()).ToArray();
        }
    }
}
