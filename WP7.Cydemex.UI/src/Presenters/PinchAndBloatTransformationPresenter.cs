using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Presenters
{
  /// <summary>
  /// Screen for pinch and bloat. A drag moves the centre and a pinch sets the strength: fingers
  /// closing pinch, fingers opening bloat. A text block shows the current strength.
  /// </summary>
  public class PinchAndBloatTransformationPresenter : GesturedBaseEffectTransformationPresenter
  {
    public PinchAndBloatTransformationPresenter(ITransformationView view) : base(view) {}

    public override void Initialize()
    {
      base.Initialize();

      ParameterText = new TextBlock{ HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top};
      View.ConfigurationPanel.Children.Add(ParameterText);

      UpdateParameterText();
    }

    public override void Release()
    {
      base.Release();

      View.ConfigurationPanel.Children.Remove(ParameterText);
    }

    public override void Reset()
    {
      Center = PinchAndBloat.CenterConfiguration.DefaultValue;
      Strength = PinchAndBloat.StrengthConfiguration.DefaultValue;

      UpdatePreview();
    }

    protected override BaseEffect GetCydemexEffect()
    {
      return new PinchAndBloat {Center = Center, Strength = Strength};
    }

    protected override void OnGestureListenerDragStarted(DragStartedGestureEventArgs e)
    {
      View.HideHelp();
    }

    /// <summary>
    /// As in ZoomBlur, the offset from the preview's centre is halved and its vertical part
    /// negated back to image coordinates.
    /// </summary>
    protected override void OnGestureListenerDragDelta(DragDeltaGestureEventArgs e)
    {
      double x;
      double y;
      GestureUtils.GetRelativeDistanceFromCenter(e.GetPosition(View.PreviewImage), View.PreviewImage, out x, out y);

      Center = new Point(x/2d, -y/2d);
    }

    protected override void OnGestureListenerDragCompleted(DragCompletedGestureEventArgs e)
    {
      UpdatePreview();
    }

    protected override void OnGestureListenerPinchStarted(PinchStartedGestureEventArgs e)
    {
      View.HideHelp();

      PinchStartStrength = Strength;
    }

    /// <summary>
    /// Halving the finger distance adds 50 to the strength the pinch began with; doubling it
    /// takes 100 off.
    /// </summary>
    protected override void OnGestureListenerPinchDelta(PinchGestureEventArgs e)
    {
      Strength = PinchStartStrength + (1 - e.DistanceRatio)*100;
    }

    protected override void OnGestureListenerPinchCompleted(PinchGestureEventArgs e)
    {
      UpdatePreview();
    }

    private void UpdateParameterText()
    {
      ParameterText.Text = Strength.ToString("N");
    }

    private Point Center
    {
      get { return Settings.Current.GetValue<Point>("PinchAndBloatCenterConfigurationKey", PinchAndBloat.CenterConfiguration.DefaultValue); }
      set { Settings.Current.SetValue("PinchAndBloatCenterConfigurationKey", value); }
    }

    /// <summary>
    /// Stored clamped to the effect's range, so a long pinch does not run past it.
    /// </summary>
    private double Strength
    {
      get { return Settings.Current.GetValue("PinchAndBloatStrengthConfigurationKey", PinchAndBloat.StrengthConfiguration.DefaultValue); }
      set
      {
        Settings.Current.SetValue("PinchAndBloatStrengthConfigurationKey", PinchAndBloat.StrengthConfiguration.FixValue(value));
        UpdateParameterText();
      }
    }

    private double PinchStartStrength { get; set; }

    private TextBlock ParameterText { get; set; }
  }
}
