using System.Collections.Generic;
using System.Drawing;
using CADImport;

/// <summary>
/// Builds DXF text for the tests from group codes and values separated by blanks ("~" stands for
/// a blank inside a value), loads it, and draws a CADImage into a picture to look at its pixels.
/// </summary>
static class Dxf
{
	public static string Text(string APairs)
	{
		return string.Join("\n", APairs.Split(new[] { ' ', '\n', '\r', '\t' }, System.StringSplitOptions.RemoveEmptyEntries)).Replace('~', ' ') + "\n";
	}

	public static string File(string APairs)
	{
		string Path = System.IO.Path.GetTempFileName();
		System.IO.File.WriteAllText(Path, Text(APairs));
		return Path;
	}

	public static CADConverter Load(string APairs)
	{
		CADConverter C = new CADConverter("");
		C.LoadFromString(Text(APairs));
		return C;
	}

	public static Bitmap Draw(CADImage AImg, int AWidth, int AHeight)
	{
		Bitmap Bmp = new Bitmap(AWidth, AHeight);
		using (Graphics G = Graphics.FromImage(Bmp))
		{
			G.Clear(Color.Black);
			AImg.Draw(G, new Rectangle(0, 0, AWidth, AHeight));
		}
		return Bmp;
	}

	public static List<Point> Pixels(Bitmap ABmp, Color AColor)
	{
		List<Point> Result = new List<Point>();
		for (int Y = 0; Y < ABmp.Height; Y++)
			for (int X = 0; X < ABmp.Width; X++)
				if (ABmp.GetPixel(X, Y).ToArgb() == AColor.ToArgb())
					Result.Add(new Point(X, Y));
		return Result;
	}
}
