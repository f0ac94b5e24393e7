using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// The photo frame effect is marked as having no settings, so it is applied with its default frame.
    /// </summary>
    public class PhotoFrameTransformationPresenter : BaseEffectTransformationPresenter
    {
        public PhotoFrameTransformationPresenter(ITransformationView view)
            : base(view)
        {
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new PhotoFrame();
        }
    }
}
