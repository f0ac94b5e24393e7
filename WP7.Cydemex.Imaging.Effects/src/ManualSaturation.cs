using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;
using WP7.Cydemex.Imaging;

namespace WP7.Cydemex.Imaging.Effects
{
	/// <summary>
	/// Applies a 3x3 colour matrix built from separate red, green and blue saturation amounts;
	/// alpha is always written opaque.
	/// </summary>
	[EffectCategory(EffectCategory.CommonEffects, true, true)]
	public class ManualSaturation : BaseEffect
	{
		#region Private variables

		/// <summary>
		/// Work variables
		/// </summary>
		double	_rr, _rg, _rb,
				_gr, _gg, _gb,
				_br, _bg, _bb;

		private double _amountRProperty = AmountRConfiguration.DefaultValue;
		private double _amountGProperty = AmountGConfiguration.DefaultValue;
		private double _amountBProperty = AmountBConfiguration.DefaultValue;

		#endregion

		#region Property Configuration

		/// <summary>
		/// Configuration for the AmountR property.
		/// </summary>
		public static DoublePropertyConfiguration AmountRConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					0,
					-100,
					100
					);
			}
		}

		/// <summary>
		/// Configuration for the AmountG property.
		/// </summary>
		public static DoublePropertyConfiguration AmountGConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					0,
					-100,
					100
					);
			}
		}

		/// <summary>
		/// Configuration for the AmountB property.
		/// </summary>
		public static DoublePropertyConfiguration AmountBConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					0,
					-100,
					100
					);
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public ManualSaturation() { }
		public ManualSaturation(WriteableBitmap bitmap) : base(bitmap) { }
		
		internal ManualSaturation(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd) :
			base(master, bitmap, progressBegin, progressEnd)
		{ }

		#endregion

		#region Properties

		public double AmountR
		{
			get
			{
				return _amountRProperty;
			}
			set
			{
				_amountRProperty = AmountRConfiguration.FixValue(value);
			}
		}

		public double AmountG
		{
			get
			{
				return _amountGProperty;
			}
			set
			{
				_amountGProperty = AmountGConfiguration.FixValue(value);
			}
		}

		public double AmountB
		{
			get
			{
				return _amountBProperty;
			}
			set
			{
				_amountBProperty = AmountBConfiguration.FixValue(value);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Initialize
		/// </summary>
		protected override void Initialize()
		{
			var matrix = new ColorMatrix();
			// Amounts become factors: -100 gives 0, 0 gives 1 (no change) and 100 gives 2.
			matrix.SetSaturationRgb((AmountR + 100) / 100, (AmountG + 100) / 100, (AmountB + 100) / 100, ColorMatrix.Order.AppendPre);

			// The first index is read as the input channel and the second as the output. Output
			// red is matrix[0,0] * r + matrix[1,0] * g + matrix[2,0] * b.
			_rr = matrix[0, 0]; _rg = matrix[1, 0]; _rb = matrix[2, 0];
			_gr = matrix[0, 1]; _gg = matrix[1, 1]; _gb = matrix[2, 1];
			_br = matrix[0, 2]; _bg = matrix[1, 2]; _bb = matrix[2, 2];
		}

		/// <summary>
		/// Describes the process of applying the effect to the pixel array. 
		/// This method should be overridden in any effect to control effect processing. 
		/// This method is called in an asynchronous thread, not in the UI thread. 
		/// When this method is called, the member variables have "immutable values", 
		/// and the pixel array contains the values to be updated.
		/// </summary>
		protected override void Execute()
		{
			var bitmap = Source;
			var pixels = bitmap.Pixels;
			int width = bitmap.PixelWidth;
			int height = bitmap.PixelHeight;
			int progress = 0;
			int index = 0;

			{
				int p;
				byte pr, pg, pb, nr, ng;

				for (double j = 0; j < height && !Cancelled; j++)
				{
					for (int i = 0; i < width; i++)
					{
						p = pixels[index];
						pr = (byte)(p >> 16);
						pg = (byte)(p >> 8);
						pb = (byte)(p);

						// New red and green go to temporaries because the original pr and pg are
						// still needed for blue. pb is overwritten only in the expression that
						// last reads it.
						nr = MathHelper.ClampToByte(pr * _rr + pg * _rg + pb * _rb);
						ng = MathHelper.ClampToByte(pr * _gr + pg * _gg + pb * _gb);
						pb = MathHelper.ClampToByte(pr * _br + pg * _bg + pb * _bb);
						pr = nr;
						pg = ng;

						pixels[index] = unchecked((int)0xFF000000) | (pr << 16) | (pg << 8) | pb;
						index++;
					}
					progress = (int)((j + 1) * 100 / height);
					if (progress % 5 == 0)
						UpdateProgress(progress);
				}
			}
		}
		#endregion
	}
}
