using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

public static class Extensions
{
	/// <summary>
	/// One @ with a name before it and a dotted domain after it, no spaces.
	/// </summary>
	public static bool IsEmail(string email)
	{
		return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
	}

	/// <summary>
	/// Bytes of all files below the folder.
	/// </summary>
	public static long DirectorySize(DirectoryInfo directory)
	{
		return directory.GetFiles("*", SearchOption.AllDirectories).Sum(file => file.Length);
	}

	public static bool IsNullOrEmpty(this string value)
	{
		return string.IsNullOrEmpty(value);
	}
}
