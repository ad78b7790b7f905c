/*
 * A 4x4 transform for row vectors: rows 0-2 hold the X, Y and Z axes and row 3 the translation,
 * so a point P goes to P * M. Column 3 is taken as (0, 0, 0, 1) by the products.
 */
namespace CADImport
{
	public class CADMatrix
	{
		public float[,] data;

		public CADMatrix()
		{
			data = new float[4, 4];
		}

		public void IdentityMat()
		{
			for (int I = 0; I < 4; I++)
				for (int J = 0; J < 4; J++)
					data[I, J] = (I == J) ? 1 : 0;
		}

		public SFPoint PtXMat(SFPoint P)
		{
			SFPoint Result;
			Result.X = P.X * data[0, 0] + P.Y * data[1, 0] + P.Z * data[2, 0] + data[3, 0];
			Result.Y = P.X * data[0, 1] + P.Y * data[1, 1] + P.Z * data[2, 1] + data[3, 1];
			Result.Z = P.X * data[0, 2] + P.Y * data[1, 2] + P.Z * data[2, 2] + data[3, 2];
			return Result;
		}

		/// <summary>
		/// The transform that applies A first and then B.
		/// </summary>
		public static CADMatrix MatXMat(CADMatrix A, CADMatrix B)
		{
			CADMatrix Result = new CADMatrix();
			for (int I = 0; I < 4; I++)
				for (int J = 0; J < 3; J++)
				{
					float S = A.data[I, 0] * B.data[0, J] + A.data[I, 1] * B.data[1, J] + A.data[I, 2] * B.data[2, J];
					if (I == 3)
						S += B.data[3, J];
					Result.data[I, J] = S;
				}
			Result.data[3, 3] = 1;
			return Result;
		}

		/// <summary>
		/// Scales by AScale along the axes, then moves by AOffset.
		/// </summary>
		public static CADMatrix StdMat(SFPoint AScale, SFPoint AOffset)
		{
			CADMatrix Result = new CADMatrix();
			Result.data[0, 0] = AScale.X;
			Result.data[1, 1] = AScale.Y;
			Result.data[2, 2] = AScale.Z;
			Result.data[3, 0] = AOffset.X;
			Result.data[3, 1] = AOffset.Y;
			Result.data[3, 2] = AOffset.Z;
			Result.data[3, 3] = 1;
			return Result;
		}

		public static CADMatrix MatFromExtr(SFPoint P, float Angle)
		{
			return CADExtrusion.MatFromExtr(P, Angle);
		}
	}
}
