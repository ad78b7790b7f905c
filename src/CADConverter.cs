/*
 * Reads an ASCII DXF drawing. Each "0" record becomes an object made by its name; the codes after
 * it go to that object's ReadProperty. A finished object is added to the group that is open (a
 * section, table, block, POLYLINE or INSERT) and loaded; a group is loaded when its end marker
 * comes or when it refuses an entity. Sections other than TABLES, BLOCKS and ENTITIES are read
 * past. After reading, the converter makes the layouts, computes their extents and walks the
 * entities of the current space for a caller.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

namespace CADImport
{
	public class CADConverter
	{
		public int code;
		public string fValue;
		public string source;
		public CADTable lTypes;
		public CADTable layers;
		public CADTable styles;
		public CADTable blockRecords;
		public CADTable dimStyles;
		public CADSection blocks;
		public CADSection entities;
		public ArrayList layouts;
		public CADIterate fParams;
		public FRect viewPortRect;
		public ImportMode importMode;
		public bool allArcsAsCurves;
		public bool isPlotting;
		public int inserts;
		public int model;
		public int paper;
		public int paperSpace;
		public CADMatrix viewTwistMatrix;
		public SFPoint vPort;
		public float angle;
		public event EventHandler CreateEvent;
		public event EventHandler BeginReadEvent;
		public event EventHandler ReadEvent;
		public event EventHandler EndReadEvent;

		private static Color[] palette;
		private string[] lines;
		private int pos;
		private ArrayList groups;
		private bool vPortRecord, activeVPortRead;
		private string vPortName;
		private SFPoint vPortDir;
		private float vPortTwist;

		public CADConverter(string AFileName)
		{
			source = AFileName;
			allArcsAsCurves = true;
			importMode = ImportMode.imView;
			viewPortRect = CADConst.BadRect();
			Clear();
		}

		private void Clear()
		{
			lTypes = new CADTable();
			layers = new CADTable();
			styles = new CADTable();
			blockRecords = new CADTable();
			dimStyles = new CADTable();
			blocks = new CADSection();
			entities = new CADSection();
			layouts = new ArrayList();
			groups = new ArrayList();
			fParams = new CADIterate();
			fParams.matrix = new CADMatrix();
			fParams.matrix.IdentityMat();
			viewTwistMatrix = new CADMatrix();
			viewTwistMatrix.IdentityMat();
			vPort = new SFPoint(0, 0, 1);
			angle = 0;
			inserts = 0;
			paperSpace = PaperSpace.psMODELSPACE;
			activeVPortRead = false;
		}

		#region Values of the current group code

		private double DoubleValue
		{
			get
			{
				double Result;
				if (!double.TryParse(fValue.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out Result))
					Result = 0;
				return Result;
			}
		}

		public float FloatValue
		{
			get
			{
				return (float)DoubleValue;
			}
		}

		public int IntValue
		{
			get
			{
				int Result;
				if (!int.TryParse(fValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out Result))
					Result = (int)DoubleValue;
				return Result;
			}
		}

		public byte ByteValue
		{
			get
			{
				return (byte)IntValue;
			}
		}

		#endregion

		#region Lookups

		private static CADPenTableItem FindByName(CADTable ATable, string AName)
		{
			for (int I = 0; I < ATable.Count; I++)
			{
				CADPenTableItem Item = ATable.entities[I] as CADPenTableItem;
				if (Item != null && string.Compare(Item.name, AName, StringComparison.OrdinalIgnoreCase) == 0)
					return Item;
			}
			return null;
		}

		/// <summary>
		/// A layer that the file does not define, "0" among them, is made with colour 7 and added
		/// to the layer table.
		/// </summary>
		public CADLayer LayerByName(string AName)
		{
			CADLayer Result = (CADLayer)FindByName(layers, AName);
			if (Result == null)
			{
				Result = new CADLayer();
				Result.name = AName;
				Result.Pen.Color = IntToColor(7);
				layers.AddEntity(Result);
			}
			return Result;
		}

		/// <summary>
		/// BYLAYER, BYBLOCK and unknown names give null, so the entity takes its layer's line type.
		/// </summary>
		public sgLines LinesByName(string AName)
		{
			CADLineType LType = FindByName(lTypes, AName) as CADLineType;
			if (LType == null)
				return null;
			return LType.lines;
		}

		/// <summary>
		/// An unknown name gives the STANDARD style, which is made when the file has none.
		/// </summary>
		public CADStyle StyleByName(string AName)
		{
			CADStyle Result = FindByName(styles, AName) as CADStyle;
			if (Result == null)
				Result = FindByName(styles, CADConst.sTextStyleStandardName) as CADStyle;
			if (Result == null)
			{
				Result = new CADStyle();
				Result.Loaded(this);
				styles.AddEntity(Result);
			}
			return Result;
		}

		/// <summary>
		/// 0 is by block, 256 by layer, 1-255 the standard colour index (a negative number marks
		/// a layer that is off and keeps its colour); anything else is unset.
		/// </summary>
		public static Color IntToColor(int AValue)
		{
			if (AValue < 0)
				AValue = -AValue;
			if (AValue == 0)
				return CADConst.clByBlock;
			if (AValue == 256)
				return CADConst.clByLayer;
			if (AValue > 256)
				return CADConst.clNone;
			if (palette == null)
				palette = MakePalette();
			return palette[AValue];
		}

		/// <summary>
		/// 1-9 are the named colours; 10-249 run through 24 hues 15 degrees apart, each in five
		/// brightness steps at full and at half saturation; 250-255 are greys.
		/// </summary>
		private static Color[] MakePalette()
		{
			Color[] Result = new Color[256];
			int[] Basic = { 0, 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFFFFFF, 0x808080, 0xC0C0C0 };
			int[] Values = { 255, 165, 127, 76, 38 };
			int[] Greys = { 51, 80, 105, 130, 190, 255 };
			for (int I = 1; I < 10; I++)
				Result[I] = Color.FromArgb(255, Color.FromArgb(Basic[I]));
			for (int I = 10; I < 250; I++)
			{
				double H = (I / 10 - 1) * 15 / 60.0;
				double V = Values[(I % 10) / 2];
				double S = (I % 2 == 0) ? 1 : 0.5;
				int Sector = (int)H;
				double F = H - Sector;
				int P = (int)(V * (1 - S));
				int Q = (int)(V * (1 - S * F));
				int T = (int)(V * (1 - S * (1 - F)));
				int B = (int)V;
				switch (Sector)
				{
					case 0: Result[I] = Color.FromArgb(B, T, P); break;
					case 1: Result[I] = Color.FromArgb(Q, B, P); break;
					case 2: Result[I] = Color.FromArgb(P, B, T); break;
					case 3: Result[I] = Color.FromArgb(P, Q, B); break;
					case 4: Result[I] = Color.FromArgb(T, P, B); break;
					default: Result[I] = Color.FromArgb(B, P, Q); break;
				}
			}
			for (int I = 250; I < 256; I++)
				Result[I] = Color.FromArgb(Greys[I - 250], Greys[I - 250], Greys[I - 250]);
			return Result;
		}

		#endregion

		#region Reading

		public void OnCreate(CADEntity AEntity)
		{
			AEntity.converter = this;
			if (CreateEvent != null)
				CreateEvent(AEntity);
		}

		private void Raise(EventHandler AEvent)
		{
			if (AEvent != null)
				AEvent(this);
		}

		public void SetSection(ConvSection ASection, CADSection AValue)
		{
			switch (ASection)
			{
				case ConvSection.csBlocks:
					blocks = AValue;
					break;
				case ConvSection.csEntities:
					entities = AValue;
					break;
			}
		}

		/// <summary>
		/// Reads the text of a file: UTF-8 when it is valid UTF-8, else one byte a character.
		/// </summary>
		public void LoadFromFile(string AFileName)
		{
			byte[] Bytes = File.ReadAllBytes(AFileName);
			string Text;
			try
			{
				Text = new UTF8Encoding(false, true).GetString(Bytes);
			}
			catch (DecoderFallbackException)
			{
				Text = Encoding.GetEncoding(28591).GetString(Bytes);
			}
			source = AFileName;
			LoadFromString(Text);
		}

		private bool NextPair()
		{
			if (pos + 1 >= lines.Length)
				return false;
			string S = lines[pos].Trim();
			if (!int.TryParse(S, NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
				throw new InvalidDataException("Not an ASCII DXF group code at line " + (pos + 1) + ": \"" + S + "\"");
			fValue = lines[pos + 1].TrimEnd('\r');
			if (code != 1 && code != 3)
				fValue = fValue.Trim();
			pos += 2;
			return true;
		}

		public void LoadFromString(string AText)
		{
			CADEntity Current = null;
			bool Follows = false;
			string Name;
			Clear();
			lines = AText.TrimStart('\uFEFF').Split('\n');
			pos = 0;
			Raise(BeginReadEvent);
			while (NextPair())
			{
				if (code != 0)
				{
					if (code == 66)
						Follows = IntValue != 0;
					if (Current != null)
						Current.ReadProperty(this);
					else if (vPortRecord)
						ReadVPort();
					continue;
				}
				Complete(Current, Follows);
				Current = null;
				Follows = false;
				Name = fValue.Trim().ToUpper();
				if (Name == "EOF")
					break;
				if (Name == "ENDSEC")
					CloseTo(typeof(CADSection));
				else if (Name == "ENDTAB")
					CloseTo(typeof(CADTable));
				else if (Name == "ENDBLK")
					CloseTo(typeof(CADBlock));
				else if (!Skipping())
					Current = CreateEntity(Name);
			}
			Complete(Current, Follows);
			while (groups.Count > 0)
				CloseTop();
			lines = null;
			MakeLayouts();
			DoExtents();
			Raise(EndReadEvent);
		}

		/// <summary>
		/// True inside a section whose content the drawing does not use (HEADER, CLASSES,
		/// OBJECTS and others).
		/// </summary>
		private bool Skipping()
		{
			if (groups.Count == 0)
				return false;
			CADSection S = groups[groups.Count - 1] as CADSection;
			return S != null && S != entities && S != blocks && S.name != "TABLES";
		}

		private CADEntity CreateEntity(string AName)
		{
			CADEntity E = null;
			vPortRecord = false;
			switch (AName)
			{
				case "SECTION": E = new CADSection(); Raise(ReadEvent); break;
				case "TABLE": E = new CADTable(); break;
				case "BLOCK": E = new CADBlock(); break;
				case "LTYPE": E = new CADLineType(); break;
				case "LAYER": E = new CADLayer(); break;
				case "STYLE": E = new CADStyle(); break;
				case "DIMSTYLE": E = new CADDimensionStyle(); break;
				case "VPORT":
					vPortRecord = true;
					vPortName = "";
					vPortDir = new SFPoint(0, 0, 1);
					vPortTwist = 0;
					return null;
				case "LINE": E = new CADLine(); break;
				case "POINT": E = new CADPoint(); break;
				case "CIRCLE": E = new CADCircle(); break;
				case "ARC": E = new CADArc(); break;
				case "ELLIPSE": E = new CADEllipse(); break;
				case "POLYLINE": E = new CADPolyLine(); break;
				case "LWPOLYLINE": E = new CADLWPolyLine(); break;
				case "VERTEX": E = new CADVertex(); break;
				case "SEQEND": E = new CADSeqend(); break;
				case "SPLINE": E = new CADSpline(); break;
				case "LEADER": E = new CADLeader(); break;
				case "SOLID":
				case "TRACE": E = new CADSolid(); break;
				case "3DFACE": E = new CAD3dFace(); break;
				case "TEXT": E = new CADText(); break;
				case "ATTDEF": E = new CADAttdef(); break;
				case "ATTRIB": E = new CADAttrib(); break;
				case "MTEXT": E = new CADMText(); break;
				case "INSERT": E = new CADInsert(); break;
				case "DIMENSION": E = new CADDimension(); break;
				case "HATCH": E = new CADHatch(); break;
				default: return null;
			}
			if (E is CADInsert)
				inserts++;
			if (!(E is CADTable || E is CADPenTableItem))
				OnCreate(E);
			return E;
		}

		private void ReadVPort()
		{
			switch (code)
			{
				case 2: vPortName = fValue; break;
				case 16: vPortDir.X = FloatValue; break;
				case 26: vPortDir.Y = FloatValue; break;
				case 36: vPortDir.Z = FloatValue; break;
				case 51: vPortTwist = FloatValue; break;
			}
		}

		/// <summary>
		/// Called when the next record starts: a group (section, table, block, POLYLINE, or an
		/// INSERT whose attributes follow) is added and left open; anything else is loaded and
		/// added.
		/// </summary>
		private void Complete(CADEntity E, bool AFollows)
		{
			if (vPortRecord && !activeVPortRead && string.Compare(vPortName, CADConst.sActiveVPort, StringComparison.OrdinalIgnoreCase) == 0)
			{
				vPort = vPortDir;
				angle = vPortTwist;
				activeVPortRead = true;
			}
			vPortRecord = false;
			if (E == null)
				return;
			if (E.complex || E.GetType() == typeof(CADPolyLine) || (AFollows && E is CADGroup))
			{
				AddToGroup(E);
				groups.Add(E);
				return;
			}
			Finish(E);
			AddToGroup(E);
		}

		private void Finish(CADEntity E)
		{
			E.Loaded(this);
			if (E.layer == null && !(E is CADTable || E is CADPenTableItem))
				E.layer = LayerByName("0");
		}

		/// <summary>
		/// An open group that refuses an entity is closed, and the entity goes to the group
		/// around it; a SEQEND only closes.
		/// </summary>
		private void AddToGroup(CADEntity E)
		{
			while (groups.Count > 0)
			{
				if (((CADGroup)groups[groups.Count - 1]).AddEntity(E))
					return;
				CloseTop();
				if (E is CADSeqend)
					return;
			}
		}

		private void CloseTop()
		{
			CADGroup G = (CADGroup)groups[groups.Count - 1];
			groups.RemoveAt(groups.Count - 1);
			Finish(G);
		}

		private void CloseTo(Type AType)
		{
			int I = groups.Count - 1;
			while (I >= 0 && !(AType.IsInstanceOfType(groups[I]) && (AType == typeof(CADSection) || !(groups[I] is CADSection))))
				I--;
			while (I >= 0 && groups.Count > I)
				CloseTop();
		}

		#endregion

		#region Layouts and walking

		private void MakeLayouts()
		{
			CADLayout L;
			CADBlock PaperBlock = null;
			layouts.Clear();
			model = 0;
			paper = 0;
			for (int I = 0; I < entities.Count; I++)
			{
				if (((CADEntity)entities.entities[I]).paperSpace != PaperSpace.psMODELSPACE)
					paper++;
				else
					model++;
			}
			for (int I = 0; I < blocks.Count; I++)
			{
				CADBlock B = blocks.entities[I] as CADBlock;
				if (B != null && B.SpecPaperSpace && string.Compare(B.name, CADConst.sPaperSpace, StringComparison.OrdinalIgnoreCase) == 0)
					PaperBlock = B;
			}
			L = new CADLayout();
			L.paperSpace = PaperSpace.psMODELSPACE;
			layouts.Add(L);
			if (paper > 0 || PaperBlock != null)
			{
				L = new CADLayout();
				L.name = CADConst.sLayout;
				L.paperSpace = 1;
				L.paperSpaceBlock = PaperBlock;
				layouts.Add(L);
			}
		}

		/// <summary>
		/// Sets the view matrix from the active viewport's direction and twist, and each layout's
		/// box from the entities of its space.
		/// </summary>
		public void DoExtents()
		{
			if (layouts.Count == 0)
				MakeLayouts();
			viewTwistMatrix = CADExtrusion.GetViewTwistMatrix(vPort, angle);
			for (int I = 0; I < layouts.Count; I++)
			{
				CADLayout L = (CADLayout)layouts[I];
				FRect R = CADConst.BadRect();
				for (int J = 0; J < entities.Count; J++)
				{
					CADEntity E = (CADEntity)entities.entities[J];
					if (E.paperSpace == L.paperSpace)
						CADConst.UnionFRect(ref R, E.Box);
				}
				if (L.paperSpaceBlock != null)
					CADConst.UnionFRect(ref R, L.paperSpaceBlock.Box);
				L.box = R;
				L.cADSpace = (CADConst.IsBadRect(R) || R.z1 == R.z2) ? CADSpace.cs2D : CADSpace.cs3D;
			}
		}

		/// <summary>
		/// Walks the entities of the current space (paperSpace) through their Invoke, with
		/// fParams as the caller set it.
		/// </summary>
		public void Iterate(CADEntityProc Proc)
		{
			entities.Iterate(this, Proc);
			for (int I = 0; I < layouts.Count; I++)
			{
				CADLayout L = (CADLayout)layouts[I];
				if (L.paperSpace == paperSpace && L.paperSpaceBlock != null)
					L.paperSpaceBlock.Iterate(this, Proc);
			}
		}

		#endregion
	}
}
