// Stand-in of Silverlight for Windows Phone: gives the Microsoft.Phone.Controls namespace a type until its controls are written; drop it when they land.
namespace Microsoft.Phone.Controls
{
    internal static class NamespacePlaceholder
    {
    }
}
