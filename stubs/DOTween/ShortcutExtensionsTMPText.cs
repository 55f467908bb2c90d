// Stand-in for DOTween Pro's TextMesh Pro shortcuts DG.Tweening.ShortcutExtensionsTMPText (the library is not here):
// DOCounter and DOText on a TMP_Text, as the game calls them.
using System;
using System.Globalization;
using System.Text;
using TMPro;

namespace DG.Tweening
{
    public static class ShortcutExtensionsTMPText
    {
        // Counts from fromValue to endValue, writing the number (with thousands separators by default) each frame.
        public static Tweener DOCounter(this TMP_Text target, int fromValue, int endValue, float duration, bool addThousandsSeparator = true)
        {
            return new Tweener(duration, target, () => t =>
            {
                int v = (int)Math.Round(fromValue + (endValue - fromValue) * (double)t);
                target.text = addThousandsSeparator ? v.ToString("N0", CultureInfo.InvariantCulture) : v.ToString();
            });
        }

        // Writes endValue over the current text one character at a time; rich-text tags count as no characters and
        // are written whole.
        public static Tweener DOText(this TMP_Text target, string endValue, float duration)
        {
            endValue ??= "";
            return new Tweener(duration, target, () =>
            {
                string start = target.text ?? "";
                int visible = VisibleLength(endValue);
                return t =>
                {
                    if (t >= 1f) { target.text = endValue; return; }
                    int n = (int)Math.Round(visible * Math.Max(0f, t));
                    target.text = VisiblePrefix(endValue, n) + (start.Length > n ? start.Substring(n) : "");
                };
            });
        }

        static int VisibleLength(string s)
        {
            int count = 0;
            for (int i = 0; i < s.Length; i++)
            {
                int close = s[i] == '<' ? s.IndexOf('>', i) : -1;
                if (close > i) { i = close; continue; }
                count++;
            }
            return count;
        }

        static string VisiblePrefix(string s, int visible)
        {
            var sb = new StringBuilder();
            int count = 0;
            for (int i = 0; i < s.Length && count < visible; i++)
            {
                int close = s[i] == '<' ? s.IndexOf('>', i) : -1;
                if (close > i) { sb.Append(s, i, close - i + 1); i = close; continue; }
                sb.Append(s[i]);
                count++;
            }
            return sb.ToString();
        }
    }
}
