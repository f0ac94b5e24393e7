/*
 * Lets the user set a Gaussian blur radius with a single slider and previews the result.
 * Initialize adds a one-entry ConfigurationPanel to the view. The update handler stores the slider
 * value and requests a preview, and GetCydemexEffect builds a GaussianBlur from the stored radius.
 * Release removes the panel again.
 */
using System;
using System.Windows;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
  public class BlurTransformationPresenter : BaseEffectTransformationPresenter
  {
    /// <summary>
    /// This is the index of the only configuration added in Initialize; the handler throws for any
    /// other index the panel reports.
    /// </summary>
    private const int RadiusIndex = 0;

    public BlurTransformationPresenter(ITransformationView view) : base(view)
    {
      IntervalBetweenUpdates = 10;
    }

    private double Radius { get; set; }
    private ConfigurationPanel ConfigurationPanel { get; set; }

    ///<summary>
    ///Set up the underlying view with the model, and wire up events.
    ///</summary>
    public override void Initialize()
    {
      base.Initialize();

      ConfigurationPanel = new ConfigurationPanel();
      ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
      ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
      ConfigurationPanel.AddConfiguration(Strings.BlurRadiusParam, GaussianBlur.RadiusConfiguration, "GaussianBlurRadiusConfigurationKey");
      View.ConfigurationPanel.Children.Add(ConfigurationPanel);
    }

    ///<summary>
    ///Release any resources from the underlying view.
    ///</summary>
    public override void Release()
    {
      base.Release();

      View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
    }

    protected override BaseEffect GetCydemexEffect()
    {
      // The stored radius is a double taken from the slider, and it goes through MathHelper.Round
      // before reaching GaussianBlur.
      return new GaussianBlur {Radius = MathHelper.Round(Radius)};
    }

    public override void Reset()
    {
      ConfigurationPanel.Reset();
    }

    private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
    {
      switch (e.Index)
      {
        case RadiusIndex:
          // A null value converts to 0 here, and UpdatePreview then runs with that radius.
          Radius = Convert.ToDouble(e.NewValue);
          break;
        default:
          throw new InvalidOperationException();
      }

      UpdatePreview();
    }
  }
}
