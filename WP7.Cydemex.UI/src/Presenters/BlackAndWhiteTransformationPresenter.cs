/*
 * Lets the user tune a black-and-white conversion through three balance sliders and previews the
 * result. Initialize builds a ConfigurationPanel for the red, green and blue balances and adds it
 * to the view. Each slider change lands in ConfigurationPanel_ConfigurationUpdated, which stores
 * the value and asks for a preview refresh. GetCydemexEffect then builds a new BlackAndWhite
 * effect from the stored balances, and Release takes the panel back out of the view.
 */
using System;
using System.Windows;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
  public class BlackAndWhiteTransformationPresenter : BaseEffectTransformationPresenter
  {
    /// <summary>
    /// These constants are matched against e.Index in the update handler and follow the same order
    /// as the AddConfiguration calls in Initialize, so reordering those calls means renumbering
    /// these.
    /// </summary>
    private const int RedBalanceIndex = 0;
    private const int GreenBalanceIndex = 1;
    private const int BlueBalanceIndex = 2;

    public BlackAndWhiteTransformationPresenter(ITransformationView view) : base(view)
    {
      // Assigned in the constructor so the value is in place before Initialize or any preview
      // update runs.
      IntervalBetweenUpdates = 10;
    }

    private double RedBalance { get; set; }
    private double GreenBalance { get; set; }
    private double BlueBalance { get; set; }
    private ConfigurationPanel ConfigurationPanel { get; set; }

    ///<summary>
    ///Set up the underlying view with the model, and wire up events.
    ///</summary>
    public override void Initialize()
    {
      base.Initialize();

      ConfigurationPanel = new ConfigurationPanel();
      ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
      // Subscribing before the AddConfiguration calls puts the handler in place for any update the
      // panel raises while parameters are added.
      ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
      ConfigurationPanel.AddConfiguration(Strings.BlackAndWhiteRedBalanceParam, BlackAndWhite.RedBalanceConfiguration, "BlackAndWhiteRedBalanceConfigurationKey");
      ConfigurationPanel.AddConfiguration(Strings.BlackAndWhiteGreenBalanceParam, BlackAndWhite.GreenBalanceConfiguration, "BlackAndWhiteGreenBalanceConfigurationKey");
      ConfigurationPanel.AddConfiguration(Strings.BlackAndWhiteBlueBalanceParam, BlackAndWhite.BlueBalanceConfiguration, "BlackAndWhiteBlueBalanceConfigurationKey");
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
      return new BlackAndWhite
               {
                 RedBalance = RedBalance, 
                 GreenBalance = GreenBalance,
                 BlueBalance = BlueBalance
               };
    }

    public override void Reset()
    {
      // Reset and Release both use the panel created in Initialize, so they depend on Initialize
      // having run first.
      ConfigurationPanel.Reset();
    }

    private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
    {
      switch (e.Index)
      {
        case RedBalanceIndex:
          RedBalance = Convert.ToDouble(e.NewValue);
          break;
        case GreenBalanceIndex:
          GreenBalance = Convert.ToDouble(e.NewValue);
          break;
        case BlueBalanceIndex:
          BlueBalance = Convert.ToDouble(e.NewValue);
          break;
        default:
          // An unknown index throws before UpdatePreview, so no refresh happens for it.
          throw new InvalidOperationException();
      }

      UpdatePreview();
    }
  }
}
