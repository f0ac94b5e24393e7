/*
 * Blurs the source bitmap by running two box blur passes over it in sequence, each created as a
 * child effect of this one. Radius is split between the two passes, and the progress range is
 * divided so the first pass reports from 1 to 50 and the second from 50 to 100.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
	[EffectCategory(EffectCategory.Blurs, true, true)]
	public class GaussianBlur : BaseEffect
	{
		#region Private variables

		private int _radiusProperty = RadiusConfiguration.DefaultValue;

		#endregion

		#region Property Configuration


		/// <summary>
		/// Configuration for the radius property.
		/// </summary>
		public static Int32PropertyConfiguration RadiusConfiguration
		{
			get
			{
				return new Int32PropertyConfiguration(
					5,
					0,
					50
					);
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public GaussianBlur() { }
		public GaussianBlur(WriteableBitmap bitmap) : base(bitmap) { }
		
		internal GaussianBlur(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd) :
			base(master, bitmap, progressBegin, progressEnd)
		{ }

		#endregion

		#region Properties

		/// <summary>
		/// Blur radius.
		/// </summary>
		public int Radius
		{
			get
			{
				return _radiusProperty;
			}
			set
			{
				_radiusProperty = RadiusConfiguration.FixValue(value);
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// Applies two box blur passes to the pixel array.
		/// </summary>
		protected override void Execute()
		{
			var bitmap = Source;

			BoxBlur blur = null;
			UpdateProgress(1);
			blur = new BoxBlur(this, bitmap, 1, 50);
			// Halving splits the radius between the passes. The second pass truncates, so Radius 6
			// gives passes of 3 and 3, and Radius 5 gives a second pass of 2.
			blur.Radius = MathHelper.Round(Radius / 2.0);
			blur.Apply();
			blur = new BoxBlur(this, bitmap, 50, 100);
			blur.Radius = (int)(Radius / 2.0);
			blur.Apply();
		}
		#endregion
	}
}
