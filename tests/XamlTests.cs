/*
 * Checks that TextBoxWithHint builds its named parts from XAML and raises its own TextChanged when
 * text is set in its inner TextBox.
 */
using System.Windows;
using System.Windows.Controls;
using WP7.Cydemex.Controls;
using Xunit;

namespace WP7.Cydemex.Tests
{
    public class XamlTests
    {
        [Fact]
        public void TextBoxWithHintIsBuiltFromItsXamlAndForwardsTyping()
        {
            TextBoxWithHint control = new TextBoxWithHint();
            string raised = null;
            // The handler records the control's Text at the moment the event fires.
            control.TextChanged += (sender, e) => raised = control.Text;

            TextBlock header = (TextBlock)control.FindName("HeaderControl");
            TextBlock hint = (TextBlock)control.FindName("HintControl");
            TextBox text = (TextBox)control.FindName("TextControl");
            text.Text = "typed";

            Assert.Equal(Visibility.Collapsed, hint.Visibility);
            Assert.Equal(TextWrapping.Wrap, text.TextWrapping);
            Assert.Equal(1, Grid.GetRow(text));
            Assert.Equal(2, Grid.GetRow(hint));
            // The header's parent is a panel whose parent is the control itself.
            Assert.Same(control, ((FrameworkElement)header.Parent).Parent);
            Assert.Equal("typed", raised);
        }
    }
}
