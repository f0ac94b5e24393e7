/*
 * Adds the sepia effect as a transformation, with all presenter behaviour coming from
 * BaseEffectTransformationPresenter.
 */
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using WP7.Cydemex.Adorners;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.PropertyModel;
using WP7.Cydemex.Sharing;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Controls;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.Utils;
using WP7.Cydemex.UI.Presenters;

namespace WP7.Cydemex.UI.Presenters
{
	public class SepiaTransformationPresenter : BaseEffectTransformationPresenter
	{
		public SepiaTransformationPresenter(ITransformationView view)
			: base(view)
		{
		}

		/// <summary>
		/// Returns a new Sepia instance on each call for the base presenter to apply.
		/// </summary>
		protected override BaseEffect GetCydemexEffect()
		{
			return new Sepia();
		}
	}
}
