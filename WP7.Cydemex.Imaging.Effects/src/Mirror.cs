using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
	/// <summary>
	/// Copies one half of the image over the other half as its reflection, left to right, top to
	/// bottom or both. The Invert flags choose which half survives by flipping the whole image
	/// first.
	/// </summary>
	[EffectCategory(EffectCategory.Geometric, true, true)]
	public class Mirror : BaseEffect
	{
		#region Private variables

		private bool _horizontalProperty = HorizontalConfiguration.DefaultValue;
		private bool _verticalProperty = VerticalConfiguration.DefaultValue;
		private bool _invertXAxisProperty = InvertXAxisConfiguration.DefaultValue;
		private bool _invertYAxisProperty = InvertYAxisConfiguration.DefaultValue;

		#endregion

		#region Property Configuration


		/// <summary>
		/// Configuration for the horizontal property.
		/// </summary>
		public static BooleanPropertyConfiguration HorizontalConfiguration
		{
			get
			{
				return new BooleanPropertyConfiguration(
					false);
			}
		}

		/// <summary>
		/// Configuration for the Vertical property.
		/// </summary>
		public static BooleanPropertyConfiguration VerticalConfiguration
		{
			get
			{
				return new BooleanPropertyConfiguration(
					false);
			}
		}

		/// <summary>
		/// Configuration for the InvertXAxis property.
		/// </summary>
		public static BooleanPropertyConfiguration InvertXAxisConfiguration
		{
			get
			{
				return new BooleanPropertyConfiguration(
					false);
			}
		}

		/// <summary>
		/// Configuration for the InvertYAxis property.
		/// </summary>
		public static BooleanPropertyConfiguration InvertYAxisConfiguration
		{
			get
			{
				return new BooleanPropertyConfiguration(
					false);
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public Mirror() { }
		public Mirror(WriteableBitmap bitmap) : base(bitmap) { }
		
		internal Mirror(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd) :
			base(master, bitmap, progressBegin, progressEnd)
		{ }

		#endregion

		#region Properties

		/// <summary>
		/// Flip horizontally
		/// </summary>
		public bool Horizontal
		{
			get
			{
				return _horizontalProperty;
			}
			set
			{
				_horizontalProperty = HorizontalConfiguration.FixValue(value);
			}
		}
		/// <summary>
		/// Flip vertically
		/// </summary>
		public bool Vertical
		{
			get
			{
				return _verticalProperty;
			}
			set
			{
				_verticalProperty = VerticalConfiguration.FixValue(value);
			}
		}
		/// <summary>
		/// Invert XAxis
		/// </summary>
		public bool InvertXAxis
		{
			get
			{
				return _invertXAxisProperty;
			}
			set
			{
				_invertXAxisProperty = InvertXAxisConfiguration.FixValue(value);
			}
		}
		/// <summary>
		/// Invert YAxis
		/// </summary>
		public bool InvertYAxis
		{
			get
			{
				return _invertYAxisProperty;
			}
			set
			{
				_invertYAxisProperty = InvertYAxisConfiguration.FixValue(value);
			}
		}

		#endregion

		#region Methods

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
			// The pre-flip applies only to axes that are also enabled; an Invert flag on its own
			// changes nothing.
			if ((InvertXAxis && Horizontal) || (InvertYAxis && Vertical))
			{
				WriteableBitmap flip = null;
				// Flip is called inside CrossThreadContext rather than directly on this worker
				// thread.
				CrossThreadContext(() =>
				{
					flip = BitmapOps.Flip(bitmap, (InvertXAxis && Horizontal), (InvertYAxis && Vertical));
				});
				// This needs the delegate to have finished by the time CrossThreadContext returns,
				// because flip stays null until then. The copy goes into the source array so the
				// passes below read the flipped pixels.
				Array.Copy(flip.Pixels, bitmap.Pixels, bitmap.Pixels.Length);
				GCHelper.Collect(flip);
			}

			int[] pixels = bitmap.Pixels;
			int width = bitmap.PixelWidth;
			int height = bitmap.PixelHeight;
			int progress = 0;
			int sourceIndex, targetIndex;
			int left, right, top, bottom;
			bool flipX = Horizontal;
			bool flipY = Vertical;

			if (flipX)
			{
				// With odd widths the centre column copies itself; width 5 writes columns 2..4
				// from 2, 1 and 0.
				left = width / 2;
				top = 0;
				right = width;
				bottom = height;
				for (int y = top; y < bottom && !Cancelled; y++)
				{
					// targetIndex is advanced by one per column rather than recomputed.
					targetIndex = PixelOps.GetPixelPosition(width, height, left, y);
					for (int x = left; x < right; x++)
					{
						sourceIndex = PixelOps.GetPixelPosition(width, height, width - x - 1, y);
						pixels[targetIndex] = pixels[sourceIndex];
						targetIndex++;
					}
					// The horizontal pass covers progress 0..50 and the vertical pass 50..100. The
					// vertical pass starts at the middle row, so its first report is about 75.
					progress = (int)((y + 1) * 50 / height);
					if (progress % 5 == 0)
						UpdateProgress(progress);
				}
			}
			// This runs after the horizontal pass, so with both on, the bottom half receives the
			// already mirrored top rows and all four quadrants match.
			if (flipY)
			{
				left = 0;
				top = height / 2;
				right = width;
				bottom = height;
				for (int y = top; y < bottom && !Cancelled; y++)
				{
					targetIndex = PixelOps.GetPixelPosition(width, height, left, y);
					for (int x = left; x < right; x++)
					{
						sourceIndex = PixelOps.GetPixelPosition(width, height, x, height - y - 1);
						pixels[targetIndex] = pixels[sourceIndex];
						targetIndex++;
					}
					progress = (int)((y + 1) * 50 / height + 50);
					if (progress % 5 == 0)
						UpdateProgress(progress);
				}
			}
		}
		#endregion
	}
}
