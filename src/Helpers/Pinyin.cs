/*
 * Each character above ASCII is encoded with code page 936, and its two bytes are read as one
 * big-endian number. That number is placed between consecutive entries of starts to pick the
 * initial.
 */
using System.Text;

/// <summary>
/// Pinyin initials of Chinese text, from the characters' GB2312 codes (the common characters are ordered by
/// pinyin there).
/// </summary>
public static class Pinyin
{
    private static readonly int[] starts = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896,
        50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
    private const string letters = "ABCDEFGHJKLMNOPQRSTWXYZ";

    public static string GetFirst(string text)
    {
        Encoding gb = Encoding.GetEncoding(936);
        StringBuilder sb = new StringBuilder();
        foreach (char c in text ?? "")
        {
            // ASCII letters and digits are kept upper-cased; other ASCII characters are dropped.
            if (c < 128)
            {
                if (char.IsLetterOrDigit(c))
                {
                    sb.Append(char.ToUpper(c));
                }
                continue;
            }
            byte[] b = gb.GetBytes(c.ToString());
            if (b.Length != 2)
            {
                continue;
            }
            int code = b[0] * 256 + b[1];
            // letters is one shorter than starts, so starts[i + 1] stays in range; a code outside
            // every range adds nothing.
            for (int i = 0; i < letters.Length; i++)
            {
                if (code >= starts[i] && code < starts[i + 1])
                {
                    sb.Append(letters[i]);
                    break;
                }
            }
        }
        return sb.ToString();
    }
}
