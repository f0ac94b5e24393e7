/*
 * Lets the user pick a colour by touching the preview, and tune how the selection effect treats
 * it. Tolerance, contrast and inverse come from a ConfigurationPanel, as in the other effect
 * presenters. The selected colour is read from and written to Settings under its own key and is
 * not part of the panel. Touch down and move sample the pixel under the finger into SelectedColor,
 * and touch up triggers the preview refresh. GetCydemexEffect combines that colour with the three
 * panel values into a ColorSelection effect.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.Utils;
using Color = System.Windows.Media.Color;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace WP7.Cydemex.UI.Presenters
{
  public class ColorSelectionTransformationPresenter : BaseEffectTransformationPresenter
  {
    /// <summary>
    /// These constants follow the order of the AddConfiguration calls in Initialize and are
    /// compared with e.Index in the handler.
    /// </summary>
    private const int ToleranceIndex = 0;
    private const int ContrastIndex = 1;
    private const int InverseIndex = 2;

    public ColorSelectionTransformationPresenter(ITransformationView view) : base(view)
    {
      IntervalBetweenUpdates = 10;
    }

    private double Tolerance { get; set; }
    private double Contrast { get; set; }
    private bool Inverse { get; set; }

    /// <summary>
    /// Every read goes to Settings and falls back to the effect's default colour when nothing is
    /// stored; there is no cached field, so Reset and touch sampling change the colour only by
    /// writing through the setter.
    /// </summary>
    private Color SelectedColor
    {
      get { return Settings.Current.GetValue("ColorSelectionSelectedColorConfigurationKey", ColorSelection.SelectedColorConfiguration.DefaultValue); }
      set { Settings.Current.SetValue("ColorSelectionSelectedColorConfigurationKey", value); }
    }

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
      ConfigurationPanel.AddConfiguration(Strings.ColorSelectionToleranceParameter, ColorSelection.ToleranceConfiguration, "ColorSelectionToleranceConfigurationKey");
      ConfigurationPanel.AddConfiguration(Strings.ColorSelectionContrastParameter, ColorSelection.ContrastConfiguration, "ColorSelectionContrastConfigurationKey");
      ConfigurationPanel.AddConfiguration(Strings.ColorSelectionInverseParameter, ColorSelection.InverseConfiguration, "ColorSelectionInverseConfigurationKey");
      View.ConfigurationPanel.Children.Add(ConfigurationPanel);

      // Mouse events for color picker
      View.PreviewImage.IsHitTestVisible = true;
      View.PreviewImage.MouseLeftButtonDown += PreviewImage_MouseLeftButtonDown;
      View.PreviewImage.MouseMove += PreviewImage_MouseMove;
      View.PreviewImage.MouseLeftButtonUp += PreviewImage_MouseLeftButtonUp;
    }

    ///<summary>
    ///Release any resources from the underlying view, and unwire events.
    ///</summary>
    public override void Release()
    {
      base.Release();

      // Undoes each change Initialize made to the shared PreviewImage, so a released presenter no
      // longer receives touches.
      View.PreviewImage.IsHitTestVisible = false;
      View.PreviewImage.MouseLeftButtonDown -= PreviewImage_MouseLeftButtonDown;
      View.PreviewImage.MouseMove -= PreviewImage_MouseMove;
      View.PreviewImage.MouseLeftButtonUp -= PreviewImage_MouseLeftButtonUp;

      View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
    }

    protected override BaseEffect GetCydemexEffect()
    {
      return new ColorSelection
               {
                 SelectedColor = SelectedColor,
                 Tolerance = Tolerance,
                 Contrast = Contrast,
                 Inverse = Inverse
               };
    }

    public override void Reset()
    {
      // The colour lives in Settings rather than in the panel, so ConfigurationPanel.Reset does
      // not touch it; it is restored here first.
      SelectedColor = ColorSelection.SelectedColorConfiguration.DefaultValue;

      ConfigurationPanel.Reset();

      // The explicit refresh makes the restored colour show even if ConfigurationPanel.Reset
      // raises no update.
      UpdatePreview();
    }

    private void UpdateSelectedColorParameter(MouseEventArgs e)
    {
      // The position is relative to PreviewImage and, once truncated to int, is used directly as a
      // pixel coordinate; for example, a touch at (12.7, 40.2) samples pixel (12, 40).
      Point touchPoint = e.GetPosition(View.PreviewImage);

      // Touches outside the bitmap's pixel bounds are ignored, and the previously selected colour
      // stays in place.
      if (!PixelOps.IsPixelInside(StaticBitmap.PixelWidth, StaticBitmap.PixelHeight, (int) touchPoint.X, (int) touchPoint.Y))
        return;

      Pixel pixel = PixelOps.GetPixel(StaticBitmap.Pixels,
                                  StaticBitmap.PixelWidth,
                                  StaticBitmap.PixelHeight,
                                  (int) touchPoint.X,
                                  (int) touchPoint.Y);

      // Writing the property stores the colour in Settings; the preview is not rebuilt here, only
      // when the touch is released.
      SelectedColor = Color.FromArgb(pixel.A, pixel.R, pixel.G, pixel.B);
    }

    private void PreviewImage_MouseMove(object sender, MouseEventArgs e)
    {
      // Update configuration value
      UpdateSelectedColorParameter(e);
    }

    private void PreviewImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Hiding the help on the first touch keeps it out of the way while the user drags to pick a
      // colour.
      View.HideHelp();

      // Update configuration value
      UpdateSelectedColorParameter(e);
    }

    private void PreviewImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      UpdatePreview();
    }

    private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
    {
      switch (e.Index)
      {
        case ToleranceIndex:
          Tolerance = Convert.ToDouble(e.NewValue);
          break;
        case ContrastIndex:
          Contrast = Convert.ToDouble(e.NewValue);
          break;
        case InverseIndex:
          // Convert.ToBoolean yields false for a null value.
          Inverse = Convert.ToBoolean(e.NewValue);
          break;
        default:
          throw new InvalidOperationException();
      }

      UpdatePreview();
    }
  }
}
