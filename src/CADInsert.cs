/*
 * Block references: INSERT with the ATTRIBs that follow it, MTEXT, whose block MTextLoad fills
 * with text pieces, and DIMENSION, whose anonymous block the DXF writer filled with lines, arrows
 * and text. Invoke walks the block with the insert's matrix put before the converter's and with
 * the insert in fParams, so that inserts nest and by-block colours and layer "0" resolve through
 * the chain of owners (CADConst.EntColor and EntLayer).
 */
using System;
using System.Drawing;

namespace CADImport
{
	public class CADInsert : CADGroup
	{
		public CADBlock block;
		/// <summary>
		/// Set by the draw handler (CADImage.DrawInsert) when the block is to be walked.
		/// </summary>
		public bool enters;
		/// <summary>
		/// The insert whose block holds this one, for the walk under way; null at the top.
		/// </summary>
		public CADInsert owner;
		/// <summary>
		/// Degrees.
		/// </summary>
		public float angle;
		public SFPoint point;
		public SFPoint scale;
		public SFPoint extrusion;
		/// <summary>
		/// Block coordinates to the coordinates of the space the insert lies in.
		/// </summary>
		public CADMatrix matrix;
		private string blockName;

		public CADInsert()
		{
			scale = new SFPoint(1, 1, 1);
			extrusion = new SFPoint(0, 0, 1);
			blockName = "";
			matrix = new CADMatrix();
			matrix.IdentityMat();
		}

		/// <summary>
		/// A block defined after the insert that uses it is looked up again when asked for.
		/// </summary>
		public override FRect Box
		{
			get
			{
				Resolve();
				return box;
			}
		}

		public override void ReadProperty(CADConverter AConverter)
		{
			switch (AConverter.code)
			{
				case 2:
					blockName = AConverter.fValue;
					break;
				case 10:
					point.X = AConverter.FloatValue;
					break;
				case 20:
					point.Y = AConverter.FloatValue;
					break;
				case 30:
					point.Z = AConverter.FloatValue;
					break;
				case 41:
					scale.X = AConverter.FloatValue;
					break;
				case 42:
					scale.Y = AConverter.FloatValue;
					break;
				case 43:
					scale.Z = AConverter.FloatValue;
					break;
				case 50:
					angle = AConverter.FloatValue;
					break;
				case 210:
					extrusion.X = AConverter.FloatValue;
					break;
				case 220:
					extrusion.Y = AConverter.FloatValue;
					break;
				case 230:
					extrusion.Z = AConverter.FloatValue;
					break;
				default:
					base.ReadProperty(AConverter);
					break;
			}
		}

		/// <summary>
		/// Takes the ATTRIBs that follow the insert; anything else, SEQEND too, closes it.
		/// </summary>
		public override bool AddEntity(CADEntity E)
		{
			if (!(E is CADAttrib))
				return false;
			return base.AddEntity(E);
		}

		/// <summary>
		/// A block given in code (block already set) is kept; otherwise it is found by its name.
		/// </summary>
		public override void Loaded(CADConverter AConverter)
		{
			base.Loaded(AConverter);
			if (layer == null && converter != null)
				layer = converter.LayerByName("0");
			if (block == null)
				FindBlock();
			SetMatrix();
			SetBox();
		}

		private void FindBlock()
		{
			if (converter == null || blockName == "")
				return;
			for (int I = 0; I < converter.blocks.Count; I++)
			{
				CADBlock B = converter.blocks.entities[I] as CADBlock;
				if (B != null && string.Compare(B.name, blockName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					block = B;
					return;
				}
			}
		}

		private void Resolve()
		{
			if (block != null || blockName == "")
				return;
			FindBlock();
			if (block == null)
				return;
			SetMatrix();
			SetBox();
		}

		/// <summary>
		/// Moves the block's base point to the origin, scales, rotates about the normal, moves to
		/// the insertion point and turns the insert's plane (OCS) into world coordinates.
		/// </summary>
		protected virtual void SetMatrix()
		{
			SFPoint Base = new SFPoint(0, 0, 0);
			if (block != null)
				Base = block.offset;
			matrix = CADMatrix.MatXMat(CADMatrix.StdMat(new SFPoint(1, 1, 1), CADExtrusion.Reverse(Base)), CADMatrix.StdMat(scale, new SFPoint(0, 0, 0)));
			matrix = CADMatrix.MatXMat(matrix, CADMatrix.MatFromExtr(new SFPoint(0, 0, 1), angle));
			matrix = CADMatrix.MatXMat(matrix, CADMatrix.StdMat(new SFPoint(1, 1, 1), point));
			matrix = CADMatrix.MatXMat(matrix, CADMatrix.MatFromExtr(extrusion, 0));
		}

		/// <summary>
		/// The block's box through the matrix, with the attributes, which are in world
		/// coordinates. A block that holds inserts makes its box only now (CADBlock.ChkBox).
		/// </summary>
		private void SetBox()
		{
			box = CADConst.BadRect();
			if (block != null)
			{
				block.ChkBox(converter);
				FRect R = block.Box;
				if (!CADConst.IsBadRect(R))
				{
					CADConst.TransRectCorners(ref R, matrix);
					box = R;
				}
			}
			for (int I = 0; I < entities.Count; I++)
				CADConst.UnionFRect(ref box, ((CADEntity)entities[I]).Box);
		}

		/// <summary>
		/// The insert's own layer; on layer "0" it takes the layer of the insert that holds it.
		/// </summary>
		public CADLayer RealLayer()
		{
			return CADConst.EntLayer(this, owner);
		}

		/// <summary>
		/// Proc gets the insert first; when that sets enters, the block is walked with fParams
		/// holding the product of the matrices and the insert, its scale and angle left at zero
		/// for the drawing to take from the product (CADConst.DoScale2D). The outer fParams come
		/// back afterwards, and the attributes, in world coordinates, are walked with them.
		/// </summary>
		public override void Invoke(CADConverter AConverter, CADEntityProc Proc)
		{
			Resolve();
			if (!IsInvoke(AConverter))
				return;
			CADIterate Outer = AConverter.fParams;
			CADIterate Inner = new CADIterate();
			owner = Outer.insert;
			enters = false;
			Proc(this);
			if (!enters || block == null)
				return;
			Inner.matrix = CADMatrix.MatXMat(matrix, Outer.matrix);
			Inner.insert = this;
			AConverter.fParams = Inner;
			try
			{
				block.Iterate(AConverter, Proc);
			}
			finally
			{
				AConverter.fParams = Outer;
			}
			Iterate(AConverter, Proc);
		}
	}

	/// <summary>
	/// A multi-line text: an insert whose block MTextLoad fills with CADText pieces.
	/// </summary>
	public class CADMText : CADInsert
	{
		/// <summary>
		/// Attachment point 1-9: top, middle, bottom rows of left, center, right.
		/// </summary>
		public int align;
		public float lineSpacing;
		/// <summary>
		/// The width the lines wrap at; 0 for no wrapping.
		/// </summary>
		public float rectWidth;
		public float height;
		public string text;
		public CADStyle style;
		/// <summary>
		/// The direction of the text (11/21/31); CADConst.Illegal when the file gives none.
		/// </summary>
		public SFPoint point1;
		/// <summary>
		/// The converter the layout is being made with; MTextLoad clears it when done.
		/// </summary>
		public CADConverter resolveConverter;

		public CADMText()
		{
			align = 1;
			lineSpacing = 1;
			text = "";
			point1 = new SFPoint((float)CADConst.Illegal, (float)CADConst.Illegal, 0);
		}

		/// <summary>
		/// The text comes in chunks of 250 characters under code 3, the last one under code 1.
		/// </summary>
		public override void ReadProperty(CADConverter AConverter)
		{
			switch (AConverter.code)
			{
				case 1:
				case 3:
					text += AConverter.fValue;
					break;
				case 7:
					style = AConverter.StyleByName(AConverter.fValue);
					break;
				case 11:
					point1.X = AConverter.FloatValue;
					break;
				case 21:
					point1.Y = AConverter.FloatValue;
					break;
				case 31:
					point1.Z = AConverter.FloatValue;
					break;
				case 40:
					height = AConverter.FloatValue;
					break;
				case 41:
					rectWidth = AConverter.FloatValue;
					break;
				case 42:
				case 43:
					break;
				case 44:
					lineSpacing = AConverter.FloatValue;
					break;
				case 71:
					align = AConverter.IntValue;
					break;
				default:
					base.ReadProperty(AConverter);
					break;
			}
		}

		public void SetAngle(float AAngle)
		{
			angle = AAngle;
		}

		/// <summary>
		/// Lays the text out anew in a fresh block; MTextLoad also sets the matrix and the box.
		/// </summary>
		public override void Loaded(CADConverter AConverter)
		{
			base.Loaded(AConverter);
			if (converter == null)
				return;
			block = new CADBlock();
			resolveConverter = converter;
			new MTextLoad(this).Loaded(converter);
		}

		/// <summary>
		/// Moves the lines of a centred or right-attached text across rectWidth. A piece opens a
		/// line when it does not lie right of the one before, unless it is the denominator under
		/// a fraction.
		/// </summary>
		public void AdjustChildren()
		{
			int First = 0;
			while (First < block.Count)
			{
				int Last = First + 1;
				float Right = ((CADText)block.entities[First]).Box.right;
				while (Last < block.Count)
				{
					CADText Prev = (CADText)block.entities[Last - 1];
					CADText T = (CADText)block.entities[Last];
					if (T.point1.X <= Prev.point1.X && Prev.textParse.textPos != CADTextPos.csFraction)
						break;
					Right = Math.Max(Right, T.Box.right);
					Last++;
				}
				float Shift = rectWidth - Right;
				switch (align)
				{
					case 2:
					case 5:
					case 8:
						Shift /= 2;
						break;
					case 3:
					case 6:
					case 9:
						break;
					default:
						Shift = 0;
						break;
				}
				for (int I = First; I < Last; I++)
				{
					CADText T = (CADText)block.entities[I];
					T.point1.X += Shift;
					T.Loaded(converter);
				}
				First = Last;
			}
		}
	}

	/// <summary>
	/// A dimension: an insert of its anonymous block (*D...). The block is in world coordinates,
	/// so it is drawn through the identity, and codes 10/20/30 (the definition point), 41-43 and
	/// 50 do not place it.
	/// </summary>
	public class CADDimension : CADInsert
	{
		protected override void SetMatrix()
		{
			matrix = new CADMatrix();
			matrix.IdentityMat();
		}

		public override void ReadProperty(CADConverter AConverter)
		{
			switch (AConverter.code)
			{
				case 10:
				case 20:
				case 30:
				case 41:
				case 42:
				case 43:
				case 50:
				case 210:
				case 220:
				case 230:
					break;
				default:
					base.ReadProperty(AConverter);
					break;
			}
		}
	}
}
