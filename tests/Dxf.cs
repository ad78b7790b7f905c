using System.IO;

/// <summary>
/// Builds DXF text for the tests from group codes and values separated by blanks (values hold no
/// blanks), and writes it to a temporary file when a test loads through a path.
/// </summary>
static class Dxf
{
	public static string Text(string APairs)
	{
		return string.Join("\n", APairs.Split(new[] { ' ', '\n', '\r', '\t' }, System.StringSplitOptions.RemoveEmptyEntries)) + "\n";
	}

	public static string File(string APairs)
	{
		string Path = System.IO.Path.GetTempFileName();
		System.IO.File.WriteAllText(Path, Text(APairs));
		return Path;
	}
}
