/*
 * Loads a small DXF of three lines into a CADImage, draws it into 200 x 200 bitmaps through
 * Dxf.Draw, and checks which pixel rows hold each colour. Each test loads a fresh image from a
 * temporary file, so draw modes, layouts, rotations and line weights set in one test do not reach
 * another. The tests cover placement with Y up, black and gray modes, switching to paper space,
 * rotation and its reset, saving to a file and to a stream, colour line weights, natively drawn
 * elliptic arcs and progress events while loading.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using CADImport;
using Xunit;

public class ImageTests
{
	// A red line at y = 0, a green one at y = 10 and a line in paper space.
	const string Drawing = @"0 SECTION 2 TABLES 0 TABLE 2 LAYER 0 LAYER 2 RED 70 0 62 1 0 ENDTAB 0 ENDSEC
		0 SECTION 2 ENTITIES
		0 LINE 8 RED 10 0 20 0 11 10 21 0
		0 LINE 8 0 62 3 10 0 20 10 11 10 21 10
		0 LINE 8 0 67 1 10 0 20 0 11 4 21 0
		0 ENDSEC 0 EOF";

	/// <summary>
	/// The red line gets colour 1 through its layer RED, while the green one sets colour 3 itself
	/// on layer 0.
	/// </summary>
	static readonly Color Red = Color.FromArgb(255, 0, 0), Green = Color.FromArgb(0, 255, 0);

	static CADImage Load()
	{
		CADImage Img = new CADImage();
		Img.Load(Dxf.File(Drawing));
		return Img;
	}

	/// <summary>
	/// The rows of the picture that hold a pixel of the colour.
	/// </summary>
	static List<int> Rows(Bitmap ABmp, Color AColor)
	{
		// Rows are made distinct, so the count gives the thickness of a level line in pixels
		// rather than its length.
		return Dxf.Pixels(ABmp, AColor).Select(P => P.Y).Distinct().ToList();
	}

	static Bitmap Draw(CADImage AImg)
	{
		return Dxf.Draw(AImg, 200, 200);
	}

	[Fact]
	public void DrawsEachEntityInItsPlaceAndColourWithYUp()
	{
		Bitmap Bmp = Draw(Load());
		// The drawing spans 0 to 10 in Y and fills the picture, so y = 0 lands in the bottom rows
		// and y = 10 in the top rows.
		Assert.All(Rows(Bmp, Red), Y => Assert.True(Y > 190));
		Assert.All(Rows(Bmp, Green), Y => Assert.True(Y < 10));
		Assert.NotEmpty(Rows(Bmp, Red));
		Assert.NotEmpty(Rows(Bmp, Green));
	}

	[Fact]
	public void BlackAndGrayModesRecolourTheEntities()
	{
		CADImage Img = Load();
		Img.DrawMode = CADDrawMode.dmBlack;
		Bitmap Bmp = Draw(Img);
		Assert.Empty(Rows(Bmp, Red));
		// Both model space lines take the default colour, one row each, and the paper space line
		// is not drawn.
		Assert.Equal(2, Rows(Bmp, Img.DefaultColor).Count);
		Img.DrawMode = CADDrawMode.dmGray;
		Assert.Equal(2, Rows(Draw(Img), Color.Gray).Count);
	}

	[Fact]
	public void LayoutSwitchDrawsPaperSpace()
	{
		CADImage Img = Load();
		Img.CurrentLayout = Img.GetLayout(1);
		Bitmap Bmp = Draw(Img);
		Assert.Empty(Rows(Bmp, Red));
		Assert.Single(Rows(Bmp, Img.DefaultColor));
		// Paper space holds only the line from 0 to 4, so the middle of the picture is at x = 2.
		Assert.Equal(2f, Img.GetCADCoords(0.5f, 0.5f).X);
	}

	[Fact]
	public void RotationShowsTheDrawingEdgeOnAndRotDefaultBringsThePlanBack()
	{
		CADImage Img = Load();
		SFPoint Centre = Img.GetCADCoords(0.5f, 0.5f);
		Assert.Equal(new[] { 5f, 5f }, new[] { Centre.X, Centre.Y });
		Img.Rotate(Axes.axisX, 90);
		Bitmap Bmp = Draw(Img);
		// Both lines lie at z = 0, so seen edge on they fall onto the same single row.
		Assert.Single(Rows(Bmp, Red).Union(Rows(Bmp, Green)));
		Img.RotDefault();
		Bmp = Draw(Img);
		Assert.True(Rows(Bmp, Red)[0] > Rows(Bmp, Green)[0]);
	}

	[Fact]
	public void SaveToFileAndSaveToStreamGiveTheSamePicture()
	{
		CADImage Img = Load();
		Img.clientRect = new FRect(0, 0, 120, 80);
		string Path = System.IO.Path.GetTempFileName();
		Img.SaveToFile(Path, ImageFormat.Png);
		MemoryStream S = new MemoryStream();
		Img.SaveToStream(S, ImageFormat.Png);
		Bitmap FromFile = new Bitmap(Path), FromStream = new Bitmap(S);
		Assert.Equal(new Size(120, 80), FromFile.Size);
		Assert.NotEmpty(Rows(FromFile, Red));
		for (int Y = 0; Y < 80; Y++)
			for (int X = 0; X < 120; X++)
				Assert.Equal(FromFile.GetPixel(X, Y), FromStream.GetPixel(X, Y));
	}

	[Fact]
	public void ColourLineWeightsWidenOnlyTheirColourOnceAndNativeArcsRunToTheirEnds()
	{
		CADImage Img = Load();
		Img.lineScaled = true;
		Img.lineWeightScale = 2;
		// 288 at 96 dpi is 3 pixels, twice that for the scale; green's entry leaves red's alone.
		Img.ColorToLineWeight.Add("1=288");
		Img.ColorToLineWeight.Add("3=96");
		Bitmap Bmp = Draw(Img);
		Assert.InRange(Rows(Bmp, Red).Count, 5, 7);
		Assert.InRange(Rows(Bmp, Green).Count, 1, 3);
		// The upper half of an ellipse about (50,50), drawn natively, reaches the red line at y = 50.
		Img = new CADImage();
		Img.Load(Dxf.File(@"0 SECTION 2 ENTITIES 0 ELLIPSE 8 0 62 4 10 50 20 50 30 0 11 20 21 0 31 0 40 0.5 41 0 42 3.14159265
			0 LINE 8 0 62 1 10 30 20 50 11 70 21 50 0 ENDSEC 0 EOF"));
		Img.useWinEllipse = true;
		Bmp = Draw(Img);
		int Line = Rows(Bmp, Red)[0];
		List<Point> Arc = Dxf.Pixels(Bmp, Color.FromArgb(0, 255, 255));
		Assert.Contains(Arc, Q => Q.X < 100 && Q.Y >= Line - 2);
		Assert.Contains(Arc, Q => Q.X > 100 && Q.Y >= Line - 2);
	}

	[Fact]
	public void ProgressSubscriberIsCalledWhileLoading()
	{
		CADImage Img = new CADImage();
		List<object> Stages = new List<object>();
		Img.ProgressEvent += delegate (object Stage) { Stages.Add(Stage); };
		Img.Load(Dxf.File(Drawing));
		Assert.Equal(ProgressStage.psStarting, Stages[0]);
		Assert.Contains((object)ProgressStage.psRunning, Stages);
		Assert.Equal(ProgressStage.psEnding, Stages[Stages.Count - 1]);
	}
}
