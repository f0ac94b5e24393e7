// Stand-in of Silverlight for Windows Phone: one type in each namespace that the project's files and generated parts import but call nothing from.
using System.IO;

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType)
        {
            Stream = stream;
            ContentType = contentType;
        }

        public Stream Stream { get; private set; }

        public string ContentType { get; private set; }
    }
}

namespace System.Windows.Ink
{
    public class Stroke : DependencyObject
    {
    }
}

namespace System.Windows.Automation
{
    public static class AutomationProperties
    {
    }
}

namespace System.Windows.Automation.Peers
{
    public abstract class AutomationPeer : DependencyObject
    {
    }
}

namespace System.Windows.Automation.Provider
{
    public interface IValueProvider
    {
    }
}
