#pragma warning disable 1591

namespace WP7.Cydemex.UI.Controls {
    
    
    /// <summary>
    /// CydemexSettings
    /// </summary>
    public partial class CydemexSettings : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal Microsoft.Phone.Controls.Pivot Pivot;
        
        internal WP7.Cydemex.Controls.ToggleSwitchWithHint RunUnderLockedScreenSwitch;
        
        internal WP7.Cydemex.Controls.ToggleSwitchWithHint EnableGpsSwitch;
        
        internal Microsoft.Phone.Controls.ToggleSwitch ConfigurationPanelOnTopSwitch;
        
        internal WP7.Cydemex.Controls.ToggleSwitchWithHint OptimizePhotoSwitch;
        
        internal WP7.Cydemex.Controls.EditableSlider QualitySlider;
        
        internal Microsoft.Phone.Controls.ListPicker ActionAfterSaveList;
        
        internal WP7.Cydemex.Controls.ToggleSwitchWithHint PersistExifDataSwitch;
        
        internal WP7.Cydemex.Controls.TextBoxWithHint ArtistText;
        
        internal WP7.Cydemex.Controls.TextBoxWithHint FileNamePrefixText;
        
        internal System.Windows.Controls.ScrollViewer WatermarkScroll;
        
        internal WP7.Cydemex.Controls.ToggleSwitchWithHint EnableOnSaveSwitch;
        
        internal WP7.Cydemex.Controls.ToggleSwitchWithHint EnableOnShareSwitch;
        
        internal WP7.Cydemex.Controls.TextBoxWithHint WatermarkText;
        
        internal Microsoft.Phone.Controls.ListPicker VerticalAlignmentList;
        
        internal Microsoft.Phone.Controls.ListPicker HorizontalAlignmentList;
        
        internal WP7.Cydemex.Controls.FontChooser FontChooser;
        
        internal WP7.Cydemex.Controls.EditableSlider FontSizeSlider;
        
        internal System.Windows.Controls.CheckBox BoldCheck;
        
        internal System.Windows.Controls.CheckBox ItalicCheck;
        
        internal WP7.Cydemex.Controls.ColorPalette ColorPalette;
        
        internal WP7.Cydemex.Controls.EditableSlider OpacitySlider;
        
        internal System.Windows.Controls.Button ViewWatermarkButton;
        
        internal System.Windows.Controls.Button DefaultButton;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.UI;component/Controls/CydemexSettings.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.Pivot = ((Microsoft.Phone.Controls.Pivot)(this.FindName("Pivot")));
            this.RunUnderLockedScreenSwitch = ((WP7.Cydemex.Controls.ToggleSwitchWithHint)(this.FindName("RunUnderLockedScreenSwitch")));
            this.EnableGpsSwitch = ((WP7.Cydemex.Controls.ToggleSwitchWithHint)(this.FindName("EnableGpsSwitch")));
            this.ConfigurationPanelOnTopSwitch = ((Microsoft.Phone.Controls.ToggleSwitch)(this.FindName("ConfigurationPanelOnTopSwitch")));
            this.OptimizePhotoSwitch = ((WP7.Cydemex.Controls.ToggleSwitchWithHint)(this.FindName("OptimizePhotoSwitch")));
            this.QualitySlider = ((WP7.Cydemex.Controls.EditableSlider)(this.FindName("QualitySlider")));
            this.ActionAfterSaveList = ((Microsoft.Phone.Controls.ListPicker)(this.FindName("ActionAfterSaveList")));
            this.PersistExifDataSwitch = ((WP7.Cydemex.Controls.ToggleSwitchWithHint)(this.FindName("PersistExifDataSwitch")));
            this.ArtistText = ((WP7.Cydemex.Controls.TextBoxWithHint)(this.FindName("ArtistText")));
            this.FileNamePrefixText = ((WP7.Cydemex.Controls.TextBoxWithHint)(this.FindName("FileNamePrefixText")));
            this.WatermarkScroll = ((System.Windows.Controls.ScrollViewer)(this.FindName("WatermarkScroll")));
            this.EnableOnSaveSwitch = ((WP7.Cydemex.Controls.ToggleSwitchWithHint)(this.FindName("EnableOnSaveSwitch")));
            this.EnableOnShareSwitch = ((WP7.Cydemex.Controls.ToggleSwitchWithHint)(this.FindName("EnableOnShareSwitch")));
            this.WatermarkText = ((WP7.Cydemex.Controls.TextBoxWithHint)(this.FindName("WatermarkText")));
            this.VerticalAlignmentList = ((Microsoft.Phone.Controls.ListPicker)(this.FindName("VerticalAlignmentList")));
            this.HorizontalAlignmentList = ((Microsoft.Phone.Controls.ListPicker)(this.FindName("HorizontalAlignmentList")));
            this.FontChooser = ((WP7.Cydemex.Controls.FontChooser)(this.FindName("FontChooser")));
            this.FontSizeSlider = ((WP7.Cydemex.Controls.EditableSlider)(this.FindName("FontSizeSlider")));
            this.BoldCheck = ((System.Windows.Controls.CheckBox)(this.FindName("BoldCheck")));
            this.ItalicCheck = ((System.Windows.Controls.CheckBox)(this.FindName("ItalicCheck")));
            this.ColorPalette = ((WP7.Cydemex.Controls.ColorPalette)(this.FindName("ColorPalette")));
            this.OpacitySlider = ((WP7.Cydemex.Controls.EditableSlider)(this.FindName("OpacitySlider")));
            this.ViewWatermarkButton = ((System.Windows.Controls.Button)(this.FindName("ViewWatermarkButton")));
            this.DefaultButton = ((System.Windows.Controls.Button)(this.FindName("DefaultButton")));
        }
    }
}

#pragma warning restore 1591
