using UnityEngine;
using System.Text.RegularExpressions;

public static class Validation
{
	/// <summary>
	/// Do regular expression validation with options
	/// </summary>
	/// <param name="pattern">The regular expression</param>
	/// <param name="stringToTest">String-to-test.</param>
	/// <param name="options">options to modify regular expression</param>
	/// <returns>True or False</returns>
	public static bool _RegexValidation(string pattern, string stringToTest, RegexOptions options )
	{
		// A new Regex is compiled on every call.
		Regex regex = new Regex(pattern, options );
		Match match = regex.Match(stringToTest);
		return match.Success;
	}

	/// <summary>
	/// Do case-insensitive regular expression validation
	/// </summary>
	/// <param name="pattern">The regular expression</param>
	/// <param name="stringToTest">String-to-test.</param>
	/// <returns>True or False</returns>
	public static bool _RegexIgnoreCase(string pattern, string stringToTest)
	{
		return _RegexValidation(pattern, stringToTest, RegexOptions.IgnoreCase );
	}

	/// <summary>
	/// Case-insensitive check: local part is a quoted string or dot-atom with no leading, trailing
	/// or doubled dots; domain needs at least one dot and an alphabetic final label.
	/// </summary>
	public static bool _EmailFormat(string stringToTest) {
		string pattern = @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)+)(?<!\.)@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";
		return _RegexIgnoreCase(pattern, stringToTest);
	}
}
