#pragma warning disable 1591

namespace WP7.Cydemex.Controls {
    using Microsoft.Phone.Controls;
    using System;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Windows.Resources;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xaml", "4.0.0.0")]
    public partial class ToggleSwitchWithHint : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal Microsoft.Phone.Controls.ToggleSwitch SwitchControl;
        
        internal System.Windows.Controls.TextBlock HintText;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Windows.Markup.XamlILEmitter", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.Controls;component/ToggleSwitchWithHint.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.SwitchControl = ((Microsoft.Phone.Controls.ToggleSwitch)(this.FindName("SwitchControl")));
            this.HintText = ((System.Windows.Controls.TextBlock)(this.FindName("HintText")));
        }
    }
}

#pragma warning restore 1591
