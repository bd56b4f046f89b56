using System.Text.RegularExpressions;

// 인증서 이름 매칭: '*' 는 임의의 문자열, 대소문자 무시
public class Wildcard
{
	Regex _regex;

	public Wildcard(string pattern)
	{
		// Escape first, then turn only the escaped '*' into '.*', and anchor both ends so the
		// whole name must match, e.g. "*.com" becomes "^.*\.com$".
		_regex = new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);
	}

	public bool IsMatch(string text)
	{
		return _regex.IsMatch(text);
	}
}
