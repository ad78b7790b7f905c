/*
 * The root of every drawing object. It reads the group codes that all entities share, keeps the
 * layer, colour, paper space flag, handle and box, raises DrawEvent from Draw, and walks itself
 * through Invoke, which asks IsInvoke first.
 */
using System;
using System.Drawing;

namespace CADImport
{
	public class CADEntity
	{
		public CADLayer layer;
		public int paperSpace;
		public bool visibility;
		public string handle;
		public object srcEnd;
		public float lineTypeScale;
		public CADConverter converter;
		public FRect box;
		public bool complex;
		public Color color;
		public event EventHandler DrawEvent;

		public CADEntity()
		{
			visibility = true;
			handle = "-1";
			lineTypeScale = 1;
			box = CADConst.BadRect();
			color = CADConst.clByLayer;
		}

		public virtual FRect Box
		{
			get
			{
				return box;
			}
		}

		public virtual Color Color
		{
			get
			{
				return color;
			}
			set
			{
				color = value;
			}
		}

		public virtual float Thickness
		{
			get
			{
				return 0;
			}
		}

		public virtual void ReadProperty(CADConverter AConverter)
		{
			switch (AConverter.code)
			{
				case 5:
					handle = AConverter.fValue;
					break;
				case 8:
					layer = AConverter.LayerByName(AConverter.fValue);
					break;
				case 48:
					lineTypeScale = AConverter.FloatValue;
					break;
				case 60:
					visibility = AConverter.IntValue == 0;
					break;
				case 62:
					Color = CADConverter.IntToColor(AConverter.IntValue);
					break;
				case 67:
					paperSpace = AConverter.IntValue;
					break;
			}
		}

		public virtual void Loaded(CADConverter AConverter)
		{
			if (AConverter != null)
				converter = AConverter;
		}

		public void Draw()
		{
			if (DrawEvent != null)
				DrawEvent(this);
		}

		/// <summary>
		/// In import mode with a viewport set, only an entity whose box lies wholly inside the
		/// viewport is passed on; CADLine clips the ones that cross it.
		/// </summary>
		public virtual bool IsInvoke(CADConverter AConverter)
		{
			if (AConverter.importMode != ImportMode.imImport || CADConst.IsBadRect(AConverter.viewPortRect))
				return true;
			return CADConst.IntersectRects(Box, AConverter.viewPortRect, AConverter.fParams.matrix) == 1;
		}

		public virtual void Invoke(CADConverter AConverter, CADEntityProc Proc)
		{
			if (IsInvoke(AConverter))
				Proc(this);
		}

		/// <summary>
		/// Hands the eight corners of the box to Proc; false tells that the box, not the
		/// entity's own points, was used.
		/// </summary>
		public virtual bool GetBoxPoints(FPointProc Proc, bool Full)
		{
			FRect R = Box;
			if (CADConst.IsBadRect(R))
				return false;
			Proc(new SFPoint(R.left, R.top, R.z1));
			Proc(new SFPoint(R.right, R.top, R.z1));
			Proc(new SFPoint(R.right, R.bottom, R.z1));
			Proc(new SFPoint(R.left, R.bottom, R.z1));
			Proc(new SFPoint(R.left, R.top, R.z2));
			Proc(new SFPoint(R.right, R.top, R.z2));
			Proc(new SFPoint(R.right, R.bottom, R.z2));
			Proc(new SFPoint(R.left, R.bottom, R.z2));
			return false;
		}

		public virtual string EntName()
		{
			return GetType().Name;
		}

		public virtual void AssignEntity(CADEntity Source)
		{
			layer = Source.layer;
			paperSpace = Source.paperSpace;
			visibility = Source.visibility;
			handle = Source.handle;
			lineTypeScale = Source.lineTypeScale;
			color = Source.color;
			converter = Source.converter;
		}
	}
}
