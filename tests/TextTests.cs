using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using CADImport;
using Xunit;

// CADImage.gr, the Graphics that is drawn into, is static and set by every Draw: tests that draw
// must not run while another test draws.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TextTests
{
	// tests/data/text.dxf: TEXTs (turned, centred, right-top), a wrapping MTEXT with \P, a colour
	// and a fraction, an INSERT of OUTER (base 1,1; a 4 x 2 frame, an ATTDEF, TEXT and a by-block
	// INSERT of INNER) scaled 2 and turned 45 with an ATTRIB, a turned MTEXT and a DIMENSION.
	static readonly string Sample = Path.Combine(Path.GetDirectoryName(new Uri(typeof(TextTests).Assembly.CodeBase).LocalPath), "data", "text.dxf");

	const string Layers = "0 SECTION 2 TABLES 0 TABLE 2 LAYER 0 LAYER 2 0 70 0 62 7 0 LAYER 2 BLK 70 0 62 6 0 ENDTAB 0 ENDSEC ";

	static readonly Color Red = Color.FromArgb(255, 0, 0), Magenta = Color.FromArgb(255, 0, 255);

	static CADConverter LoadSample()
	{
		CADConverter C = new CADConverter("");
		C.LoadFromFile(Sample);
		return C;
	}

	static CADEntity Ent(CADConverter C, int I)
	{
		return (CADEntity)C.entities.entities[I];
	}

	static List<CADText> Pieces(CADEntity AMText)
	{
		return ((CADMText)AMText).block.entities.Cast<CADText>().ToList();
	}

	static void Near(double AExpected, double AActual)
	{
		Assert.Equal(AExpected, AActual, 0.005);
	}

	[Fact]
	public void TextStartsAtTheTopLeftOfItsStringForItsAlignmentAndRotation()
	{
		CADConverter C = LoadSample();
		CADText Turned = (CADText)Ent(C, 0), Centred = (CADText)Ent(C, 1), RightTop = (CADText)Ent(C, 2);
		// Baseline at (0,10), 30 degrees: the top is 1.27 heights up the turned Y axis.
		Near(-1.27 * 0.5, Turned.startPoint.X);
		Near(10 + 1.27 * Math.Cos(Math.PI / 6), Turned.startPoint.Y);
		Near(20, (Centred.Box.left + Centred.Box.right) / 2);
		Near(Centred.Box.left, Centred.startPoint.X);
		Near(Centred.Box.top, Centred.startPoint.Y);
		Near(30, RightTop.Box.right);
		Near(6.27, RightTop.Box.top);
		Assert.Equal("arial", Centred.fontName);
		Assert.True(Centred.winFont);
	}

	[Fact]
	public void MTextBreaksParagraphsWrapsAtItsWidthAndStacksFractions()
	{
		CADConverter C = LoadSample();
		List<CADText> P = Pieces(Ent(C, 3));
		Assert.Equal("First paragraph that wraps at its widthRed and a fraction 12 end", string.Concat(P.Select(T => T.text)));
		Assert.All(P, T => Assert.True(T.insideMText && T.converter == C));
		// The first paragraph: three lines, each inside the width of 12.
		Assert.All(P.Take(3), T => Assert.True(T.point1.X == 0 && T.Box.right <= 12));
		Assert.True(P[0].point1.Y > P[1].point1.Y && P[1].point1.Y > P[2].point1.Y);
		CADText Colour = P[3], Num = P[5], Den = P[6];
		Assert.True(Colour.point1.X == 0 && Colour.point1.Y < P[2].Box.bottom);
		Assert.Equal(CADConverter.IntToColor(1), Colour.color);
		Assert.Equal(CADConst.clByLayer, P[4].color);
		Assert.Equal(CADTextPos.csFraction, Num.textParse.textPos);
		Assert.True(Num.underline);
		Near(Num.point1.X, Den.point1.X);
		Near(Den.point1.Y + 1.6, Num.point1.Y);
		Near(Den.Box.right, P[7].point1.X);
		// Attached top left at the insertion point (0,0); the capitals start 0.27 below the top.
		Near(0, Ent(C, 3).Box.left);
		Near(0.27, Ent(C, 3).Box.top);
	}

	[Fact]
	public void InsertPlacesItsBlockByBasePointScaleAndRotationAndKeepsItsAttributes()
	{
		CADInsert I = (CADInsert)Ent(LoadSample(), 4);
		Assert.Equal("OUTER", I.block.name);
		SFPoint Base = I.matrix.PtXMat(new SFPoint(1, 1, 0)), Corner = I.matrix.PtXMat(new SFPoint(5, 1, 0));
		Near(20, Base.X);
		Near(-6, Base.Y);
		Near(20 + 8 * Math.Sqrt(0.5), Corner.X);
		Near(-6 + 8 * Math.Sqrt(0.5), Corner.Y);
		CADAttrib A = (CADAttrib)Assert.Single(I.entities);
		Assert.Equal("Valve 7", A.text);
		// The frame's corners turned about (20,-6), with the attribute.
		Near(20 - 4 * Math.Sqrt(0.5), I.Box.left);
		Near(-6, I.Box.bottom);
		Near(-6 + 12 * Math.Sqrt(0.5), I.Box.top);
		Near(Math.Max(20 + 8 * Math.Sqrt(0.5), A.Box.right), I.Box.right);
	}

	[Fact]
	public void DimensionDrawsItsBlockAsItIsOnItsOwnLayer()
	{
		CADInsert D = (CADInsert)Ent(LoadSample(), 6);
		Assert.IsType<CADDimension>(D);
		Assert.Equal("*D1", D.block.name);
		SFPoint P = D.matrix.PtXMat(new SFPoint(0, -13, 0));
		Assert.Equal(new[] { 0f, -13f }, new[] { P.X, P.Y });
		Assert.Equal(D.block.Box, D.Box);
		Assert.Equal("DIM", CADConst.EntLayer((CADEntity)D.block.entities[0], D).name);
	}

	[Fact]
	public void DrawingShowsTextsBlocksAndDimensionInTheirColours()
	{
		CADImage Img = new CADImage();
		Img.Load(Sample);
		Bitmap Bmp = Dxf.Draw(Img, 600, 600);
		// TXT green, BLK magenta (the frame on layer 0), the nested by-block cross and "Red" red,
		// DIM blue, the ATTRIB on layer 0 white.
		foreach (Color K in new[] { Color.FromArgb(0, 255, 0), Magenta, Red, Color.FromArgb(0, 0, 255), Color.White })
			Assert.NotEmpty(Dxf.Pixels(Bmp, K));
	}

	[Fact]
	public void TurnedTextIsDrawnAtItsPlace()
	{
		CADImage Img = new CADImage();
		Img.Load(Dxf.File("0 SECTION 2 ENTITIES 0 TEXT 8 0 62 1 10 100 20 50 40 5 1 Turned 50 30 0 ENDSEC 0 EOF"));
		List<Point> P = Dxf.Pixels(Dxf.Draw(Img, 200, 200), Red);
		// The text's box fills the picture, so the text lies about its middle.
		Assert.InRange(P.Average(Q => Q.X), 60, 140);
		Assert.InRange(P.Average(Q => Q.Y), 60, 140);
	}

	[Fact]
	public void NestedInsertsResolveByBlockColourAndLayerZeroThroughTheirOwners()
	{
		// INNER: a by-block line. OUTER: a by-layer line on layer 0 and a by-block INNER. OUTER is
		// inserted red on the left and by layer on the right, both on the magenta layer BLK.
		CADImage Img = new CADImage();
		Img.Load(Dxf.File(Layers + @"0 SECTION 2 BLOCKS
			0 BLOCK 8 0 2 INNER 70 0 10 0 20 0 30 0 0 LINE 8 0 62 0 10 0 20 0 11 0 21 10 0 ENDBLK
			0 BLOCK 8 0 2 OUTER 70 0 10 0 20 0 30 0 0 LINE 8 0 10 0 20 0 11 10 21 0
			0 INSERT 8 0 62 0 2 INNER 10 5 20 0 0 ENDBLK 0 ENDSEC
			0 SECTION 2 ENTITIES 0 INSERT 8 BLK 62 1 2 OUTER 10 0 20 0 0 INSERT 8 BLK 2 OUTER 10 20 20 0 0 ENDSEC 0 EOF"));
		Bitmap Bmp = Dxf.Draw(Img, 300, 300);
		List<Point> R = Dxf.Pixels(Bmp, Red), M = Dxf.Pixels(Bmp, Magenta);
		Assert.NotEmpty(R);
		Assert.All(R, Q => Assert.True(Q.X < 150));
		Assert.Contains(M, Q => Q.X < 150);
		// The right INNER's line (x = 25) takes BLK's magenta through its by-layer owner.
		Assert.Contains(M, Q => Q.X > 240 && Q.X < 260 && Q.Y < 190);
		Assert.Empty(Dxf.Pixels(Bmp, Color.White));
	}

	[Fact]
	public void AttributesReadTheirFlagsAndDefinitionsStayOutOfInserts()
	{
		CADConverter C = Dxf.Load(@"0 SECTION 2 BLOCKS 0 BLOCK 8 0 2 B 70 2 10 0 20 0 30 0
			0 ATTDEF 8 0 10 0 20 0 40 1 1 Default 3 Prompt 2 TAG 70 0 73 2 74 3 0 ENDBLK 0 ENDSEC
			0 SECTION 2 ENTITIES 0 INSERT 8 0 66 1 2 B 10 0 20 0
			0 ATTRIB 8 0 10 0 20 0 40 1 1 Hidden 2 TAG 70 1 0 ATTRIB 8 0 10 0 20 0 40 1 1 Shown 2 T2 70 0
			0 LINE 8 0 10 0 20 0 11 1 21 1 0 ENDSEC 0 EOF");
		// No SEQEND: the LINE closes the insert and goes to the section.
		Assert.Equal(2, C.entities.Count);
		CADInsert I = (CADInsert)Ent(C, 0);
		CADAttdef D = (CADAttdef)I.block.entities[0];
		Assert.Equal("TAG", D.text);
		Assert.Equal(TVAlign.csVATop, D.vAlign);
		Assert.False(((CADAttrib)I.entities[0]).visibility);
		Assert.True(((CADAttrib)I.entities[1]).visibility);
		List<string> Walked = new List<string>();
		C.Iterate(delegate (CADEntity E)
		{
			Walked.Add(E is CADText ? ((CADText)E).text : E.EntName());
			if (E is CADInsert)
				((CADInsert)E).enters = true;
		});
		Assert.Equal(new[] { "CADInsert", "Hidden", "Shown", "CADLine" }, Walked);
		Assert.Null(C.fParams.insert);
	}

	[Fact]
	public void TextCodesAreParsedButPlainBackslashesKept()
	{
		CADConverter C = Dxf.Load(@"0 SECTION 2 ENTITIES 0 TEXT 8 0 10 0 20 0 40 1 1 %%uValve%%d
			0 TEXT 8 0 10 0 20 0 40 1 1 C:\temp 0 ENDSEC 0 EOF");
		CADText Codes = (CADText)Ent(C, 0), Plain = (CADText)Ent(C, 1);
		Assert.Equal("Valve°", Codes.text);
		Assert.True(Codes.underline);
		Assert.Equal(@"C:\temp", Plain.text);
		Assert.False(Plain.underline);
	}

	[Fact]
	public void FractionsSplitAtTheSlashAndCaretsMakeSuperAndSubscripts()
	{
		CADConverter C = Dxf.Load(@"0 SECTION 2 ENTITIES 0 MTEXT 8 0 10 0 20 0 40 1 71 1
			1 x~\S12/345;\S2^;\S^2; 0 MTEXT 8 0 10 0 20 0 40 1 71 1 1 x{\H0.7x;\S1/2;}y 0 ENDSEC 0 EOF");
		List<CADText> P = Pieces(Ent(C, 0));
		// A stacked fraction in braces: the text after the braces is back at the height before them.
		CADText Y = Pieces(Ent(C, 1)).Last();
		Assert.Equal("y", Y.text);
		Assert.Equal(1f, Y.height);
		Assert.False(Y.underline);
		Assert.Equal(new[] { "x ", "12", "345", "2", "2" }, P.Select(T => T.text));
		Assert.Equal(new[] { CADTextPos.csNone, CADTextPos.csFraction, CADTextPos.csNone, CADTextPos.csHiWord, CADTextPos.csLowWord },
			P.Select(T => T.textParse.textPos).ToArray());
		Assert.Equal(new[] { false, true, false, false, false }, P.Select(T => T.underline));
		Near(P[1].point1.X, P[2].point1.X);
		Assert.True(P[1].point1.Y > P[2].point1.Y);
		Assert.True(P[3].point1.Y > P[0].point1.Y && P[4].point1.Y < P[0].point1.Y);
	}

	[Fact]
	public void WrappingKeepsEveryWordOnce()
	{
		// Width 7: "bb" (1.7 units) does not fit after "aaaaaaa " (6.2), so "bb cc" moves to a
		// line of its own, where it fits whole. The paragraph after wraps word by word.
		CADConverter C = Dxf.Load(@"0 SECTION 2 ENTITIES 0 MTEXT 8 0 10 0 20 0 40 1 41 7 71 1
			1 {\C1;aaaaaaa~}bb~cc\Pone~two~three~four~five~six~seven 0 ENDSEC 0 EOF");
		List<CADText> P = Pieces(Ent(C, 0));
		Assert.Equal("aaaaaaa bb cc one two three four five six seven", string.Join(" ", P.Select(T => T.text.Trim())));
		Assert.Equal("bb cc", P[1].text);
		Assert.All(P, T => Assert.True(T.point1.X == 0 && T.Box.right <= 7));
		for (int I = 1; I < P.Count; I++)
			Assert.True(P[I].point1.Y < P[I - 1].point1.Y);
	}

	[Fact]
	public void InsertFindsBlocksDefinedLaterAndKeepsABlockGivenInCode()
	{
		CADConverter C = Dxf.Load(@"0 SECTION 2 BLOCKS 0 BLOCK 8 0 2 A 70 0 10 0 20 0 30 0 0 INSERT 8 0 2 B 10 10 20 0 0 ENDBLK
			0 BLOCK 8 0 2 B 70 0 10 1 20 1 30 0 0 LINE 8 0 10 1 20 1 11 2 21 1 0 ENDBLK 0 ENDSEC
			0 SECTION 2 ENTITIES 0 INSERT 8 0 2 A 10 0 20 0 0 MTEXT 8 0 10 0 20 0 40 1 41 5 42 9 43 9 11 1 21 1 31 0 1 M
			0 ENDSEC 0 EOF");
		CADInsert A = (CADInsert)Ent(C, 0);
		Assert.Equal(new[] { 10f, 11f }, new[] { A.Box.left, A.Box.right });
		CADMText M = (CADMText)Ent(C, 1);
		Assert.Equal(45f, M.angle);
		Assert.Equal(5f, M.rectWidth);
		Assert.Equal(new SFPoint(1, 1, 1), M.scale);
		CADInsert I = new CADInsert();
		I.block = (CADBlock)C.blocks.entities[1];
		I.point = new SFPoint(5, 5, 0);
		I.scale = new SFPoint(2, 2, 2);
		I.angle = 90;
		I.Loaded(C);
		SFPoint P = I.matrix.PtXMat(new SFPoint(2, 1, 0));
		Assert.Same(C.blocks.entities[1], I.block);
		Near(5, P.X);
		Near(7, P.Y);
		Assert.Equal("0", I.layer.name);
	}

	[Fact]
	public void MTextPiecesStartWhereTheStringBeforeThemEndsWithItsSpaces()
	{
		// Loaded as a caller does, with nothing drawn before: "red" is a piece of its own.
		CADImage.gr = null;
		CADImage Img = new CADImage();
		Img.Load(Dxf.File(@"0 SECTION 2 ENTITIES 0 MTEXT 8 0 10 0 20 0 40 1.5 41 18 71 1
			1 First~line\PSecond~{\C1;red}~line 0 ENDSEC 0 EOF"));
		Bitmap Bmp = Dxf.Draw(Img, 800, 600);
		List<Point> R = Dxf.Pixels(Bmp, Red);
		int Left = R.Min(Q => Q.X), Right = R.Max(Q => Q.X), Top = R.Min(Q => Q.Y), Bottom = R.Max(Q => Q.Y);
		// A blank (a third of the height of "red" and more) on either side of "red" in its line.
		int Blank = (Bottom - Top) / 3;
		Assert.DoesNotContain(Dxf.Pixels(Bmp, Color.White), Q => Q.Y >= Top && Q.Y <= Bottom && Q.X > Left - Blank && Q.X < Right + Blank);
	}

	[Fact]
	public void SmallTextIsMeasuredInProportionToLargeText()
	{
		CADConverter C = Dxf.Load("0 SECTION 2 ENTITIES 0 TEXT 8 0 10 0 20 0 40 0.5 1 Measured 0 TEXT 8 0 10 0 20 0 40 50 1 Measured 0 ENDSEC 0 EOF");
		FRect Small = Ent(C, 0).Box, Large = Ent(C, 1).Box;
		Assert.InRange((Large.right - Large.left) / (Small.right - Small.left), 98, 102);
	}

	[Fact]
	public void CodesAndCharactersAreReadUpToTheEndOfTheText()
	{
		string[] Texts = { @"\pi1,l2,t3;a", @"\pt4,8,12;b", @"\pl3,t5,10;c", @"a\pl3,t5", @"a\fArial", @"a\S1/2", @"a\U+00D8b", "a^", @"a\",
			@"w{\C1;x~\C3;y\C5;z}v", @"w{\C1;xy~\C3;y\C5;z}v" };
		CADConverter C = Dxf.Load("0 SECTION 2 ENTITIES " + string.Concat(Texts.Select(T => "0 MTEXT 8 0 10 0 20 0 40 1 71 1 1 " + T + " ")) + "0 ENDSEC 0 EOF");
		List<CADText>[] P = Enumerable.Range(0, Texts.Length).Select(I => Pieces(Ent(C, I))).ToArray();
		Assert.Equal(new[] { "a", "b", "c", "a", "a", @"a\S1/2", "aØb", "a^", @"a\" }, P.Take(9).Select(L => string.Concat(L.Select(T => T.text))));
		// Indents and tab stops: the first value of each list.
		TextParse A = P[0][0].textParse, B = P[1][0].textParse, L3 = P[2][0].textParse;
		Assert.All(new[] { A.paramPI - 1, A.paramPL - 2, A.paramPT - 3, B.paramPT - 4, L3.paramPL - 3, L3.paramPT - 5 }, D => Near(0, D));
		// A piece of one letter and a blank counts as a text as one of two letters does.
		Assert.Equal(P[10].Last().color, P[9].Last().color);
	}
}
