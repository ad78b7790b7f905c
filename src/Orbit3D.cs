using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

namespace CADImport
{
	public partial class Orbit3D
	{
        public Color color;
        public SFPoint ptCenter = new SFPoint();

        public int BigRadius { get {return bigRadius;} }

        public int SmallRadius { get {return smallRadius;} }

        private int bigRadius;
        private int smallRadius;
        
        public CADImage cADImage = null;
        private SFPoint [] ptHoriz=new SFPoint [2];
        private SFPoint[] ptVert = new SFPoint[2];
        public bool isMouseDown = false;

        /// <summary>
        /// Координаты последнего сообщения мыши
        /// </summary>
        private SFPoint mouseCoords;

        /// <summary>
        /// Текущее состояние курсора в виде s3DStates
        /// </summary>
        private s3DStates currentState;

        /// <summary>
        /// The cursor last made for a state, freed when the next one replaces it.
        /// </summary>
        private Cursor stateCursor;

        /// <summary>
        /// Задаёт центр виджета.
        /// </summary>
        private void SetPtCenter(SFPoint Value)
        {
            ptCenter = Value;
            ptHoriz[0].X = ptCenter.X;
            ptHoriz[0].Y = ptCenter.Y - bigRadius;

            ptHoriz[1].X = ptCenter.X;
            ptHoriz[1].Y = ptCenter.Y + bigRadius;

            ptVert[0].X = ptCenter.X - bigRadius;
            ptVert[0].Y = ptCenter.Y;

            ptVert[1].X = ptCenter.X + bigRadius;
            ptVert[1].Y = ptCenter.Y;

        }

        /// <summary>
		/// Проверяет принадлежность точки SFPoint(X,Y) кругу с центром CPt и радиусом Radius
		/// </summary>
		/// <param name="CPt"> центр круга.</param>
		/// <param name="Radius"> Радиус круга.</param>
		/// <param name="X"> X-координата точки.</param>
		/// <param name="Y"> Y-координата точки.</param>
		private bool InsideOf(SFPoint CPt, int Radius, int X, int Y)
		{
			SFPoint dP;
			bool result = false;
			dP = new SFPoint(X - CPt.X, Y - CPt.Y, 0);
			if (System.Math.Sqrt(System.Math.Pow(dP.X, 2) + System.Math.Pow(dP.Y, 2)) <= Radius)
				result = true;
			return result;
        }
        
        /// <summary>
		/// Устанавливает возможные состояния 3D Orbit через курсор. 
		/// </summary>
		/// <param name="X"> Координат курсора по оси Х.</param>
		/// <param name="Y"> Координат курсора по оси Y.</param>
		private void SetCursorState(int X, int Y)
		{
			s3DStates s = s3DStates.stateZ;
			if (InsideOf(ptCenter, this.bigRadius, X, Y))
				s = s3DStates.stateXY;
			if (InsideOf(ptHoriz[0], this.smallRadius, X, Y) || InsideOf(ptHoriz[1], this.smallRadius, X, Y))
				s = s3DStates.stateX;
			else if (InsideOf(ptVert[0], this.smallRadius, X, Y) || InsideOf(ptVert[1], this.smallRadius, X, Y))
				s = s3DStates.stateY;
			this.currentState = s;

			Assembly assembly = Assembly.GetExecutingAssembly();
			Cursor old = stateCursor;
			switch (s)
			{
				case s3DStates.stateX:
					this.Parent.Cursor = stateCursor = new Cursor(assembly.GetManifestResourceStream(assembly.GetName().Name + ".x.cur"));
					break;
				case s3DStates.stateY:
					this.Parent.Cursor = stateCursor = new Cursor(assembly.GetManifestResourceStream(assembly.GetName().Name + ".y.cur"));
					break;
				case s3DStates.stateZ:
					this.Parent.Cursor = stateCursor = new Cursor(assembly.GetManifestResourceStream(assembly.GetName().Name + ".z.cur"));
					break;
				case s3DStates.stateXY:
					this.Parent.Cursor = stateCursor = new Cursor(assembly.GetManifestResourceStream(assembly.GetName().Name + ".xy.cur"));
					break;
				default:
					this.Parent.Cursor = Cursors.Default;
					break;
			}
			// The cursor made for the state before is freed once the new one is shown.
			if (old != null && old != stateCursor)
				old.Dispose();
		}

		public virtual void OnMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && cADImage != null)
			{
				isMouseDown = false;
			}

			SetCursorState(e.X, e.Y);
		}

        /// <summary>
        /// Свойства виджета для формы приложения.
        /// </summary>
        public Control Parent;

        public bool visible;

        public int width;

        public int height;

        public void SetParent(Control aParent)
        {
            Parent = aParent;
            if (Parent != null)
            {
                this.width = Parent.ClientRectangle.Width;
                this.height = Parent.ClientRectangle.Height;
            }
        }

        /// <summary>
        /// Функция для включения 3D Orbit.
        /// </summary>
        public bool Enable3dOrbit()
        {
            if (this.Parent == null)
                return false;
            
            Parent.Paint += new PaintEventHandler(OnPaint);
            Parent.MouseDown += new MouseEventHandler(OnMouseDown);
            Parent.MouseUp += new MouseEventHandler(OnMouseUp);
            Parent.MouseMove += new MouseEventHandler(OnMouseMove);
            return true;
        }

		/// <summary>
		/// Функция для отключения 3D Orbit.
		/// </summary>
		public bool Disable3dOrbit()
		{
			if (this.Parent == null)
				return false;

			Parent.Paint -= new PaintEventHandler(OnPaint);
			Parent.MouseDown -= new MouseEventHandler(OnMouseDown);
			Parent.MouseUp -= new MouseEventHandler(OnMouseUp);
			Parent.MouseMove -= new MouseEventHandler(OnMouseMove);
			Parent.Cursor = Cursors.Default;
			return true;
		}
    }
}
