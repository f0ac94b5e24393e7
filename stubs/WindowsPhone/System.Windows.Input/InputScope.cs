// Stand-in of Silverlight for Windows Phone: the on-screen keyboard a text box asks for (the host types plain text).
using System.Collections;
using System.Collections.Generic;

namespace System.Windows.Input
{
    public enum InputScopeNameValue
    {
        Default,
        Number,
        Text,
        EmailNameOrAddress,
        Url
    }

    public class InputScopeName : DependencyObject
    {
        public InputScopeNameValue NameValue { get; set; }
    }

    public class InputScope : DependencyObject
    {
        private readonly List<object> _names = new List<object>();

        public IList Names
        {
            get { return _names; }
        }
    }
}

namespace System.Windows.Controls
{
    using System.Windows.Input;

    public partial class TextBox
    {
        public InputScope InputScope { get; set; }
    }
}
