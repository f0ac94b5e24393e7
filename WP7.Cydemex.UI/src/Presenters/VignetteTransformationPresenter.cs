/*
 * Lets the user size a vignette by dragging on the preview instead of using sliders. The radius is
 * stored in Settings and shown in a TextBlock that is added to the configuration area. Touch down
 * and move recompute the radius from the finger's offset from the image centre, and touch up
 * rebuilds the preview. GetCydemexEffect builds a proportional Vignette from the current radius
 * with a fixed smoothness.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.Utils;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace WP7.Cydemex.UI.Presenters
{
  public class VignetteTransformationPresenter : GesturedBaseEffectTransformationPresenter
  {
    public VignetteTransformationPresenter(ITransformationView view) : base(view) {}

    public override void Initialize()
    {
      base.Initialize();

      ParameterText = new TextBlock{ HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top};
      View.ConfigurationPanel.Children.Add(ParameterText);

      View.PreviewImage.MouseLeftButtonDown += PreviewImage_MouseLeftButtonDown;
      View.PreviewImage.MouseMove += PreviewImage_MouseMove;
      View.PreviewImage.MouseLeftButtonUp += PreviewImage_MouseLeftButtonUp;
      View.PreviewImage.IsHitTestVisible = true;

      // Shows the stored radius straight away, before any touch.
      UpdateParameterText();
    }

    public override void Release()
    {
      base.Release();

      View.PreviewImage.IsHitTestVisible = false;
      View.PreviewImage.MouseLeftButtonDown -= PreviewImage_MouseLeftButtonDown;
      View.PreviewImage.MouseMove -= PreviewImage_MouseMove;
      View.PreviewImage.MouseLeftButtonUp -= PreviewImage_MouseLeftButtonUp;

      View.ConfigurationPanel.Children.Remove(ParameterText);
    }

    public override void Reset()
    {
      // Going through the setter also writes Settings and refreshes the text.
      Radius = Vignette.RadiusConfiguration.DefaultValue;

      UpdatePreview();
    }

    protected override BaseEffect GetCydemexEffect()
    {
      // Smoothness and IsProportional are fixed here; only the radius can be changed by the user.
      return new Vignette {Radius = Radius, Smoothness = 35, IsProportional = true};
    }

    private void UpdateParameters(MouseEventArgs e)
    {
      double x;
      double y;
      // Gets the touch offset from the centre of PreviewImage as relative x and y values.
      GestureUtils.GetRelativeDistanceFromCenter(e.GetPosition(View.PreviewImage), View.PreviewImage, out x, out y);

      // Both offsets are halved, their distance is taken and then scaled by MaxValue; for example,
      // offsets 0.6 and 0.8 become 0.3 and 0.4, whose Euclidean distance of 0.5 gives half of
      // MaxValue.
      Radius = MathHelper.Distance(x/2d, y/2d)*Vignette.RadiusConfiguration.MaxValue;
    }

    private void PreviewImage_MouseMove(object sender, MouseEventArgs e)
    {
      UpdateParameters(e);
    }

    private void PreviewImage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      View.HideHelp();
      
      UpdateParameters(e);
    }

    private void PreviewImage_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      UpdatePreview();
    }

    private void UpdateParameterText()
    {
      // The "N" format uses the current culture's group separator and shows two decimal places by
      // default.
      ParameterText.Text = Radius.ToString("N");
    }

    /// <summary>
    /// The setter calls UpdateParameterText, which needs ParameterText, and that exists only after
    /// Initialize has run.
    /// </summary>
    private double Radius 
    {
      get { return Settings.Current.GetValue("VignetteRadiusConfigurationKey", Vignette.RadiusConfiguration.DefaultValue); }
      set
      {
        // Every drag step writes Settings and updates the text, while the preview itself waits for
        // the touch to be released.
        Settings.Current.SetValue("VignetteRadiusConfigurationKey", value);
        UpdateParameterText();
      }
    }

    private TextBlock ParameterText { get; set; }
  }
}
