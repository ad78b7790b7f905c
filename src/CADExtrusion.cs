using System;

namespace CADImport
{
	/// <summary>
	/// Класс способный сделать выдавливание изображения, прменяющего при на 
	/// клонности плоскости главного вида относительно мировых осей X,Y,Z. 
	/// </summary>
	public class CADExtrusion
	{
		/// <summary>
		/// Нормирование вектора
		/// </summary>
		public static SFPoint Ort(SFPoint P)
		{
			SFPoint Result = new SFPoint();
			double D = System.Math.Sqrt(System.Math.Pow(P.X, 2) + System.Math.Pow(P.Y, 2) + System.Math.Pow(P.Z, 2));
			Result.X = (float)(P.X / D);
			Result.Y = (float)(P.Y / D);
			Result.Z = (float)(P.Z / D);
			return Result;
		}
		/// <summary>
		/// Переводит вектор в систему координат, заданную экструзией
		/// </summary>
		/// <param name="P">вектор</param>
		/// <param name="N">экструзия</param>
		public static void DoPreExtrusion(ref SFPoint P, SFPoint N)
		{
			SFPoint R = new SFPoint(0, 0, 0);
			SFPoint AX, AY, AZ;
            AX = new SFPoint();
			AY = new SFPoint();
			AZ = new SFPoint();
            DoNewAutoCADAxes( N,ref  AX, ref AY, ref AZ);
			R.X = P.X * AX.X + P.Y * AX.Y + P.Z * AX.Z;
			R.Y = P.X * AY.X + P.Y * AY.Y + P.Z * AY.Z;
			R.Z = P.X * AZ.X + P.Y * AZ.Y + P.Z * AZ.Z;
			P = R;
		}
		public static void DoNewAutoCADAxes(SFPoint V, ref SFPoint UX, ref SFPoint UY, ref SFPoint UZ)
		{
            if (System.Math.Abs(V.X) < CADConst.one_64  && System.Math.Abs(V.Y) < CADConst.one_64 )
				UX = Ort(Vector(new SFPoint(0, 1, 0), V));
			else
				UX = Ort(Vector(new SFPoint(0, 0, 1), V));
			UY = Ort(Vector(V, UX));
			UZ = Ort(V);
		}
		/// <summary>
		/// Комбинация вызовов DoPreExtrusionAndDoPreExtrusion(P,N)
		/// </summary>
		/// <param name="P"> вектор</param>
		/// <param name="N"> экструзия</param>
		public static void DoExtrusion(ref SFPoint P, SFPoint N)
		{
			SFPoint Result = new SFPoint(0, 0, 0);
			SFPoint X = new SFPoint(1, 0, 0);
			DoPreExtrusion(ref X, N);
			SFPoint Y = new SFPoint(0, 1, 0);
			DoPreExtrusion(ref Y, N);
			SFPoint Z = new SFPoint(0, 0, 1);
			DoPreExtrusion(ref Z, N);
			X = Ort(X);
			Y = Ort(Y);
			Z = Ort(Z);
			Result.X = P.X * X.X + P.Y * X.Y + P.Z * X.Z;
			Result.Y = P.X * Y.X + P.Y * Y.Y + P.Z * Y.Z;
			Result.Z = P.X * Z.X + P.Y * Z.Y + P.Z * Z.Z;
			P = Result;
		}
		/// <summary>
		/// находит векторное произведение вектора A и B
		/// </summary>
		private static SFPoint Vector(SFPoint P1, SFPoint P2)
		{
			return new SFPoint() { X = P1.Y * P2.Z - P1.Z * P2.Y, Y = P1.Z * P2.X - P1.X * P2.Z, Z = P1.X * P2.Y - P1.Y * P2.X};
		}
		/// <summary>
		/// вычисляет обратный вектор 
		/// </summary>
		private static SFPoint reverse(SFPoint P)
		{
			return new SFPoint( -P.X, -P.Y, -P.Z);
		}
		/// <summary>
		/// Вычисляет компоненты матрицы Result, используемой при экструзии
		/// </summary>
		/// <param name="I">Индекс столбца матрицы Result</param>
		/// <param name="A">Вектор компонентов</param>
		/// <param name="Result">Матрица</param>
		private static void Part(int I, SFPoint A, ref CADMatrix Result)
		{
			Result.data[0, I] = A.X;
			Result.data[1, I] = A.Y;
			Result.data[2, I] = A.Z;
			Result.data[3, I] = 0;
		}
		/// <summary>
		/// Формирует матрицу экструзии объекта
		/// </summary>
		/// <param name="P">Вектор нормали</param>
		/// <param name="Angle">Угол</param>
		public static CADMatrix MatFromExtr(SFPoint P, float Angle)
		{
			CADMatrix M2;
			CADMatrix M1 = new CADMatrix();
			SFPoint P2 = CADExtrusion.Ort(P);
			SFPoint X = new SFPoint(1, 0, 0);
			SFPoint Y = new SFPoint(0, 1, 0);
			SFPoint Z = new SFPoint(0, 0, 1);
			CADExtrusion.DoPreExtrusion(ref X, P2);
			CADExtrusion.DoPreExtrusion(ref Y, P2);
			CADExtrusion.DoPreExtrusion(ref Z, P2);
			Part(0, X, ref M1);
			Part(1, Y, ref M1);
			Part(2, Z, ref M1);
            double alfa = Angle * System.Math.PI / 180;
            double C = System.Math.Cos(alfa);
			double S = System.Math.Sin(alfa);
			M2 = new CADMatrix();
			M2.data[0, 0] = (float)C;
			M2.data[0, 1] = (float)S;
			M2.data[1, 0] = (float)-S;
			M2.data[1, 1] = (float)C;
			M2.data[2, 2] = 1;
			M1 = CADMatrix.MatXMat(M2, M1);
			return M1;
        }
		/// <summary>
		/// Функция поворота точки вокруг оси
		/// </summary>
		/// <param name="APoint"> Точка которую поварачиваем</param>
		/// <param name="AVect">Вектор вокруг которого поворачиваем</param>
		/// <param name="AAngle">Угол поворота</param>
		public static SFPoint TurnAroundOfVector(SFPoint APoint, SFPoint AVect, double AAngle)
		{
			SFPoint Result = APoint;
            if (System.Math.Abs(AAngle) < CADConst.accuracy) return Result;        
            float x = AVect.X;
			float y = AVect.Y;
			float z = AVect.Z;
			float xk = APoint.X;
			float yk = APoint.Y;
			float zk = APoint.Z;
			float u = (float)System.Math.Cos(AAngle);
			float v = (float)System.Math.Sin(AAngle);
			float s = x * x + z * z + y * y;
            if (s == 0) return Result;
            if (s != 1)
            {
                s = (float)System.Math.Sqrt(s);
                x = x / s;
                y = y / s;
                z = z / s;
            }

			Result.X = xk * (x * x * (1 - u) + u) + yk * (x * y * (1 - u) - z * v) + zk * (x * z * (1 - u) + y * v);
			Result.Y = xk * (x * y * (1 - u) + z * v) + yk * (y * y * (1 - u) + u) + zk * (y * z * (1 - u) - x * v);
			Result.Z = xk * (x * z * (1 - u) - y * v) + yk * (y * z * (1 - u) + x * v) + zk * (z * z * (1 - u) + u);
			return Result;
		}
		/// <summary>
		/// Функция для вывода матрицы вида для вектора X
		/// </summary>
		/// <param name="ADirect"> Направление обзора</param>
		/// <param name="AAngle">Угол поворота</param>
		public static CADMatrix GetViewTwistMatrix(SFPoint ADirect, float AAngle)
		{
			SFPoint AX = new SFPoint(0, 0, 0);
			SFPoint AY = new SFPoint(0, 0, 0);
			SFPoint AZ = new SFPoint(0, 0, 0);
			CADMatrix R = new CADMatrix();
			R.IdentityMat();
			DoNewAutoCADAxes(ADirect, ref AX, ref AY, ref AZ);
			AX = CADExtrusion.TurnAroundOfVector(AX, AZ, -CADConst.Radian(AAngle));
			AY = CADExtrusion.TurnAroundOfVector(AY, AZ, -CADConst.Radian(AAngle));
			R.data[0, 0] = AX.X;
			R.data[1, 0] = AX.Y;
			R.data[2, 0] = AX.Z;
			R.data[0, 1] = AY.X;
			R.data[1, 1] = AY.Y;
			R.data[2, 1] = AY.Z;
			R.data[0, 2] = AZ.X;
			R.data[1, 2] = AZ.Y;
			R.data[2, 2] = AZ.Z;			
			return R;
		}
		/// <summary>
		/// Функция вычисления обратного вектора
		/// </summary>
		public static SFPoint Reverse(SFPoint P)
		{
			return new SFPoint( -P.X, -P.Y, -P.Z);
		}
	}
}
