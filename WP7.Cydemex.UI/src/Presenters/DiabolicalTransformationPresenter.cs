/*
 * Applies the fixed Diabolical effect, with no adjustable parameters, by giving the base presenter
 * a new instance each time it asks.
 */
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    public class DiabolicalTransformationPresenter : BaseEffectTransformationPresenter
    {
        public DiabolicalTransformationPresenter(ITransformationView view)
            : base(view)
        {
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new Diabolical();
        }
    }

}
