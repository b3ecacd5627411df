using System;
using System.Linq;

namespace PridaRo.Utils;

/// <summary>
/// Preserves argument and path boundaries using the Windows command-line parser.
/// </summary>
internal static class LaunchArguments
{
	[System.Runtime.InteropServices.DllImport("shell32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
	private static extern nint CommandLineToArgvW(string commandLine, out int argumentCount);

	[System.Runtime.InteropServices.DllImport("kernel32.dll")]
	private static extern nint LocalFree(nint memory);

	/// <summary>
	/// An empty string or a parser failure yields no arguments. The native array is always released
	/// with LocalFree.
	/// </summary>
	internal static string[] Parse(string arguments)
	{
		if (string.IsNullOrWhiteSpace(arguments)) return Array.Empty<string>();
		nint parsed = CommandLineToArgvW(arguments, out int count);
		if (parsed == nint.Zero) return Array.Empty<string>();
		try
		{
			// The native result is an array of count pointers to UTF-16 strings.
			string[] items = Enumerable.Range(0, count)
				.Select(index => System.Runtime.InteropServices.Marshal.PtrToStringUni(
					System.Runtime.InteropServices.Marshal.ReadIntPtr(parsed, index * nint.Size)))
				.ToArray();
			// Drop the executable path when the parsed line starts with it.
			return items.Length > 0 && string.Equals(items[0], Environment.ProcessPath, StringComparison.OrdinalIgnoreCase)
				? items.Skip(1).ToArray()
				: items;
		}
		finally
		{
			LocalFree(parsed);
		}
	}
}

