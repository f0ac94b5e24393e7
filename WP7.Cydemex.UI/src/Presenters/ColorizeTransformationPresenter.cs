/*
 * Turns the general Hsl effect into a colorize filter whose hue and saturation come from two
 * sliders. Initialize adds a ConfigurationPanel built from the Hsl hue and saturation
 * configurations. The update handler stores each changed value and requests a preview,
 * GetCydemexEffect builds an Hsl effect from them, and Release removes the panel.
 */
using System;
using System.Windows;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
  public class ColorizeTransformationPresenter : BaseEffectTransformationPresenter
  {
    /// <summary>
    /// These are compared with e.Index in the handler and follow the order in which the two
    /// configurations are added in Initialize.
    /// </summary>
    private const int HueIndex = 0;
    private const int SaturationIndex = 1;

    public ColorizeTransformationPresenter(ITransformationView view) : base(view)
    {
      IntervalBetweenUpdates = 10;
    }

    private double Hue { get; set; }
    private double Saturation { get; set; }
    private ConfigurationPanel ConfigurationPanel { get; set; }

    public override void Initialize()
    {
      base.Initialize();

      // The panel must exist before Release or Reset is called, since both use it without a check.
      ConfigurationPanel = new ConfigurationPanel();
      ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
      ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
      ConfigurationPanel.AddConfiguration(Strings.ColorizeHueParam, Hsl.HueConfiguration, "ColorizeHueConfigurationKey");
      ConfigurationPanel.AddConfiguration(Strings.ColorizeSaturationParam, Hsl.SaturationConfiguration, "ColorizeSaturationConfigurationKey");
      View.ConfigurationPanel.Children.Add(ConfigurationPanel);
    }

    public override void Release()
    {
      base.Release();

      View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
    }

    protected override BaseEffect GetCydemexEffect()
    {
      return new Hsl
               {
                 Colorize = true,
                 Hue = Hue,
                 Saturation = Saturation
               };
    }

    public override void Reset()
    {
      ConfigurationPanel.Reset();
    }

    private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
    {
      switch (e.Index)
      {
        case HueIndex:
          // A null value converts to 0, and the preview is still refreshed afterwards.
          Hue = Convert.ToDouble(e.NewValue);
          break;
        case SaturationIndex:
          Saturation = Convert.ToDouble(e.NewValue);
          break;
        default:
          // An unrecognised index throws before UpdatePreview, so the preview is left unchanged
          // for it.
          throw new InvalidOperationException();
      }

      UpdatePreview();
    }
  }
}
