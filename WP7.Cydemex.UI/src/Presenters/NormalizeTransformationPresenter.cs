using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// The normalize effect has no settings; the presenter supplies only the effect to apply.
    /// </summary>
    public class NormalizeTransformationPresenter : BaseEffectTransformationPresenter
    {
        public NormalizeTransformationPresenter(ITransformationView view)
            : base(view)
        {
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new Normalize();
        }
    }
}
