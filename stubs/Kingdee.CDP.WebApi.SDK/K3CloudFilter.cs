// Stand-in for Kingdee.CDP.WebApi.SDK (K3Cloud ERP server, not rebuilt): the in-memory ERP's reading of the FilterString and
// OrderString of ExecuteBillQuery, as the ERP reads the SQL-like filters that the program writes: comparisons, LIKE, IN,
// IS [NOT] NULL, AND/OR/NOT with parentheses, quoted values, + and -, REPLACE/ABS, field paths such as FMaterialId.FNumber.
// The ERP's own tables are not kept, so a subquery (EXISTS (SELECT ...), IN (SELECT ...)) is not evaluated and holds; a condition
// on a field that the row does not keep at all (a preload file need not list every field of the ERP) is left out.
using System.Globalization;
using System.Text.RegularExpressions;

namespace Kingdee.CDP.WebApi.SDK.Core
{
    /// <summary>A parsed filter: conditions give true, false or null (unknown, as SQL gives for NULL) for a row read through a field reader.</summary>
    public class K3CloudFilter
    {
        readonly List<(string Text, bool Quoted)> tokens = new();
        int pos;
        readonly Func<Func<string, object>, object> root;

        /// <summary>The field names the filter reads.</summary>
        public List<string> Fields { get; } = new();

        /// <summary>Parses the filter; an empty one lets every row through. A filter it can't read throws FormatException.</summary>
        public K3CloudFilter(string filter)
        {
            Tokenize(filter ?? "");
            if (tokens.Count == 0) { root = _ => true; return; }
            root = Or();
            if (pos < tokens.Count) throw new FormatException($"过滤条件在“{tokens[pos].Text}”处有误");
        }

        /// <summary>
        /// The value a field reader gives for a field the row does not keep at all (the files need not list every field of the
        /// ERP, such as its status fields): a condition that reads it is left out, as if not written.
        /// </summary>
        public static readonly object Missing = new();

        /// <summary>True when the row passes: the filter holds, or every condition of it was left out.</summary>
        public bool Test(Func<string, object> field) => root(field) is var result && (result is true || result == Missing);

        void Tokenize(string s)
        {
            for (var i = 0; i < s.Length;)
            {
                var c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '\'' || ((c is 'N' or 'n') && i + 1 < s.Length && s[i + 1] == '\''))
                {
                    var j = c == '\'' ? i + 1 : i + 2;
                    var text = new System.Text.StringBuilder();
                    for (; ; j++)
                    {
                        if (j >= s.Length) throw new FormatException("过滤条件的引号未结束");
                        if (s[j] == '\'') { if (j + 1 < s.Length && s[j + 1] == '\'') { text.Append('\''); j++; } else break; }
                        else text.Append(s[j]);
                    }
                    tokens.Add((text.ToString(), true));
                    i = j + 1;
                }
                else if (char.IsLetterOrDigit(c) || c is '_' or '.' or '#' or '@')
                {
                    var j = i;
                    while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] is '_' or '.' or '#' or '@')) j++;
                    tokens.Add((s[i..j], false));
                    i = j;
                }
                else if (i + 1 < s.Length && s.Substring(i, 2) is "<>" or "!=" or "<=" or ">=")
                {
                    tokens.Add((s.Substring(i, 2), false));
                    i += 2;
                }
                else if ("=<>(),+-*/%".Contains(c)) { tokens.Add((c.ToString(), false)); i++; }
                else throw new FormatException($"过滤条件有不能识别的字符“{c}”");
            }
        }

        bool Is(string word, int ahead = 0) => pos + ahead < tokens.Count && !tokens[pos + ahead].Quoted && tokens[pos + ahead].Text.Equals(word, StringComparison.OrdinalIgnoreCase);

        bool Take(string word)
        {
            if (!Is(word)) return false;
            pos++;
            return true;
        }

        void Expect(string word)
        {
            if (!Take(word)) throw new FormatException($"过滤条件缺少“{word}”{(pos < tokens.Count ? $"（在“{tokens[pos].Text}”处）" : "")}");
        }

        /// <summary>Skips a subquery up to its closing parenthesis (the opening one already taken).</summary>
        void SkipToClose()
        {
            for (var depth = 1; depth > 0; pos++)
            {
                if (pos >= tokens.Count) throw new FormatException("过滤条件的括号未结束");
                if (Is("(")) depth++;
                else if (Is(")")) depth--;
            }
        }

        static bool? Bool(object v) => v as bool?;

        /// <summary>An operation over its operands' values; one that reads a field the row does not keep gives Missing.</summary>
        static Func<Func<string, object>, object> Op(Func<object[], object> op, params Func<Func<string, object>, object>[] operands) => f =>
        {
            var values = operands.Select(u => u(f)).ToArray();
            return values.Any(u => u == Missing) ? Missing : op(values);
        };

        Func<Func<string, object>, object> Or()
        {
            var left = And();
            while (Take("OR"))
            {
                var (l, r) = (left, And());
                left = f => (l(f), r(f)) switch
                {
                    (var a, var b) when a == Missing => b,
                    (var a, var b) when b == Missing => a,
                    (var a, var b) => Bool(a) is true || Bool(b) is true ? true : Bool(a) is false && Bool(b) is false ? false : null,
                };
            }
            return left;
        }

        Func<Func<string, object>, object> And()
        {
            var left = Not();
            while (Take("AND"))
            {
                var (l, r) = (left, Not());
                left = f => (l(f), r(f)) switch
                {
                    (var a, var b) when a == Missing => b,
                    (var a, var b) when b == Missing => a,
                    (var a, var b) => Bool(a) is false || Bool(b) is false ? false : Bool(a) is true && Bool(b) is true ? true : null,
                };
            }
            return left;
        }

        Func<Func<string, object>, object> Not()
        {
            if (!Take("NOT")) return Predicate();
            return Op(v => Bool(v[0]) is { } b ? !b : null, Not());
        }

        Func<Func<string, object>, object> Predicate()
        {
            if (Take("EXISTS"))
            {
                Expect("(");
                SkipToClose();
                return _ => true;
            }
            var left = Additive();
            var not = Take("NOT");
            if (Take("LIKE"))
                return Op(v => v[0] != null && v[1] != null ? Regex.IsMatch(Text(v[0]), LikeRegex(Text(v[1])), RegexOptions.IgnoreCase | RegexOptions.Singleline) != not : null,
                    left, Additive());
            if (Take("IN"))
            {
                Expect("(");
                if (Take("SELECT")) { SkipToClose(); return _ => true; }
                var items = new List<Func<Func<string, object>, object>> { left, Additive() };
                while (Take(",")) items.Add(Additive());
                Expect(")");
                return Op(v => v[0] == null ? null : v.Skip(1).Any(u => Compare(v[0], u) == 0) != not, items.ToArray());
            }
            if (not) throw new FormatException("过滤条件的 NOT 后缺少 LIKE 或 IN");
            if (Take("IS"))
            {
                var isNot = Take("NOT");
                Expect("NULL");
                return Op(v => (v[0] == null) != isNot, left);
            }
            foreach (var op in new[] { "=", "<>", "!=", "<=", ">=", "<", ">" })
            {
                if (!Take(op)) continue;
                return Op(v => Compare(v[0], v[1]) is { } c ? op switch
                {
                    "=" => c == 0, "<>" or "!=" => c != 0, "<" => c < 0, ">" => c > 0, "<=" => c <= 0, _ => c >= 0,
                } : null, left, Additive());
            }
            return left; // a parenthesized condition
        }

        Func<Func<string, object>, object> Additive()
        {
            var left = Unary();
            while (Is("+") || Is("-"))
            {
                var op = tokens[pos++].Text;
                left = Op(v =>
                {
                    if (v[0] == null || v[1] == null) return null;
                    if (op == "+" && (Number(v[0]) == null || Number(v[1]) == null)) return Text(v[0]) + Text(v[1]);
                    return Number(v[0]) is { } x && Number(v[1]) is { } y ? (op == "+" ? x + y : x - y) : throw new FormatException($"“{Text(v[0])}”与“{Text(v[1])}”不能相减");
                }, left, Unary());
            }
            return left;
        }

        Func<Func<string, object>, object> Unary()
        {
            if (!Take("-")) return Primary();
            return Op(v => Number(v[0]) is { } x ? -x : null, Unary());
        }

        Func<Func<string, object>, object> Primary()
        {
            if (pos >= tokens.Count) throw new FormatException("过滤条件不完整");
            var (text, quoted) = tokens[pos++];
            if (quoted) return _ => text;
            if (text == "(")
            {
                var inner = Or();
                Expect(")");
                return inner;
            }
            if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var number)) return _ => number;
            if (text.Equals("NULL", StringComparison.OrdinalIgnoreCase)) return _ => null;
            if (!Regex.IsMatch(text, @"^[\p{L}_#@][\w.#@]*$")) throw new FormatException($"过滤条件在“{text}”处有误");
            if (Take("("))
            {
                var args = new List<Func<Func<string, object>, object>>();
                if (!Take(")"))
                {
                    do args.Add(Or()); while (Take(","));
                    Expect(")");
                }
                return Function(text.ToUpperInvariant(), args);
            }
            Fields.Add(text);
            return f => Normal(f(text));
        }

        static Func<Func<string, object>, object> Function(string name, List<Func<Func<string, object>, object>> args) => Op((name, args.Count) switch
        {
            ("REPLACE", 3) => v => v[0] != null && v[1] != null && v[2] != null
                ? (Text(v[1]).Length == 0 ? Text(v[0]) : Regex.Replace(Text(v[0]), Regex.Escape(Text(v[1])), Text(v[2]).Replace("$", "$$"), RegexOptions.IgnoreCase)) : null,
            ("ABS", 1) => v => Number(v[0]) is { } x ? Math.Abs(x) : null,
            _ => throw new FormatException($"过滤条件的函数 {name}({args.Count}) 不支持"),
        }, args.ToArray());

        /// <summary>Numbers and true/false as decimal (the ERP keeps a check box as '1'/'0'), text and dates as they are.</summary>
        static object Normal(object v) => v switch
        {
            bool b => b ? 1m : 0m,
            sbyte or byte or short or ushort or int or uint or long or ulong or float or double => Convert.ToDecimal(v, CultureInfo.InvariantCulture),
            _ => v,
        };

        static decimal? Number(object v) => v switch
        {
            decimal d => d,
            string s when decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) => d,
            _ => null,
        };

        static DateTime? Date(object v) => v switch
        {
            DateTime d => d,
            DateTimeOffset o => o.DateTime,
            string s when Regex.IsMatch(s, @"^\d{4}[-/]\d{1,2}[-/]\d{1,2}") => DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null,
            _ => null,
        };

        static string Text(object v) => v switch
        {
            decimal d => d.ToString(CultureInfo.InvariantCulture),
            DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss"),
            _ => Convert.ToString(v, CultureInfo.InvariantCulture),
        };

        static string LikeRegex(string pattern) =>
            "^" + string.Concat(pattern.Select(c => c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString()))) + "$";

        /// <summary>
        /// As SQL compares: null when either side is NULL; numbers as numbers, dates as dates (a text that reads as one is
        /// taken as one), text without regard to case or trailing spaces.
        /// </summary>
        public static int? Compare(object a, object b)
        {
            (a, b) = (Normal(a), Normal(b));
            if (a == null || b == null) return null;
            if ((a is decimal || b is decimal) && Number(a) is { } x && Number(b) is { } y) return x.CompareTo(y);
            if ((a is DateTime || b is DateTime || (a is string && b is string)) && Date(a) is { } d1 && Date(b) is { } d2) return d1.CompareTo(d2);
            return string.Compare(Text(a).TrimEnd(), Text(b).TrimEnd(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
