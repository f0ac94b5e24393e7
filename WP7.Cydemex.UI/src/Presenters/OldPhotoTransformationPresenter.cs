/*
 * Supplies the old-photo effect to the shared effect presenter; its only override returns a new
 * OldPhoto effect on every call, so no effect state is kept between calls.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using WP7.Cydemex.Controls;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.UI.Presenters
{
    public class OldPhotoTransformationPresenter : BaseEffectTransformationPresenter
    {
        #region Constructor

        public OldPhotoTransformationPresenter(ITransformationView view) : 
			base(view)
		{
		}

        #endregion

        #region ITransformationPresenter members

        protected override BaseEffect GetCydemexEffect()
        {
            return new Imaging.Effects.OldPhoto();
        }

        #endregion
    }
}
