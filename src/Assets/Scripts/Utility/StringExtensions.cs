using System.Text;

public static class StringExtensions
{
	/// <summary>
	/// Turns the escape sequences written in text files (\n, \r, \t, \", \\) into the characters
	/// they stand for. Any other backslash is kept as written.
	/// </summary>
	public static string InterpretEscapeStrings(this string s)
	{
		if (s == null || s.IndexOf('\\') < 0)
		{
			return s;
		}

		StringBuilder result = new StringBuilder(s.Length);
		for (int i = 0; i < s.Length; ++i)
		{
			char c = s[i];
			if (c == '\\' && i + 1 < s.Length)
			{
				char escaped;
				switch (s[i + 1])
				{
					case 'n': escaped = '\n'; break;
					case 'r': escaped = '\r'; break;
					case 't': escaped = '\t'; break;
					case '"': escaped = '"'; break;
					case '\\': escaped = '\\'; break;
					default: escaped = '\0'; break;
				}

				if (escaped != '\0')
				{
					result.Append(escaped);
					++i;
					continue;
				}
			}
			result.Append(c);
		}
		return result.ToString();
	}
}
