/*
 * Scans every .cs file under the repo's src folder for string.Format and Localization.Format calls
 * and checks that each key such a call formats with arguments has a Localization row with matching
 * placeholders. Args splits a call's argument list at top-level commas. Keys turns the first
 * argument into pieces of candidate keys, using Resolve to look up names. The test joins every
 * combination of pieces and records the fewest and most arguments any call passes. Each key
 * combination formatted with at least one argument must then resolve to text whose placeholders
 * run from {0} up to one below that fewest count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace GameTests
{
    /// <summary>The messages src/ formats with arguments: each key has a Localization.txt row with a placeholder per argument.</summary>
    public class LocalizationTests
    {
        /// <summary>The top-level arguments of the call whose "(" ends before i.</summary>
        static List<string> Args(string s, int i)
        {
            var args = new List<string>();
            int depth = 0, start = i;
            for (; i < s.Length; i++)
            {
                char c = s[i];
                // Quoted strings and chars are skipped whole, so commas and brackets inside them
                // don't split or end the call; a backslash skips the character after it.
                if (c == '"' || c == '\'') { for (i++; i < s.Length && s[i] != c; i++) if (s[i] == '\\') i++; }
                else if (c == '(' || c == '[' || c == '{') depth++;
                else if ((c == ')' || c == ']' || c == '}') && depth-- == 0) break;
                else if (c == ',' && depth == 0) { args.Add(s.Substring(start, i - start).Trim()); start = i + 1; }
            }
            // Math.Min keeps the last argument in range when the scan ran off the end. Example:
            // after "Format(" in Format("k1", a(b, c)) the result is "\"k1\"" and "a(b, c)".
            args.Add(s.Substring(start, Math.Min(i, s.Length) - start).Trim());
            return args;
        }

        /// <summary>The keys a name stands for in its file: a const or a property returning the key or its text.</summary>
        static string Resolve(string file, string name)
        {
            // Group 1 is the literal assigned to the name, or returned by a getter, optionally
            // through Localization.Get. Example: const string Msg = "k100"; gives "k100". Only the
            // first match in the file counts.
            Match m = Regex.Match(file, @"\b" + Regex.Escape(name) + @"\s*(?:=|\{\s*get\s*\{\s*return)\s*(?:Localization\.Get\(\s*)?""([^""]+)""");
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>Each piece of a format expression: its possible keys (a ternary of names gives two); null if not all are keys.</summary>
        static List<string[]> Keys(string file, string format, bool isKey)
        {
            var pieces = new List<string[]>();
            foreach (string piece in format.Split('+').Select(p => p.Trim()))
            {
                Match get = Regex.Match(piece, @"^Localization\.Get\s*\((.*)\)$");
                // Localization.Format takes its first argument as the key expression itself; for
                // string.Format only a Localization.Get(...) piece holds keys.
                string inner = isKey ? piece : get.Success ? get.Groups[1].Value.Trim() : null;
                if (inner == null && piece.StartsWith("\"")) continue; // a plain literal around the keys
                // A bare name must resolve to a literal starting with "k", or the whole call is
                // left unchecked.
                if (inner == null) { string key = Resolve(file, piece); if (key == null || !key.StartsWith("k")) return null; pieces.Add(new[] { key }); continue; }
                var keys = new List<string>();
                // Dropping everything up to the last "?" turns c ? A : B into the alternatives A
                // and B; a piece without one gives a single alternative.
                foreach (string alt in Regex.Replace(inner, @"^.*\?", "").Split(':').Select(a => a.Trim()))
                    keys.Add(alt.StartsWith("\"") ? alt.Trim('"') : Resolve(file, alt));
                if (keys.Contains(null)) return null;
                pieces.Add(keys.ToArray());
            }
            return pieces.Count > 0 ? pieces : null;
        }

        [Fact]
        public void EveryKeyFormattedWithArgumentsHasARowWithAPlaceholderPerArgument()
        {
            using (new Player())
            {
                // Set before any Localization lookup below, so lookups use the repo's
                // Assets/Resources.
                Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(Player.Repo, "Assets", "Resources"));
                // the keys joined -> the fewest and the most arguments a call passes (a call with none must not throw)
                var fewest = new Dictionary<string, int>();
                var most = new Dictionary<string, int>();
                foreach (string path in Directory.GetFiles(Path.Combine(Player.Repo, "src"), "*.cs", SearchOption.AllDirectories))
                {
                    string file = File.ReadAllText(path);
                    foreach (Match call in Regex.Matches(file, @"(string\.Format|Localization\.Format)\s*\("))
                    {
                        List<string> args = Args(file, call.Index + call.Length);
                        List<string[]> pieces = Keys(file, args[0], call.Groups[1].Value == "Localization.Format");
                        if (pieces == null) continue;
                        IEnumerable<string> joined = new[] { "" };
                        // A cartesian product over the pieces: [k1] then [k2, k3] gives "k1+k2"
                        // and "k1+k3".
                        foreach (string[] piece in pieces) joined = joined.SelectMany(j => piece.Select(k => j + (j.Length > 0 ? "+" : "") + k)).ToList();
                        foreach (string keys in joined)
                        {
                            // One argument is the format itself. fewest starts from int.MaxValue
                            // and most from 0, so the first call sets both.
                            fewest[keys] = Math.Min(args.Count - 1, fewest.TryGetValue(keys, out int n) ? n : int.MaxValue);
                            most[keys] = Math.Max(args.Count - 1, most.TryGetValue(keys, out n) ? n : 0);
                        }
                    }
                }
                // Fails a scan that finds almost nothing, instead of passing with an empty list.
                Assert.True(most.Count(m => m.Value > 0) > 100, "the keys found: " + most.Count(m => m.Value > 0));
                var wrong = new List<string>();
                foreach (var use in fewest.Where(u => most[u.Key] > 0))
                {
                    string[] keys = use.Key.Split('+');
                    string text = string.Concat(keys.Select(Localization.Get));
                    // "{(\d+)" also catches forms like {0:N0}; the indices are deduplicated and
                    // sorted.
                    var placeholders = Regex.Matches(text, @"\{(\d+)").Select(m => int.Parse(m.Groups[1].Value)).Distinct().OrderBy(i => i);
                    // Get returning the key itself counts as a missing row. With fewest 2 the text
                    // needs exactly {0} and {1}; a {2} or a missing {1} fails.
                    if (keys.Any(k => Localization.Get(k) == k) || !placeholders.SequenceEqual(Enumerable.Range(0, use.Value)))
                        wrong.Add(use.Key + " (" + use.Value + " arguments): " + text);
                }
                Assert.True(wrong.Count == 0, string.Join("\n", wrong));
            }
        }
    }
}
