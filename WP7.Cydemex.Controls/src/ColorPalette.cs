/*
 * Holds the chosen colour in a plain field and raises SelectedColorChanged with the old and new
 * values whenever it is set to a different colour. Format has the single value Normal.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WP7.Cydemex.Controls
{
    /// <summary>
    /// A palette of colours to pick from; SelectedColorChanged tells the old and new colour.
    /// </summary>
    public class ColorPalette : Control
    {
        public enum PaletteFormat
        {
            Normal
        }

        private Color _selectedColor;

        public PaletteFormat Format { get; set; }

        public Color SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                // Setting the same colour again raises nothing, so a handler that sets it back
                // cannot loop.
                if (value == _selectedColor)
                    return;

                // Kept before overwriting so the event carries both colours.
                Color oldColor = _selectedColor;
                _selectedColor = value;
                if (SelectedColorChanged != null)
                    SelectedColorChanged(this, new RoutedPropertyChangedEventArgs<Color>(oldColor, value));
            }
        }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged;
    }
}
