// Stand-in for the System.Management (WMI) assembly, backed by the plain-text machine files
// described in the README. This file parses the small part of WQL the stand-in answers:
// SELECT * FROM <Class> [WHERE <Prop> = <value> [AND <Prop> = <value>]...]

using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace System.Management
{
    internal sealed class WqlQuery
    {
        private readonly List<KeyValuePair<string, string>> conditions = new List<KeyValuePair<string, string>>();

        private WqlQuery(string className)
        {
            ClassName = className;
        }

        internal string ClassName { get; }

        /// <summary>True when every condition's property is held and renders to the wanted value (case-insensitively).</summary>
        internal bool Matches(ManagementBaseObject instance)
        {
            foreach (KeyValuePair<string, string> condition in conditions)
            {
                object value;
                if (!instance.TryGetValue(condition.Key, out value)
                    || !string.Equals(Machine.Render(value), condition.Value, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        internal static WqlQuery Parse(string text)
        {
            List<Token> tokens = Tokenize(text ?? string.Empty);
            int pos = 0;
            ExpectWord(tokens, ref pos, "SELECT");
            ExpectWord(tokens, ref pos, "*");
            ExpectWord(tokens, ref pos, "FROM");
            var query = new WqlQuery(Word(tokens, ref pos));
            if (pos == tokens.Count)
            {
                return query;
            }
            ExpectWord(tokens, ref pos, "WHERE");
            while (true)
            {
                string property = Word(tokens, ref pos);
                ExpectWord(tokens, ref pos, "=");
                if (pos >= tokens.Count)
                {
                    throw Invalid();
                }
                Token value = tokens[pos++];
                if (!value.Quoted && !IsBareValue(value.Text))
                {
                    throw Invalid();
                }
                query.conditions.Add(new KeyValuePair<string, string>(property, value.Text));
                if (pos == tokens.Count)
                {
                    return query;
                }
                ExpectWord(tokens, ref pos, "AND");
            }
        }

        private static bool IsBareValue(string text)
        {
            double number;
            return string.Equals(text, "true", StringComparison.OrdinalIgnoreCase)
                || string.Equals(text, "false", StringComparison.OrdinalIgnoreCase)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        private static string Word(List<Token> tokens, ref int pos)
        {
            if (pos >= tokens.Count || tokens[pos].Quoted || tokens[pos].Text == "=" || tokens[pos].Text == "*")
            {
                throw Invalid();
            }
            return tokens[pos++].Text;
        }

        private static void ExpectWord(List<Token> tokens, ref int pos, string word)
        {
            if (pos >= tokens.Count || tokens[pos].Quoted
                || !string.Equals(tokens[pos].Text, word, StringComparison.OrdinalIgnoreCase))
            {
                throw Invalid();
            }
            pos++;
        }

        /// <summary>Splits into words, "=", "*" and single-quoted strings ('' inside is one quote).</summary>
        private static List<Token> Tokenize(string text)
        {
            var tokens = new List<Token>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '=' || c == '*')
                {
                    tokens.Add(new Token(c.ToString(), false));
                    i++;
                }
                else if (c == '\'')
                {
                    var value = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= text.Length)
                        {
                            throw Invalid();
                        }
                        if (text[i] == '\'')
                        {
                            if (i + 1 < text.Length && text[i + 1] == '\'')
                            {
                                value.Append('\'');
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        value.Append(text[i]);
                        i++;
                    }
                    tokens.Add(new Token(value.ToString(), true));
                }
                else
                {
                    int start = i;
                    while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '=' && text[i] != '*' && text[i] != '\'')
                    {
                        i++;
                    }
                    tokens.Add(new Token(text.Substring(start, i - start), false));
                }
            }
            return tokens;
        }

        private static ManagementException Invalid()
        {
            return new ManagementException("Invalid query");
        }

        private struct Token
        {
            internal Token(string text, bool quoted)
            {
                Text = text;
                Quoted = quoted;
            }

            internal string Text { get; }

            internal bool Quoted { get; }
        }
    }
}
