using System;
using System.Windows;
using WP7.Cydemex.Imaging;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
	[EffectCategory (EffectCategory.Pixelate)]
	public class Crystallize : BaseEffect
	{
		#region Static Members

		public static DoublePropertyConfiguration SizeConfiguration {
			get { return new DoublePropertyConfiguration (10.0, 0.0, 100.0); }
		}

		public static Int32PropertyConfiguration SeedConfiguration {
			get { return new Int32PropertyConfiguration (0); }
		}

		#endregion

		#region Property Fields

		private double _sizeProperty = SizeConfiguration.DefaultValue;
		private int _seedProperty = SeedConfiguration.DefaultValue;

		#endregion

		#region Constructors

		public Crystallize () : base ()
		{
		}

		public Crystallize (WriteableBitmap bitmap) : base (bitmap)
		{
		}

		internal Crystallize (BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
			: base (master, bitmap, progressBegin, progressEnd)
		{
		}

		#endregion

		#region Public Properties

		public double Size {
			get { return _sizeProperty; }
			set { _sizeProperty = SizeConfiguration.FixValue (value); }
		}

		public int Seed {
			get { return _seedProperty; }
			set { _seedProperty = SeedConfiguration.FixValue (value); }
		}

		#endregion

		#region Overrides

		protected override void Execute ()
		{
			var bmp = Source;
			int[] pixels = bmp.Pixels;
			int width = bmp.PixelWidth;
			int height = bmp.PixelHeight;
			int progress = 0;

			// Size 0 would make pointSize 0 and the grid divisions below would divide by zero, so
			// the bitmap is left unchanged instead.
			if (Size == 0)
				return;

			#region Create Source Data

			//Create source Bitmap:
			int[] srcBmp = (int[])pixels.Clone ();

			#endregion

			//Create random generator:
			var rand = new Random (Seed);

			//Calculate point size:
			var pointSize = (int)System.Math.Ceiling(Size * System.Math.Sqrt (width * width + height * height) / 500);
			// Cells grow with the image diagonal: 800x600 has diagonal 1000, so Size 10 gives
			// ceil(10*1000/500) = 20 px cells and seed offsets from -10 to 9.
			var halfPointSize = pointSize / 2;

			#region Calculate points

			//Create points and moves:
			int i, x, y;
			var points = new Point[width / pointSize + 1, height / pointSize + 1];
			// Each cell gets one seed, offset randomly and clamped into the image; the same Seed
			// gives the same layout.
			for (y = 0; y < height && !Cancelled; y += pointSize)
				for (x = 0; x < width; x += pointSize) {
					var pointX = MathHelper.Clamp (x + rand.Next (-halfPointSize, halfPointSize), 0, width - 1);
					var pointY = MathHelper.Clamp (y + rand.Next (-halfPointSize, halfPointSize), 0, height - 1);
					points [x / pointSize, y / pointSize] = new Point (pointX, pointY);
				}

			UpdateProgress (30);

			#endregion

			#region Main loop

			for (y = 0; y < height && !Cancelled; y++) {
				i = PixelOps.GetPixelPosition (width, height, 0, y);
				for (x = 0; x < width; x++) {
					// Colours come from the untouched copy, because pixels is overwritten in place
					// as the loop runs.
					pixels [i] = srcBmp [GetNearestPixelPosition (points, width, height, x, y, pointSize)];
					i++;
				}

				progress = (int)(((y + 1) * 70.0) / height + 30);
				if (progress % 5 == 0)
					UpdateProgress (progress);
			}

			//release first buffer:
			GCHelper.Collect (points, srcBmp);

			#endregion
		}

		/// <summary>
		/// Returns the source index of the nearest seed, checking only the cell holding (x, y) and
		/// its right, lower and lower-right neighbours.
		/// </summary>
		private int GetNearestPixelPosition (Point[,] points, int width, int height, int x, int y, int size)
		{
			int px, py, x0 = 0, y0 = 0;
			double min = Double.MaxValue;
			double dist;

			int gridX = points.GetLength (0), gridY = points.GetLength (1);

			for (int j = 0; j <= 1; j++) {
				py = y / size + j;

				for (int i = 0; i <= 1; i++) {
					px = x / size + i;

					// Neighbours past the grid edge are skipped; on equal distance the first cell
					// checked wins.
					if (!(px < 0 || px >= gridX || py < 0 || py >= gridY)) {
						var gridPoint = points [px, py];
						dist = MathHelper.Distance (x - gridPoint.X, y - gridPoint.Y);

						if (dist < min) {
							x0 = px;
							y0 = py;
							min = dist;
						}
					}
				}
			}

			return PixelOps.GetPixelPosition (width, height, (int)points [x0, y0].X, (int)points [x0, y0].Y);
		}

		#endregion
	}
}
