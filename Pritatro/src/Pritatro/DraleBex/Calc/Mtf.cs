/*
 * Holds the measurements and pixel coordinates of one MTF region, plus the settings for a template
 * search. MtfRegion clamps each X coordinate into 0..imageWidth-1 and each Y coordinate into
 * 0..imageHeight-1, using the bounds in force at the moment of the write. Set the bounds first:
 * changing them later does not re-clamp coordinates already stored. SearchInfo works out its block
 * shift and step size each time a search size is assigned, so those values cannot be set on their
 * own.
 */
using OpenCvSharp;

namespace Pritatro.DraleBex.Calc
{
	public class MtfRegion
	{
		private double mtf;
		private double blackLevel;
		private double whiteLevel;
		private double blackDev;
		private double whiteDev;

		private double rot;

		private int status;

		private int x1;
		private int x2;
		private int x3;
		private int x4;
		private int x5;
		private int x6;
		private int x7;
		private int y1;
		private int y2;
		private int y3;
		private int y4;
		private int y5;
		private int y6;
		private int y7;

		private int maxX;
		private int maxY;

		/// <summary>
		/// Defaults to a 1x1 image, so any coordinate written before the bounds are raised is
		/// stored as 0.
		/// </summary>
		public MtfRegion()
		{
			maxX = 1;
			maxY = 1;
			status = 0;
		}

		/// <summary>
		/// Example: with new MtfRegion(640, 480), setting whiteX to 700 stores 639, and setting
		/// whiteX to -5 stores 0.
		/// </summary>
		public MtfRegion( int x, int y )
		{
			maxX = x;
			maxY = y;
			status = 0;
		}

		public double rotation
		{
			get { return rot; }
			set { rot = value; }
		}

		/// <summary>
		/// The clamp checks the upper bound first, so with maxX of 0 any value of 0 or more stores
		/// -1.
		/// </summary>
		public int mtfStartX
		{
			get { return x6; }
			set
			{
				if( value >= maxX )
					x6 = maxX - 1;
				else if( value < 0 )
					x6 = 0;
				else
					x6 = value;
			}
		}

		public int mtfStartY
		{
			get { return y6; }
			set
			{
				if( value >= maxY )
					y6 = maxY - 1;
				else if( value < 0 )
					y6 = 0;
				else
					y6 = value;
			}
		}

		public int mtfEndX
		{
			get { return x7; }
			set
			{
				if( value >= maxX )
					x7 = maxX - 1;
				else if( value < 0 )
					x7 = 0;
				else
					x7 = value;
			}
		}

		public int mtfEndY
		{
			get { return y7; }
			set
			{
				if( value >= maxY )
					y7 = maxY - 1;
				else if( value < 0 )
					y7 = 0;
				else
					y7 = value;
			}
		}

		/// <summary>
		/// Negative results are floored at 0.0; there is no upper limit.
		/// </summary>
		public double mtfCalc
		{
			get { return mtf; }
			set
			{
				if( value < 0.0 )
					value = 0.0;

				mtf = value;
			}
		}

		/// <summary>
		/// Clamped to 0..255, so an input of 300.0 reads back as 255.0.
		/// </summary>
		public double averageBlack
		{
			get { return blackLevel; }
			set
			{
				if( value < 0.0 )
					value = 0.0;

				if( value > 255.0 )
					value = 255.0;

				blackLevel = value;
			}
		}

		public double averageWhite
		{
			get { return whiteLevel; }
			set
			{
				if( value < 0.0 )
					value = 0.0;

				if( value > 255.0 )
					value = 255.0;

				whiteLevel = value;
			}
		}

		/// <summary>
		/// The standard deviations are stored unclamped, unlike the averages.
		/// </summary>
		public double blackStDev
		{
			get { return blackDev; }
			set { blackDev = value; }
		}

		public double whiteStDev
		{
			get { return whiteDev; }
			set { whiteDev = value; }
		}

		/// <summary>
		/// Shares the status field with errorCode, so writing either property changes both.
		/// </summary>
		public int regionStatus
		{
			get { return status; }
			set { status = value; }
		}

		public int whiteX
		{
			get { return x1; }
			set
			{
				if( value >= maxX )
					x1 = maxX - 1;
				else if( value < 0 )
					x1 = 0;
				else
					x1 = value;
			}
		}
		public int blackX
		{
			get { return x2; }
			set
			{
				if( value >= maxX )
					x2 = maxX - 1;
				else if( value < 0 )
					x2 = 0;
				else
					x2 = value;
			}
		}
		public int centerX
		{
			get { return x3; }
			set
			{
				if( value >= maxX )
					x3 = maxX - 1;
				else if( value < 0 )
					x3 = 0;
				else
					x3 = value;
			}
		}
		public int StartX
		{
			get { return x4; }
			set
			{
				if( value >= maxX )
					x4 = maxX - 1;
				else if( value < 0 )
					x4 = 0;
				else
					x4 = value;
			}
		}
		public int EndX
		{
			get { return x5; }
			set
			{
				if( value >= maxX )
					x5 = maxX - 1;
				else if( value < 0 )
					x5 = 0;
				else
					x5 = value;
			}
		}
		public int whiteY
		{
			get { return y1; }
			set
			{
				if( value >= maxY )
					y1 = maxY - 1;
				else if( value < 0 )
					y1 = 0;
				else
					y1 = value;
			}
		}
		public int blackY
		{
			get { return y2; }
			set
			{
				if( value >= maxY )
					y2 = maxY - 1;
				else if( value < 0 )
					y2 = 0;
				else
					y2 = value;
			}
		}
		public int centerY
		{
			get { return y3; }
			set
			{
				if( value >= maxY )
					y3 = maxY - 1;
				else if( value < 0 )
					y3 = 0;
				else
					y3 = value;
			}
		}
		public int StartY
		{
			get { return y4; }
			set
			{
				if( value >= maxY )
					y4 = maxY - 1;
				else if( value < 0 )
					y4 = 0;
				else
					y4 = value;
			}
		}
		public int EndY
		{
			get { return y5; }
			set
			{
				if( value >= maxY )
					y5 = maxY - 1;
				else if( value < 0 )
					y5 = 0;
				else
					y5 = value;
			}
		}
		/// <summary>
		/// Only later coordinate writes use the new value; stored coordinates may now lie outside
		/// it.
		/// </summary>
		public int imageHeight
		{
			get { return maxY; }
			set { maxY = value; }
		}
		public int imageWidth
		{
			get { return maxX; }
			set { maxX = value; }
		}
		/// <summary>
		/// Another name for the regionStatus value, backed by the same field.
		/// </summary>
		public int errorCode
		{
			get { return status; }
			set { status = value; }
		}
	}

	/// <summary>
	/// Search size per axis drives the derived block shift and step; image size and template path
	/// are stored as given.
	/// </summary>
	public class SearchInfo
	{
		int x_s;
		int y_s;
		int x_b;
		int y_b;
		int x_step;
		int y_step;

		int width;
		int height;

		string template;

		public int X_Search
		{
			get { return x_s; }
			set
			{
				x_s = value;
				// The casts truncate toward zero. Example: X_Search = 100 gives 100 / 5.34 ≈
				// 18.73, so block shift 18, and 100 * 0.33 = 33, so step 33.
				x_b = (int)( x_s / 5.34 );
				x_step = (int)( x_s * 0.33 );
			}
		}

		public int Y_Search
		{
			get { return y_s; }
			set
			{
				y_s = value;
				y_b = (int)( y_s / 5.34 );
				y_step = (int)( y_s * 0.33 );
			}
		}

		/// <summary>
		/// Read-only; it changes only when X_Search is assigned.
		/// </summary>
		public int X_BlockShift
		{
			get { return x_b; }
		}

		public int Y_BlockShift
		{
			get { return y_b; }
		}

		public int X_StepSize
		{
			get { return x_step; }
		}

		public int Y_StepSize
		{
			get { return y_step; }
		}

		/// <summary>
		/// Stored as given and not used to limit the search values.
		/// </summary>
		public int ImageWidth
		{
			get { return width; }
			set { width = value; }
		}

		public int ImageHeight
		{
			get { return height; }
			set { height = value; }
		}

		public string TemplatePath
		{
			get { return template; }
			set { template = value; }
		}
	}
}
