using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
	/// <summary>
	/// Lifts shadows and pulls down highlights per pixel. Each pixel is weighted by a luminance
	/// that is pushed toward its blurred neighbourhood, so the boost follows local brightness
	/// rather than the single pixel.
	/// </summary>
	[EffectCategory(EffectCategory.CommonEffects, true, true)]
	public class ShadowHighlight : BaseEffect
	{
		#region Private variables

		/// <summary>
		/// Work variables
		/// </summary>
		private double _sAmount,     // Shadows amount
						_sTonalRange, // Shadows tonal range
						_sSaturation, // Shadows color saturation
						_hAmount,     // Highlights amount
						_hTonalRange, // Highlights tonal range
						_hSaturation, // Highlights color saturation
						_lcRadius,    // Blur radius for local contrast
						_lcIntensity, // Local contrast intensity
						_compression, // Color compression
						_rColorMask,  // Red color mask
						_gColorMask,  // Green color mask
						_bColorMask;  // Blue color mask

		/// <summary>
		/// Backing fields start at each configuration's default, so an effect whose properties are
		/// never set runs with those values.
		/// </summary>
		private double _shadowsAmountProperty = ShadowsAmountConfiguration.DefaultValue;
		private double _shadowsTonalRangeProperty = ShadowsTonalRangeConfiguration.DefaultValue;
		private double _shadowsSaturationProperty = ShadowsSaturationConfiguration.DefaultValue;
		private double _highlightsAmountProperty = HighlightsAmountConfiguration.DefaultValue;
		private double _highlightsTonalRangeProperty = HighlightsTonalRangeConfiguration.DefaultValue;
		private double _highlightsSaturationProperty = HighlightsSaturationConfiguration.DefaultValue;
		private double _localContrastRadiusProperty = LocalContrastRadiusConfiguration.DefaultValue;
		private double _localContrastIntensityProperty = LocalContrastIntensityConfiguration.DefaultValue;
		private double _compressionProperty = CompressionConfiguration.DefaultValue;
		private double _redColorMaskProperty = RedColorMaskConfiguration.DefaultValue;
		private double _greenColorMaskProperty = GreenColorMaskConfiguration.DefaultValue;
		private double _blueColorMaskProperty = BlueColorMaskConfiguration.DefaultValue;

		#endregion

		#region Property Configuration


		/// <summary>
		/// Configuration for the ShadowsAmount property.
		/// </summary>
		public static DoublePropertyConfiguration ShadowsAmountConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					100,
					0,
					200);
			}
		}

		/// <summary>
		/// Configuration for the ShadowsTonalRange property.
		/// </summary>
		public static DoublePropertyConfiguration ShadowsTonalRangeConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					100,
					0,
					100);
			}
		}

		/// <summary>
		/// Configuration for the ShadowsSaturation property.
		/// </summary>
		public static DoublePropertyConfiguration ShadowsSaturationConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					90,
					0,
					200);
			}
		}

		/// <summary>
		/// Configuration for the HighlightsAmount property.
		/// </summary>
		public static DoublePropertyConfiguration HighlightsAmountConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					0,
					0,
					200);
			}
		}

		/// <summary>
		/// Configuration for the HighlightsTonalRange property.
		/// </summary>
		public static DoublePropertyConfiguration HighlightsTonalRangeConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					20,
					0,
					100);
			}
		}

		/// <summary>
		/// Configuration for the HighlightsSaturation property.
		/// </summary>
		public static DoublePropertyConfiguration HighlightsSaturationConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					0,
					0,
					200);
			}
		}

		/// <summary>
		/// Configuration for the LocalContrastRadius property.
		/// </summary>
		public static DoublePropertyConfiguration LocalContrastRadiusConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					12,
					0,
					100);
			}
		}

		/// <summary>
		/// Configuration for the LocalContrastIntensity property.
		/// </summary>
		public static DoublePropertyConfiguration LocalContrastIntensityConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					75,
					0,
					100);
			}
		}

		/// <summary>
		/// Configuration for the Compression property.
		/// </summary>
		public static DoublePropertyConfiguration CompressionConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					50,
					0,
					100);
			}
		}

		/// <summary>
		/// Configuration for the RedColorMask property.
		/// </summary>
		public static DoublePropertyConfiguration RedColorMaskConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					100,
					0,
					200);
			}
		}

		/// <summary>
		/// Configuration for the GreenColorMask property.
		/// </summary>
		public static DoublePropertyConfiguration GreenColorMaskConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					100,
					0,
					200);
			}
		}

		/// <summary>
		/// Configuration for the BlueColorMask property.
		/// </summary>
		public static DoublePropertyConfiguration BlueColorMaskConfiguration
		{
			get
			{
				return new DoublePropertyConfiguration(
					100,
					0,
					200);
			}
		}

		#endregion

		#region Constructors

		public ShadowHighlight() { }
		public ShadowHighlight(WriteableBitmap bitmap) : base(bitmap) { }
		
		internal ShadowHighlight(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd) :
			base(master, bitmap, progressBegin, progressEnd)
		{ }

		#endregion

		#region Properties

		/// <summary>
		/// Shadows Amount
		/// </summary>
		public double ShadowsAmount
		{
			get
			{
				return _shadowsAmountProperty;
			}
			set
			{
				_shadowsAmountProperty = ShadowsAmountConfiguration.FixValue(value);
			}
		}

		/// <summary>
		/// Shadows TonalRange
		/// </summary>
		public double ShadowsTonalRange
		{
			get
			{
				return _shadowsTonalRangeProperty;
			}
			set
			{
				_shadowsTonalRangeProperty = ShadowsTonalRangeConfiguration.FixValue(value);
			}
		}

		/// <summary>
		/// Shadows Saturation
		/// </summary>
		public double ShadowsSaturation
		{
			get
			{
				return _shadowsSaturationProperty;
			}
			set
			{
				_shadowsSaturationProperty = ShadowsSaturationConfiguration.FixValue(value);
			}
		}

		/// <summary>
		/// Highlights Amount
		/// </summary>
		public double HighlightsAmount
		{
			get
			{
				return _highlightsAmountProperty;
			}
			set
			{
				_highlightsAmountProperty = HighlightsAmountConfiguration.FixValue(value);
			}
		}

		/// <summary>
		/// Highlights TonalRange
		/// </summary>
		public double HighlightsTonalRange
		{
			get
			{
				return _highlightsTonalRangeProperty;
			}
			set
			{
				_highlightsTonalRangeProperty = HighlightsTonalRangeConfiguration.FixValue(value);
			}
		}

		/// <summary>
		/// Highlights Saturation
		/// </summary>
		public double HighlightsSaturation
		{
			get
			{
				return _highlightsSaturationProperty;
			}
			set
			{
				_highlightsSaturationProperty = HighlightsSaturationConfiguration.FixValue(value);
			}
		}

		/// <summary>
		/// Blur radius for local contrast
		/// </summary>
		public double LocalContrastRadius
		{
			get
			{
				return _localContrastRadiusProperty;
			}
			set
			{
				_localContrastRadiusProperty = LocalContrastRadiusConfiguration.FixValue(value);
			}
		}

		/// <summary>
		/// Local contrast intensity
		/// </summary>
		public double LocalContrastIntensity
		{
			get
			{
				return _localContrastIntensityProperty;
			}
			set
			{
				_localContrastIntensityProperty = LocalContrastIntensityConfiguration.FixValue(value);
			}
		}

		/// <summary>
		/// Compression
		/// </summary>
		public double Compression
		{
			get
			{
				return _compressionProperty;
			}
			set
			{
				_compressionProperty = CompressionConfiguration.FixValue(value);
			}
		}

		/// <summary>
		/// Red color mask
		/// </summary>
		public double RedColorMask
		{
			get
			{
				return _redColorMaskProperty;
			}
			set
			{
				_redColorMaskProperty = RedColorMaskConfiguration.FixValue(value);
			}
		}

		/// <summary>
		/// Green color mask
		/// </summary>
		public double GreenColorMask
		{
			get
			{
				return _greenColorMaskProperty;
			}
			set
			{
				_greenColorMaskProperty = GreenColorMaskConfiguration.FixValue(value);
			}
		}

		/// <summary>
		/// Blue color mask
		/// </summary>
		public double BlueColorMask
		{
			get
			{
				return _blueColorMaskProperty;
			}
			set
			{
				_blueColorMaskProperty = BlueColorMaskConfiguration.FixValue(value);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Initialize work variables
		/// </summary>
		protected override void Initialize()
		{
			// Percentage settings become factors here: ShadowsAmount 100 gives 1.0 and Compression
			// 50 gives 5. Tonal ranges stay on a 0..100-style scale, with shadows stretched by
			// 1.1.
			_sAmount = ShadowsAmount / 100;
			_sTonalRange = ShadowsTonalRange * 1.1;
			_sSaturation = ShadowsSaturation / 100;
			_hAmount = HighlightsAmount / 100;
			_hTonalRange = HighlightsTonalRange * 1;
			_hSaturation = HighlightsSaturation / 100;

			_lcRadius = LocalContrastRadius;
			_lcIntensity = LocalContrastIntensity / 100;

			_compression = Compression / 10;

			_rColorMask = RedColorMask / 100;
			_gColorMask = GreenColorMask / 100;
			_bColorMask = BlueColorMask / 100;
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
			// The copy must be taken before the blur, which overwrites pixels in place; the loop
			// needs both the blurred and the unblurred value at each index.
			int[] original = (int[])pixels.Clone();

			UpdateProgress(1);

			// Blur the image in place; the unblurred pixels are kept in "original"
			var blurTool = new BoxBlur(this, bitmap, 1, 20) { Radius = MathHelper.Round(_lcRadius) };
			// The blur reports progress 1..20; the row loop below reports 20..100.
			blurTool.Apply();

			int index = 0;
			{
				//< Common operations>
				int o, so;
				byte or, og, ob, sr, sg, sb;
				double rO, gO, bO, O, S, sum, A, L, lcL;
				// A wider tonal range lowers the bias so more of the tonal scale gets a boost.
				// ShadowsTonalRange 100 becomes 110, giving 0.3 * (1 - 0.2) = 0.24; a range of 0
				// gives 0.9.
				double tonalBiasShadow = 0.3 * (1 + (100 - _sTonalRange) * 2 / 100);

				{
					//< Shadow work variable>
					double biasedL, maxK, k;
					double tonalBiasHighlight = 0.3 * (1 + (100 - _hTonalRange) * 2 / 100);
					// This turns the compression factor into the cap on the boost: Compression 50
					// gives 5, then (5 + 1) / 3 = 2. It writes the field, so the value depends on
					// Initialize having just run.
					_compression = (_compression + 1) / 3;

					{
						//< Highlight work variable>
						double hBiasedL, hMaxK, hK, p;
						double rs, rg, rh, gs, gg, gh, bs, bg, bh;
						double rGrade, rPk, rKp, rOut, gGrade, gPk, gKp, gOut, bGrade, bPk, bKp, bOut;

						// Cancellation is checked once per row. Rows not yet reached keep their
						// blurred values.
						for (double y = 0; y < height && !Cancelled; y++)
						{
							for (double x = 0; x < width; x++)
							{
								//<Blurred R, G, B value>
								o = pixels[index];
								// Each cast keeps only the low 8 bits of the shifted value, so
								// alpha is dropped here and forced opaque on write.
								or = (byte)(o >> 16);  // R value
								og = (byte)(o >> 8);  // G value
								ob = (byte)(o);       // B value

								//<Original R, G, B value>
								so = original[index];
								sr = (byte)(so >> 16);
								sg = (byte)(so >> 8);
								sb = (byte)(so);

								// Both averages use integer division before widening to double,
								// e.g. (10 + 10 + 11) / 3 = 10. A blurred average below 1
								// counts as 1, so the ratios below stay finite.
								O = Math.Max((or + og + ob) / 3, 1);
								S = (sr + sg + sb) / 3;
								A = O - S;
								// lcL slides from the original luminance toward the blurred one:
								// intensity 0 gives S, and 1 gives O.
								lcL = S + A * _lcIntensity;

								//<Color ratio>
								rO = or * _rColorMask / O;
								gO = og * _gColorMask / O;
								bO = ob * _bColorMask / O;
								// With all masks at 100 each ratio is a channel over the average,
								// so sum is about 1. Raising one mask boosts pixels whose blurred
								// colour leans toward that channel.
								sum = (rO + gO + bO) / 3;

								//<Shadow calculation>
								biasedL = Math.Max(50 / (lcL + 10) - tonalBiasShadow, 0);
								// The curve falls as lcL rises and is floored at 0, then capped by
								// compression. With bias 0.24 and cap 2, lcL 0 gives maxK 2 and k
								// = 3. lcL 100 gives 50 / 110 - 0.24 ≈ 0.21.
								maxK = Math.Min(_compression, biasedL);
								k = 1 + maxK * sum * _sAmount;

								// rs adds the luminance gain S * (k - 1) to the channel, and rg is
								// what remains of a proportional gain sr * k. Saturation 0 gives a
								// neutral lift, 1 gives exactly sr * k, and values in between
								// blend the two.
								rs = sr + S * (k - 1);
								rg = sr * k - rs;
								//for saturation.
								rh = rs + rg * _sSaturation;

								gs = sg + S * (k - 1);
								gg = sg * k - gs;
								gh = gs + gg * _sSaturation;

								bs = sb + S * (k - 1);
								bg = sb * k - bs;
								bh = bs + bg * _sSaturation;

								//<Highlight calculation>
								L = 255 - S;
								// This is the shadow curve measured from white instead of black:
								// lcL 255 gives 50 / 10 minus the highlight bias.
								hBiasedL = Math.Max(50 / (255 - lcL + 10) - tonalBiasHighlight, 0);
								hMaxK = Math.Min(_compression, hBiasedL);
								hK = 1 + hMaxK * sum * _hAmount;
								// HighlightsAmount 0 makes hK 1 and p 0, so the highlight stage
								// then leaves the shadow result unchanged.
								p = L * hK - L;

								//grade
								rGrade = S - (S - rh) * _hSaturation * hMaxK * sum;
								// With highlight saturation 0, rGrade is S and rKp becomes 1 - p /
								// S. The highlight reduction is then the same fraction for all
								// three channels.
								rPk = p + S - rGrade;
								rKp = 1 - rPk / rGrade;

								gGrade = S - (S - gh) * _hSaturation * hMaxK * sum;
								gPk = p + S - gGrade;
								gKp = 1 - gPk / gGrade;

								bGrade = S - (S - bh) * _hSaturation * hMaxK * sum;
								bPk = p + S - bGrade;
								bKp = 1 - bPk / bGrade;

								// Each output is the shadow-adjusted channel scaled by its
								// highlight factor.
								rOut = rh * rKp;
								gOut = gh * gKp;
								bOut = bh * bKp;

								or = MathHelper.ClampToByte(rOut);
								og = MathHelper.ClampToByte(gOut);
								ob = MathHelper.ClampToByte(bOut);
								pixels[index] = unchecked((int)0xFF000000) | (or << 16) | (og << 8) | ob;

								index++;
							}

							// Integer division can step past a multiple of 5 between rows, so not
							// every 5% step is reported.
							progress = (int)((y + 1) * 80 / height + 20);

							if (progress % 5 == 0)
								UpdateProgress(progress);
						}
					}
					// The unblurred copy is released once every row is done.
					GCHelper.Collect(original);
				}
			}
		}
		#endregion
	}
}
