/*
 * Connects a lomography effect with two inputs to the transformation view. The amount comes from a
 * single ConfigurationPanel entry. The radius is set by dragging on the preview image and is kept
 * in Settings.Current rather than in a field. Initialize turns on hit testing and adds the pointer
 * handlers; Release turns hit testing off and removes them. Pressing hides the help and sets the
 * radius, moving sets it again, and releasing requests a preview. GetCydemexEffect reads both
 * values when it builds the effect.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Presenters
{
    public class LomographyTransformationPresenter : BaseEffectTransformationPresenter
    {
        private const int AmountIndex = 0;

        private double Amount { get; set; }
        /// <summary>
        /// Each read and write goes through Settings.Current under one key. When no value is
        /// stored, the read falls back to the radius default.
        /// </summary>
        private double Radius
        {
            get
            {
                return Settings.Current.GetValue<double>("LomographyRadiusConfigurationKey", Lomography.RadiusConfiguration.DefaultValue);
            }
            set
            {
                Settings.Current.SetValue("LomographyRadiusConfigurationKey", value);
            }
        }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public LomographyTransformationPresenter(ITransformationView view)
            : base(view)
        {
            this.IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            base.Initialize();

            this.ConfigurationPanel = new ConfigurationPanel()
            { 
                Margin = new Thickness(20, 0, 20, 10)
            };
            this.ConfigurationPanel.ConfigurationUpdated += this.ConfigurationPanel_ConfigurationUpdated;

            this.ConfigurationPanel.AddConfiguration(Strings.LomographyAmountParam, Lomography.AmountConfiguration, "LomographyAmountConfigurationKey");

            this.View.ConfigurationPanel.Children.Add(this.ConfigurationPanel);

            // Hit testing is turned on so the preview image gets the pointer events. Release turns
            // it off again.
            this.View.PreviewImage.IsHitTestVisible = true;
            this.View.PreviewImage.MouseLeftButtonDown += this.PreviewImage_MouseLeftButtonDown;
            this.View.PreviewImage.MouseMove += this.PreviewImage_MouseMove;
            this.View.PreviewImage.MouseLeftButtonUp += this.PreviewImage_MouseLeftButtonUp;
        }

        public override void Release()
        {
            base.Release();
            this.View.PreviewImage.IsHitTestVisible = false;
            // Each handler is removed so the image stops driving the radius after this presenter
            // is released.
            this.View.PreviewImage.MouseLeftButtonDown -= this.PreviewImage_MouseLeftButtonDown;
            this.View.PreviewImage.MouseMove -= this.PreviewImage_MouseMove;
            this.View.PreviewImage.MouseLeftButtonUp -= this.PreviewImage_MouseLeftButtonUp;
            this.View.ConfigurationPanel.Children.Remove(this.ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new Lomography()
            {
                Amount = this.Amount,
                Radius = this.Radius
            };
        }

        public override void Reset()
        {
            // The radius is not part of the panel, so it is reset by hand before the panel is
            // reset.
            this.Radius = Lomography.RadiusConfiguration.DefaultValue;
            this.ConfigurationPanel.Reset();
            // A preview is requested here to show the restored radius.
            this.UpdatePreview();
        }

        /// <summary>
        /// Turns a touch position into a radius. The offsets from the image centre are halved and
        /// passed to MathHelper.Distance, and the result is scaled by the radius maximum.
        /// </summary>
        private void UpdateParameters(MouseEventArgs e)
        {
            double x, y;

            GestureUtils.GetRelativeDistanceFromCenter(e.GetPosition(this.View.PreviewImage), this.View.PreviewImage,
                out x, out y);

            this.Radius = MathHelper.Distance(x / 2, y / 2) * Lomography.RadiusConfiguration.MaxValue;
        }

        #region Event Handlers

        void PreviewImage_MouseMove(object sender, MouseEventArgs e)
        {
            // Moving only stores the radius; the preview is not rebuilt on each move.
            this.UpdateParameters(e);
        }

        void PreviewImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Help is hidden when a drag starts, before the first radius is stored.
            this.View.HideHelp();
            this.UpdateParameters(e);
        }

        private void PreviewImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing is the one pointer event that requests a preview, so it shows the last
            // radius from the drag.
            this.UpdatePreview();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case AmountIndex:
                    this.Amount = Convert.ToDouble(e.NewValue);
                    break;

                default:
                    // Only index 0 exists. Any other index throws, and no preview is requested.
                    throw new InvalidOperationException();
            }

            this.UpdatePreview();
        }

        #endregion
    }
}
