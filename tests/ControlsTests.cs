/*
 * Builds ConfigurationPanels with one row of each kind and drives each row's control. It checks
 * the values the panel reports and stores in Settings, and that a panel rebuilt with the same keys
 * reads the stored values back. It also checks that FontChooser falls back to the system font for
 * a font it cannot find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using WP7.Cydemex.Controls;
using WP7.Cydemex.PropertyModel;
using WP7.Cydemex.Utils;
using Xunit;

namespace WP7.Cydemex.Tests
{
    /// <summary>
    /// Test classes in the same xUnit collection never run at the same time; this one shares "UI"
    /// with any other class so marked.
    /// </summary>
    [Collection("UI")]
    public class ControlsTests
    {
        /// <summary>
        /// Fills a panel as the presenters do: a double, an int, a bool, a colour and an enum row.
        /// </summary>
        private static ConfigurationPanel AddRows(string key)
        {
            ConfigurationPanel panel = new ConfigurationPanel();
            // Each row's setting key is the caller's key plus a suffix, so two panels built from
            // one key share their stored values.
            panel.AddConfiguration("Amount", new DoublePropertyConfiguration(5, 0, 10), key + "Double");
            panel.AddConfiguration("Radius", new Int32PropertyConfiguration(3, 1, 20), key + "Int");
            panel.AddConfiguration("Enabled", new BooleanPropertyConfiguration(false), key + "Bool");
            panel.AddColorConfiguration("Tint", new ColorPropertyConfiguration(Colors.Red), ColorPalette.PaletteFormat.Normal, key + "Color");
            panel.AddEnumConfiguration("Align", new EnumPropertyConfiguration<HorizontalAlignment>(HorizontalAlignment.Left),
                new Dictionary<HorizontalAlignment, string> { { HorizontalAlignment.Left, "L" }, { HorizontalAlignment.Center, "C" }, { HorizontalAlignment.Right, "R" } },
                key + "Enum");
            return panel;
        }

        private static T Row<T>(ConfigurationPanel panel, int row) where T : FrameworkElement
        {
            // Finds the control of type T placed in the given row of the LayoutRoot grid, either
            // directly or inside a StackPanel placed there; Single fails the test when there is
            // none or more than one.
            Grid grid = (Grid)panel.FindName("LayoutRoot");
            FrameworkElement[] cells = grid.Children.Cast<FrameworkElement>().Where(c => Grid.GetRow(c) == row).ToArray();
            return cells.OfType<T>().Concat(cells.OfType<StackPanel>().SelectMany(s => s.Children.OfType<T>())).Single();
        }

        [Fact]
        public void ChangingARowsControlStoresTheFixedValueAndReportsIt()
        {
            // A fresh key for each run keeps values stored by earlier runs or other tests out of
            // this one.
            string key = "ControlsTests" + Guid.NewGuid().ToString("N");
            ConfigurationPanel panel = AddRows(key);
            List<ConfigurationUpdatedEventArgs> updates = new List<ConfigurationUpdatedEventArgs>();
            panel.ConfigurationUpdated += (sender, e) => updates.Add(e);

            // The first two values lie beyond the row ranges (0..10 and 1..20), so the expected
            // stored and reported values are the maxima, 10 and 20. Index 2 of the enum row is the
            // third entry of its dictionary, Right.
            Row<EditableSlider>(panel, 0).Value = 25;
            panel.SetValue(1, 50);
            Row<CheckBox>(panel, 2).IsChecked = true;
            Row<ColorPalette>(panel, 3).SelectedColor = Colors.Blue;
            Row<ListPicker>(panel, 4).SelectedIndex = 2;

            Assert.Equal(new object[] { 10.0, 20, true, Colors.Blue, HorizontalAlignment.Right }, updates.Select(u => u.NewValue).ToArray());
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, updates.Select(u => u.Index).ToArray());
            // The int row is also shown by an EditableSlider, which holds its value as the double
            // 20.0.
            Assert.Equal(20.0, Row<EditableSlider>(panel, 1).Value);
            Assert.Equal(10.0, Settings.Current.GetValue(key + "Double", 0.0));
            Assert.Equal(20, Settings.Current.GetValue(key + "Int", 0));
            Assert.True(Settings.Current.GetValue(key + "Bool", false));
            Assert.Equal(Colors.Blue, Settings.Current.GetValue(key + "Color", Colors.Black));
            Assert.Equal(HorizontalAlignment.Right, Settings.Current.GetValue(key + "Enum", HorizontalAlignment.Left));
        }

        [Fact]
        public void ARowAddedAgainShowsTheValueStoredBefore()
        {
            string key = "ControlsTests" + Guid.NewGuid().ToString("N");
            ConfigurationPanel first = AddRows(key);
            Row<EditableSlider>(first, 0).Value = 7.5;
            Row<EditableSlider>(first, 1).Value = 12;
            Row<CheckBox>(first, 2).IsChecked = true;
            Row<ColorPalette>(first, 3).SelectedColor = Colors.Green;
            Row<ListPicker>(first, 4).SelectedIndex = 1;

            ConfigurationPanel second = AddRows(key);

            Assert.Equal(7.5, Row<EditableSlider>(second, 0).Value);
            Assert.Equal(12.0, Row<EditableSlider>(second, 1).Value);
            Assert.Equal(true, Row<CheckBox>(second, 2).IsChecked);
            Assert.Equal(Colors.Green, Row<ColorPalette>(second, 3).SelectedColor);
            Assert.Equal(1, Row<ListPicker>(second, 4).SelectedIndex);
        }

        [Fact]
        public void ChoosingAFontThatIsMissingSelectsTheSystemFont()
        {
            FontChooser chooser = new FontChooser();
            chooser.SelectedFontFamily = new FontFamily("Arial");

            chooser.SelectedFontFamily = new FontFamily("No Such Font");

            // Assert.Same: the chooser must hand back the very instance FontLogics gives, not an
            // equal new FontFamily.
            Assert.Same(FontLogics.Instance.PortableUserInterface, chooser.SelectedFontFamily);
        }
    }
}
