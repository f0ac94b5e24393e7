/*
 * Lets the user pick a font and enter a caption for an instant camera effect and refreshes the
 * preview whenever either changes. Initialize builds a ConfigurationPanel with a text entry and an
 * enum choice for the font, labeled by a dictionary of display names, then adds the panel to the
 * view. The handler stores the new value and calls UpdatePreview, which gets an InstantCamera from
 * GetCydemexEffect.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    public class InstantCameraTransformationPresenter : BaseEffectTransformationPresenter
    {
        private const int FontFamilyIndex = 0;
        private const int TextIndex = 1;

        private InstantCamera.FontFamilyType FontFamily { get; set; }

        /// <summary>
        /// Text stays null until the panel reports a value, so GetCydemexEffect can pass null to
        /// the effect.
        /// </summary>
        private string Text { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public InstantCameraTransformationPresenter(ITransformationView view)
            : base(view)
        {
            IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;

            // Maps each of the four font choices to the display string shown for it in the panel.
            var fontNames = new Dictionary<InstantCamera.FontFamilyType, string>
                {
                    {InstantCamera.FontFamilyType.Scribble, Strings.InstantCameraScribbleFont},
                    {InstantCamera.FontFamilyType.Sweetie, Strings.InstantCameraSweetieFont},
                    {InstantCamera.FontFamilyType.Angelina, Strings.InstantCameraAngelinaFont},
                    {InstantCamera.FontFamilyType.Handwriting, Strings.InstantCameraHandwritingFont}
                };
            // This entry is added with an empty label, while the text entry below gets a localized
            // one.
            ConfigurationPanel.AddEnumConfiguration(string.Empty, InstantCamera.FontFamilyConfiguration, fontNames, "InstantCameraFontFamilyConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.InstantCameraTextParam, InstantCamera.TextConfiguration, "InstantCameraTextConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new InstantCamera { FontFamily = FontFamily, Text = Text };
        }

        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case FontFamilyIndex:
                    // This is an unboxing cast: NewValue must hold a boxed FontFamilyType value,
                    // and null throws NullReferenceException.
                    FontFamily = (InstantCamera.FontFamilyType)e.NewValue;
                    break;
                case TextIndex:
                    // This is a plain reference cast, so null passes through and any non-string
                    // value throws InvalidCastException.
                    Text = (string)e.NewValue;
                    break;
                default:
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
