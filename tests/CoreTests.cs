/*
 * xUnit tests of the converter. DXF is written in the constants as space-separated group code and
 * value pairs and loaded through Dxf.Load, or through LoadFromString after Dxf.Text. The tests
 * check tables, blocks, entity grouping, extents, import-mode iteration with clipping, fallbacks
 * when tables are missing, colour numbers, matrix order, and refusal of text that is not DXF.
 */
using System.Collections;
using System.Drawing;
using System.IO;
using CADImport;
using Xunit;

public class CoreTests
{
	/// <summary>
	/// Header, classes and tables shared by the drawings: an active VPORT with 51 set to 30, a
	/// DASHED line type with pattern 0.6, -0.4, and layers 0, RED (handle 2A, colour 1, DASHED) and
	/// FROZEN with flag 70 set to 1.
	/// </summary>
	const string Tables = @"0 SECTION 2 HEADER 9 $ACADVER 1 AC1015 9 $EXTMIN 10 -99 20 -99 0 ENDSEC
		0 SECTION 2 CLASSES 0 CLASS 1 ACDBDICTIONARYWDFLT 0 ENDSEC
		0 SECTION 2 TABLES
		0 TABLE 2 VPORT 0 VPORT 2 *ACTIVE 16 0 26 0 36 1 51 30 0 ENDTAB
		0 TABLE 2 LTYPE 0 LTYPE 2 DASHED 70 0 73 2 40 1 49 0.6 49 -0.4 0 ENDTAB
		0 TABLE 2 LAYER 0 LAYER 2 0 70 0 62 7 6 CONTINUOUS
		0 LAYER 2 RED 5 2A 70 0 62 1 6 DASHED 0 LAYER 2 FROZEN 70 1 62 3 0 ENDTAB
		0 ENDSEC";

	/// <summary>
	/// Adds a block B with one line; four model entities (one line per layer and a closed polyline
	/// with a 0.5 bulge on its second vertex); a paper-space line with 67 set to 1; and a LINE
	/// inside OBJECTS.
	/// </summary>
	const string Drawing = Tables + @"
		0 SECTION 2 BLOCKS 0 BLOCK 8 0 2 B 70 0 10 1 20 1 30 0 0 LINE 8 0 10 1 20 1 11 2 21 2 0 ENDBLK 0 ENDSEC
		0 SECTION 2 ENTITIES
		0 LINE 8 0 10 0 20 0 11 10 21 0
		0 LINE 8 RED 10 0 20 0 11 10 21 5
		0 LINE 8 FROZEN 10 0 20 5 11 10 21 10
		0 POLYLINE 8 0 66 1 70 1 0 VERTEX 8 0 10 2 20 1 0 VERTEX 8 0 10 8 20 1 42 0.5 0 VERTEX 8 0 10 8 20 4 0 SEQEND
		0 LINE 8 0 67 1 10 0 20 0 11 3 21 3
		0 ENDSEC
		0 SECTION 2 OBJECTS 0 DICTIONARY 5 C 0 LINE 10 50 20 50 11 60 21 60 0 ENDSEC 0 EOF";

	[Fact]
	public void LoadGivesTablesBlocksEntitiesLayoutsAndExtents()
	{
		CADConverter C = Dxf.Load(Drawing);
		Assert.Equal(3, C.layers.Count);
		Assert.False(C.LayerByName("frozen").visible);
		Assert.Equal(Color.FromArgb(255, 0, 0), C.LayerByName("RED").Pen.Color);
		Assert.Equal("2A", C.LayerByName("RED").handle);
		Assert.Equal(new ArrayList { 0.6f, -0.4f }, C.LayerByName("RED").lines.ticks);
		CADBlock B = (CADBlock)C.blocks.entities[0];
		Assert.Equal("B", B.name);
		Assert.Single(B.entities);
		// The LINE in the OBJECTS section is not counted.
		Assert.Equal(5, C.entities.Count);
		CADPolyLine P = (CADPolyLine)C.entities.entities[3];
		Assert.True(P.closed);
		Assert.True(P.entities.Count > 3);
		Assert.Equal(30f, C.angle);
		Assert.Equal(2, C.layouts.Count);
		// The model extents reach y 10 only through the line on FROZEN, so frozen entities count;
		// the paper layout is sized by the paper-space line alone.
		FRect M = ((CADLayout)C.layouts[0]).Box;
		Assert.Equal(new float[] { 0, 10, 10, 0 }, new[] { M.left, M.top, M.right, M.bottom });
		FRect Pa = ((CADLayout)C.layouts[1]).Box;
		Assert.Equal(new float[] { 0, 3, 3, 0 }, new[] { Pa.left, Pa.top, Pa.right, Pa.bottom });
	}

	[Fact]
	public void ImportModeGivesPolylinePiecesAndClippedLines()
	{
		CADConverter C = new CADConverter("");
		C.importMode = ImportMode.imImport;
		C.allArcsAsCurves = false;
		C.LoadFromString(Dxf.Text(Drawing));
		C.fParams.matrix = CADMatrix.StdMat(new SFPoint(2, 2, 1), new SFPoint(0, 0, 0));
		C.viewPortRect = new FRect(0, 8, 10, 0);
		ArrayList Got = new ArrayList();
		// With the doubling matrix and a view reaching x 10 and y 8, (0,0)-(10,5) becomes
		// (0,0)-(20,10) and is cut at (10,5). The polyline's closing edge (16,8)-(4,2) is cut to
		// (10,5)-(4,2). The FROZEN line lies above y 8, and the paper-space line is not visited
		// even though it would fit.
		C.Iterate(delegate (CADEntity E)
		{
			CADLine L = (CADLine)E;
			Got.Add(string.Format("{0},{1}-{2},{3}", L.point.X, L.point.Y, L.point1.X, L.point1.Y));
		});
		Assert.Equal(new ArrayList { "0,0-10,0", "0,0-10,5", "10,5-4,2", "4,2-10,2" }, Got);
		Assert.Equal(2f, C.fParams.matrix.data[0, 0]);
		// The box of the polyline takes in its last vertex too.
		Assert.Equal(4f, ((CADPolyLine)C.entities.entities[3]).Box.top);
		CADLine First = (CADLine)C.entities.entities[0];
		// Iteration leaves the stored line with its file value.
		Assert.Equal(10f, First.point1.X);
	}

	[Fact]
	public void GroupsCloseOnSeqendAndOnARefusedEntity()
	{
		CADConverter C = Dxf.Load(@"0 SECTION 2 ENTITIES
			0 POLYLINE 8 0 0 VERTEX 10 1 20 1 0 VERTEX 10 2 20 1 0 LINE 10 0 20 0 11 1 21 1
			0 POLYLINE 8 0 0 VERTEX 10 1 20 1 0 VERTEX 10 3 20 1 0 SEQEND 0 LINE 10 0 20 0 11 1 21 1
			0 ENDSEC 0 EOF");
		// The first POLYLINE has no SEQEND and is closed by the LINE, which then stands on its
		// own, so there are four entities.
		Assert.Equal(4, C.entities.Count);
		Assert.Equal(2, ((CADPolyLine)C.entities.entities[0]).entities.Count);
		Assert.IsType<CADLine>(C.entities.entities[1]);
		Assert.Equal(3f, ((CADPolyLine)C.entities.entities[2]).Box.right);
	}

	[Fact]
	public void MissingTablesGiveLayerZeroAndStandardStyle()
	{
		CADConverter C = Dxf.Load("0 SECTION 2 ENTITIES 0 LINE 10 0 20 0 11 1 21 1 0 ENDSEC 0 EOF");
		CADEntity E = (CADEntity)C.entities.entities[0];
		Assert.Equal("0", E.layer.name);
		Assert.Same(E.layer, C.LayerByName("0"));
		Assert.Equal(CADConst.sTextStyleStandardName, C.StyleByName("NOSUCH").name);
		Assert.Null(C.LinesByName("BYLAYER"));
	}

	[Fact]
	public void ColourNumbersMapToSentinelsAndPalette()
	{
		Assert.Equal(CADConst.clByBlock, CADConverter.IntToColor(0));
		Assert.Equal(CADConst.clByLayer, CADConverter.IntToColor(256));
		Assert.Equal(Color.FromArgb(255, 0, 0), CADConverter.IntToColor(1));
		// A negative colour number gives the same colour as its positive.
		Assert.Equal(Color.FromArgb(255, 0, 0), CADConverter.IntToColor(-1));
		Assert.Equal(Color.FromArgb(255, 255, 255), CADConverter.IntToColor(7));
		Assert.Equal(Color.FromArgb(0, 0, 255), CADConverter.IntToColor(170));
		Assert.Equal(Color.FromArgb(255, 127, 127), CADConverter.IntToColor(11));
		Assert.Equal(CADConst.clNone, CADConverter.IntToColor(300));
	}

	[Fact]
	public void MatrixProductAppliesTheFirstTransformFirst()
	{
		CADMatrix Move = CADMatrix.StdMat(new SFPoint(1, 1, 1), new SFPoint(1, 0, 0));
		CADMatrix Scale = CADMatrix.StdMat(new SFPoint(2, 2, 2), new SFPoint(0, 0, 0));
		// Move first, then scale: (1 + 1) · 2 = 4; scale first, then move: 1 · 2 + 1 = 3.
		Assert.Equal(4f, CADMatrix.MatXMat(Move, Scale).PtXMat(new SFPoint(1, 0, 0)).X);
		Assert.Equal(3f, CADMatrix.MatXMat(Scale, Move).PtXMat(new SFPoint(1, 0, 0)).X);
		CADMatrix Turn = CADMatrix.MatFromExtr(new SFPoint(0, 0, 1), 90);
		SFPoint P = Turn.PtXMat(new SFPoint(1, 0, 0));
		Assert.Equal(0f, P.X, 5);
		Assert.Equal(1f, P.Y, 5);
	}

	[Fact]
	public void TextThatIsNotDxfIsRefused()
	{
		Assert.Throws<InvalidDataException>(() => new CADConverter("").LoadFromString("hello\nworld\n"));
	}
}
