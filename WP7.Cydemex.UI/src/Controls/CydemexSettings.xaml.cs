/*
 * Shows the app settings in a pivot with general, photo and watermark pages, and keeps every
 * control in step with AppSettings.Current. When the control loads, UserControl_Loaded picks the
 * starting pivot page, fills the three lists from enum-to-text dictionaries and hooks up the
 * code-subscribed handlers, then LoadSettings copies the stored values into the controls. After
 * that, each switch, slider, text box and list handler writes its new value straight back to
 * AppSettings.Current. Watermark handlers read the Watermark value, change one member and assign
 * it back through the setter. Nothing is written to storage until the control unloads and calls
 * Save.
 */
using System;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Utils;
using WP7.Cydemex.Controls;
using Microsoft.Phone.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace WP7.Cydemex.UI.Controls
{
    public partial class CydemexSettings
    {
        /// <summary>
        /// The member order gives the pivot index that UserControl_Loaded selects: General is 0,
        /// Photo is 1 and Watermark is 2.
        /// </summary>
        public enum SettingsPivot
        { 
			General,
			Photo,
			Watermark
		}

        /// <summary>
        /// Index of the pivot page to show on Loaded. It starts as the constructor argument, and
        /// after loading Pivot_SelectionChanged keeps it current, so a later Loaded reopens the
        /// page last shown.
        /// </summary>
        int _initialPivot;
        /// <summary>
        /// Stays false until the first Loaded, so Pivot_SelectionChanged cannot replace
        /// _initialPivot with selection changes the pivot raises before then.
        /// </summary>
        bool _pivotLoaded;

        public CydemexSettings(SettingsPivot initialPivot=SettingsPivot.General)
        {
            InitializeComponent();
            _pivotLoaded = false;
            // For example, SettingsPivot.Watermark is stored as 2 and later becomes
            // Pivot.SelectedIndex.
            _initialPivot = (int)initialPivot;
        }

        /// <summary>
        /// This takes a plain double rather than event args and is subscribed in
        /// UserControl_Loaded. The cast truncates, so 85.7 is stored as quality 85.
        /// </summary>
        private void QualitySlider_ValueChanged(Double newValue)
        {
            AppSettings.Current.JpegQuality = (int)newValue;
        }

        /// <summary>
        /// Turns pivot input back on once the slider releases the pointer, undoing the mouse-down
        /// handler below.
        /// </summary>
        private void QualitySlider_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Pivot.IsHitTestVisible = true;
        }

        /// <summary>
        /// While a slider is pressed, the pivot ignores hit testing, so a horizontal drag moves the
        /// slider instead of swiping to another page. The same pair of handlers exists for the font
        /// size and opacity sliders.
        /// </summary>
        private void QualitySlider_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Pivot.IsHitTestVisible = false;
        }

        /// <summary>
        /// Each switch has a Checked/Unchecked pair that writes a fixed true or false into
        /// AppSettings.Current. The pair also fires when LoadSettings sets IsChecked.
        /// </summary>
        private void EnableGpsSwitch_Checked(object sender, RoutedEventArgs e)
        {
			AppSettings.Current.EnableGps = true;
            }

        private void EnableGpsSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            AppSettings.Current.EnableGps = false;
        }

        private void ConfigurationPanelOnTopSwitch_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings.Current.ConfigurationPanelOnTop = true;
        }

        private void ConfigurationPanelOnTopSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            AppSettings.Current.ConfigurationPanelOnTop = false;
            }

        private void OptimizePhotoSwitch_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings.Current.OptimizeBitmap = true;
        }

        private void OptimizePhotoSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            AppSettings.Current.OptimizeBitmap = false;
        }

        private void RunUnderLockedScreenSwitch_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings.Current.RunUnderLockedScreen = true;
        }

        private void RunUnderLockedScreenSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            AppSettings.Current.RunUnderLockedScreen = false;
        }

        /// <summary>
        /// Runs on every keystroke and also when LoadSettings assigns Text, copying the whole box
        /// content each time.
        /// </summary>
        private void ArtistText_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            AppSettings.Current.ArtistName = ArtistText.Text;
        }

        private void FileNamePrefixText_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            AppSettings.Current.FileNamePrefix = FileNamePrefixText.Text;
        }

        /// <summary>
        /// Only Settings.Current.ClearEverything depends on the user pressing OK.
        /// AppSettings.Current.Reset, the history entry and the reload run whichever button was
        /// pressed.
        /// </summary>
        private void DefaultButton_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(Strings.CydemexSettingsClearMessage, Strings.AppTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                Settings.Current.ClearEverything();
            }

            AppSettings.Current.Reset();
            CydemexApplication.Instance.UserHistorySteps.Add("Reset");

            // Reload the user settings page
            LoadSettings();
        }

        /// <summary>
        /// SelectedItem is a KeyValuePair because the list's ItemsSource is a dictionary. If the
        /// cast fails, for example on a null selection, the exception is swallowed and the stored
        /// action stays unchanged.
        /// </summary>
        private void ActionAfterSaveList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                AppSettings.Current.ActionAfterSave = ((KeyValuePair<ActionAfterSave, string>)ActionAfterSaveList.SelectedItem).Key;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Setup order matters here: handlers are attached first and LoadSettings runs last, so the
        /// values it assigns raise those handlers and write the same values back.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _pivotLoaded = true;
            // _pivotLoaded is already true at this point, so the SelectionChanged raised by this
            // assignment stores the same index back into _initialPivot.
            Pivot.SelectedIndex = _initialPivot;

            // Optimize the phone to Tradeoff RAM/Speed
            if (DeviceInformation.HasMemoryLimitations)
            {
                // The switch is only hidden. LoadSettings still sets its IsChecked, and its
                // handlers still write OptimizeBitmap.
                this.OptimizePhotoSwitch.Visibility = Visibility.Collapsed;
            }

            // The slider raises a double-valued ValueChanged, which is why the handler takes the
            // new value directly.
            this.QualitySlider.ValueChanged += QualitySlider_ValueChanged;

            // Actions after photo was saved
            var actionAfterSave = new Dictionary<ActionAfterSave, string>()
                                      {
                                          {ActionAfterSave.NotDefined, Strings.CydemexSettingsActionAfterSaveNotDefined},
                                          {ActionAfterSave.None, Strings.CydemexSettingsActionAfterSaveNone},
                                          {ActionAfterSave.OpenSharePage, Strings.CydemexSettingsActionAfterSaveOpenSharePage},
                                          {ActionAfterSave.ShareOnFacebook, Strings.CydemexSettingsActionAfterSaveShareOnFacebook},
                                          {ActionAfterSave.ShareOnFlickr, Strings.CydemexSettingsActionAfterSaveShareOnFlickr},
                                          {ActionAfterSave.ShareOnTwitter, Strings.CydemexSettingsActionAfterSaveShareOnTwitter}
                                      };
            // Binding the dictionary makes each list item a KeyValuePair of enum value and display
            // text, which the SelectionChanged handlers unpack.
            ActionAfterSaveList.ItemsSource = actionAfterSave;
            this.ActionAfterSaveList.SelectionChanged += ActionAfterSaveList_SelectionChanged;

            // Fonts for watermark
            this.FontSizeSlider.ValueChanged += FontSizeSlider_ValueChanged;
            this.OpacitySlider.ValueChanged += OpacitySlider_ValueChanged;

            // These follow the same pattern as the action list: enum keys with localized display
            // text, and a handler subscribed right after the items are set.
            var verticalAlignments = new Dictionary<VerticalAlignment, string>()
                                      {
                                          {VerticalAlignment.Top, Strings.CydemexSettingsWatermarkVerticalAlignmentTop},
                                          {VerticalAlignment.Center, Strings.CydemexSettingsWatermarkVerticalAlignmentCenter},
                                          {VerticalAlignment.Bottom, Strings.CydemexSettingsWatermarkVerticalAlignmentBottom}
                                      };
            this.VerticalAlignmentList.ItemsSource = verticalAlignments;
            this.VerticalAlignmentList.SelectionChanged += VerticalAlignmentList_SelectionChanged;

            var horizontalAlignment = new Dictionary<HorizontalAlignment, string>()
                                      {
                                          {HorizontalAlignment.Left, Strings.CydemexSettingsWatermarkHorizontalAlignmentLeft},
                                          {HorizontalAlignment.Center, Strings.CydemexSettingsWatermarkHorizontalAlignmentCenter},
                                          {HorizontalAlignment.Right, Strings.CydemexSettingsWatermarkHorizontalAlignmentRight}
                                      };
            this.HorizontalAlignmentList.ItemsSource = horizontalAlignment;
            this.HorizontalAlignmentList.SelectionChanged += HorizontalAlignmentList_SelectionChanged;

            LoadSettings();
        }

        /// <summary>
        /// Called from UserControl_Loaded and after a reset. It requires the three list ItemsSource
        /// dictionaries to be set already, otherwise their selection steps throw and are skipped.
        /// </summary>
        private void LoadSettings()
        {
            // Load general settings
            RunUnderLockedScreenSwitch.IsChecked = AppSettings.Current.RunUnderLockedScreen;
            EnableGpsSwitch.IsChecked = AppSettings.Current.EnableGps;
            ConfigurationPanelOnTopSwitch.IsChecked = AppSettings.Current.ConfigurationPanelOnTop;

            // Load file settings
            OptimizePhotoSwitch.IsChecked = AppSettings.Current.OptimizeBitmap;
            QualitySlider.Value = AppSettings.Current.JpegQuality;

            // Load EXIF settings
            PersistExifDataSwitch.IsChecked = AppSettings.Current.PersistExifData;
            ArtistText.Text = AppSettings.Current.ArtistName;

            // Load storage settings
            FileNamePrefixText.Text = AppSettings.Current.FileNamePrefix;

            // Finds the position of the stored action among the dictionary keys, the same
            // enumeration the list shows. For example, ShareOnFacebook gives index 3. A value not
            // found leaves index 0.
            var actionAfterSave = this.ActionAfterSaveList.ItemsSource as Dictionary<ActionAfterSave, string>;
            // If ItemsSource is not the expected dictionary, the cast yields null and foreach
            // throws. The catch then leaves the list selection untouched.
            try
            {
                var selectedActionAfterSave = AppSettings.Current.ActionAfterSave;
                int selectedIndex = 0;
                int index = 0;
                foreach (var key in actionAfterSave.Keys)
                {
                    if (key.Equals(selectedActionAfterSave))
                    {
                        selectedIndex = index;
                        break;
                    }
                    index++;
                }

                ActionAfterSaveList.SelectedIndex = selectedIndex;
            }
            catch (Exception)
            { }

            // Watermark
            Watermark watermark = AppSettings.Current.Watermark;
            EnableOnSaveSwitch.IsChecked = watermark.EnableOnSave;
            EnableOnShareSwitch.IsChecked = watermark.EnableOnShare;
            WatermarkText.Text = watermark.Text;
            // Rebuilds the font from its stored name. FontChooser_SelectedFontChanged stores
            // FontFamily.Source, so the two round-trip.
            FontChooser.SelectedFontFamily = new FontFamily(watermark.FontFamilyName);
            FontSizeSlider.Value = watermark.FontSizeInPercent;
            BoldCheck.IsChecked = watermark.Bold;
            ItalicCheck.IsChecked = watermark.Italic;
            ColorPalette.SelectedColor = watermark.FontColor;
            OpacitySlider.Value = watermark.Opacity;
            // The same position lookup as the action list: for example, a stored Bottom selects
            // index 2, and an unmatched value selects index 0.
            var verticalAlignment = this.VerticalAlignmentList.ItemsSource as Dictionary<VerticalAlignment, string>;
            try
            {
                var selectedVerticalAlignment = watermark.VerticalAlignment;
                int selectedIndex = 0;
                int index = 0;
                foreach (var key in verticalAlignment.Keys)
                {
                    if (key.Equals(selectedVerticalAlignment))
                    {
                        selectedIndex = index;
                        break;
                    }
                    index++;
                }

                VerticalAlignmentList.SelectedIndex = selectedIndex;
            }
            catch (Exception)
            { }

            // The horizontal list uses the same lookup: Left gives 0, Center 1 and Right 2.
            var horizontalAlignment = this.HorizontalAlignmentList.ItemsSource as Dictionary<HorizontalAlignment, string>;
            try
            {
                var selectedHorizontalAlignment = watermark.HorizontalAlignment;
                int selectedIndex = 0;
                int index = 0;
                foreach (var key in horizontalAlignment.Keys)
                {
                    if (key.Equals(selectedHorizontalAlignment))
                    {
                        selectedIndex = index;
                        break;
                    }
                    index++;
                }

                HorizontalAlignmentList.SelectedIndex = selectedIndex;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Writes the whole Watermark back after changing one member, as every watermark handler
        /// here does. A change is therefore applied only by the setter assignment.
        /// </summary>
        private void OpacitySlider_ValueChanged(double newValue)
        {
            Watermark watermark = AppSettings.Current.Watermark;
            watermark.Opacity = newValue;
            AppSettings.Current.Watermark = watermark;
        }

        private void FontSizeSlider_ValueChanged(double newValue)
        {
            Watermark watermark = AppSettings.Current.Watermark;
            watermark.FontSizeInPercent = newValue;
            AppSettings.Current.Watermark = watermark;
            }

        private void PersistExifDataSwitch_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings.Current.PersistExifData = true;
        }

        private void PersistExifDataSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            AppSettings.Current.PersistExifData = false;
        }

        private void EnableOnSaveSwitch_Checked(object sender, RoutedEventArgs e)
        {
            Watermark watermark = AppSettings.Current.Watermark;
            watermark.EnableOnSave = true;
            AppSettings.Current.Watermark = watermark;
        }

        private void EnableOnSaveSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            Watermark watermark = AppSettings.Current.Watermark;
            watermark.EnableOnSave = false;
            AppSettings.Current.Watermark = watermark;
        }

        private void EnableOnShareSwitch_Checked(object sender, RoutedEventArgs e)
        {
            Watermark watermark = AppSettings.Current.Watermark;
            watermark.EnableOnShare = true;
            AppSettings.Current.Watermark = watermark;
        }

        private void EnableOnShareSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            Watermark watermark = AppSettings.Current.Watermark;
            watermark.EnableOnShare = false;
            AppSettings.Current.Watermark = watermark;
        }

        private void WatermarkText_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            Watermark watermark = AppSettings.Current.Watermark;
            watermark.Text = WatermarkText.Text;
            AppSettings.Current.Watermark = watermark;
        }

        /// <summary>
        /// Stores the font by its FontFamily.Source name, the form LoadSettings turns back into a
        /// FontFamily.
        /// </summary>
        private void FontChooser_SelectedFontChanged(object sender, System.EventArgs<FontFamily> e)
        {
            Watermark watermark = AppSettings.Current.Watermark;
            watermark.FontFamilyName = e.DataObject.Source;
            AppSettings.Current.Watermark = watermark;
        }

        private void FontSizeSlider_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Pivot.IsHitTestVisible = true;
        }

        private void FontSizeSlider_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Pivot.IsHitTestVisible = false;
        }

        private void OpacitySlider_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Pivot.IsHitTestVisible = true;
        }

        private void OpacitySlider_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Pivot.IsHitTestVisible = false;
        }

        /// <summary>
        /// As with the action list, a failed unboxing of SelectedItem is swallowed and the stored
        /// alignment is left as it was.
        /// </summary>
        private void VerticalAlignmentList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                Watermark watermark = AppSettings.Current.Watermark;
                watermark.VerticalAlignment = ((KeyValuePair<VerticalAlignment, string>)VerticalAlignmentList.SelectedItem).Key;
                AppSettings.Current.Watermark = watermark;
            }
            catch (Exception)
            { }
        }

        private void HorizontalAlignmentList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                Watermark watermark = AppSettings.Current.Watermark;
                watermark.HorizontalAlignment = ((KeyValuePair<HorizontalAlignment, string>)HorizontalAlignmentList.SelectedItem).Key;
                AppSettings.Current.Watermark = watermark;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Records the step in the user history before asking the main page to navigate to the
        /// watermark preview.
        /// </summary>
        private void ViewWatermarkButton_Click(object sender, RoutedEventArgs e)
        {
            CydemexApplication.Instance.UserHistorySteps.Add("Watermark preview");
            CydemexApplication.Instance.MainPage.NavigateToWatermarkPreview();
        }

        /// <summary>
        /// Takes the color from e.NewValue rather than reading ColorPalette.SelectedColor.
        /// </summary>
        private void ColorPalette_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            Watermark watermark = AppSettings.Current.Watermark;
            watermark.FontColor = e.NewValue;
            AppSettings.Current.Watermark = watermark;
        }

        private void BoldCheck_Checked(object sender, RoutedEventArgs e)
        {
            Watermark watermark = AppSettings.Current.Watermark;
            watermark.Bold = true;
            AppSettings.Current.Watermark = watermark;
        }

        private void BoldCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            Watermark watermark = AppSettings.Current.Watermark;
            watermark.Bold = false;
            AppSettings.Current.Watermark = watermark;
        }

        private void ItalicCheck_Checked(object sender, RoutedEventArgs e)
        {
            Watermark watermark = AppSettings.Current.Watermark;
            watermark.Italic = true;
            AppSettings.Current.Watermark = watermark;
        }

        private void ItalicCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            Watermark watermark = AppSettings.Current.Watermark;
            watermark.Italic = false;
            AppSettings.Current.Watermark = watermark;
        }

        /// <summary>
        /// This is the only point in this control where AppSettings.Current.Save is called. Every
        /// change made by the handlers above stays in memory until the control unloads.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            AppSettings.Current.Save();
        }

        /// <summary>
        /// Ignores selection changes until the first Loaded, then remembers the current page in
        /// _initialPivot.
        /// </summary>
        private void Pivot_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (_pivotLoaded)
                _initialPivot = this.Pivot.SelectedIndex;
        }
    }
}
