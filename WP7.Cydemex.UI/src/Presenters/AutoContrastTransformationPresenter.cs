/*
 * Supplies an AutoContrast effect to the shared effect presenter base; it has no adjustable
 * parameters, so it adds no configuration panel or touch handling.
 */
using System.Windows;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
  public class AutoContrastTransformationPresenter : BaseEffectTransformationPresenter
  {
    public AutoContrastTransformationPresenter(ITransformationView view) : base(view) {}
    
    protected override BaseEffect GetCydemexEffect()
    {
      return new AutoContrast();
    }
  }
}
