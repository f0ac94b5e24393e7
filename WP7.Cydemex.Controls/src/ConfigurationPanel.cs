/*
 * Builds a settings editor inside the LayoutRoot grid, one configuration per grid row. Each Add
 * call checks the row limit, creates a control for the configuration's type in the row given by
 * CurrentRow, loads its start value from Settings.Current with the configuration's default as
 * fallback, and records a PropertyHolder under that row number. Change handlers on each control
 * save the new value under its settings key and raise ConfigurationUpdated with the row number.
 * SetValue and Reset push values back through those controls, and Clear empties the grid so rows
 * fill from zero again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WP7.Cydemex.PropertyModel;
using Microsoft.Phone.Controls;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.Controls
{
    public partial class ConfigurationPanel : UserControl
    {
        /// <summary>
        /// Ties one row to its configuration, the control that edits it and its settings key;
        /// SetValue casts Element to the control type implied by Property, so the two must match.
        /// </summary>
        private class PropertyHolder
        {
            public string Text { get; set; }
            public PropertyConfiguration Property { get; set; }
            public FrameworkElement Element { get; set; }
            public string SettingsKey { get; set; }
        }

        public event EventHandler<ConfigurationUpdatedEventArgs> ConfigurationUpdated;

        public ConfigurationPanel()
        {
            InitializeComponent();
            Properties = new Dictionary<int, PropertyHolder>();
            CurrentRow = 0;
        }

        /// <summary>
        /// Row the next added configuration goes into; it rises by one per completed Add and
        /// returns to zero on Clear.
        /// </summary>
        private int CurrentRow { get; set; }
        /// <summary>
        /// Keyed by grid row, so keys run 0, 1, 2 without gaps; Reset relies on that, and the same
        /// number is the Index reported in ConfigurationUpdated and taken by SetValue.
        /// </summary>
        private Dictionary<int, PropertyHolder> Properties { get; set; }

        public void AddConfiguration(string text, PropertyConfiguration configuration, string settingsKey = null)
        {
            // The limit is the number of row definitions in LayoutRoot; with five rows, the sixth
            // Add call throws here before any control is built.
            int maxRowCount = LayoutRoot.RowDefinitions.Count;
            if (CurrentRow >= maxRowCount)
                throw new InvalidOperationException("You cannot add more than " + maxRowCount.ToString() + " configurations.");

            // Chooses the editor by the runtime type of the configuration. Colors added this way
            // use the Normal palette format, and enum configurations end in
            // NotImplementedException because they need the key-to-label dictionary that
            // AddEnumConfiguration takes.
            if (configuration is Int32PropertyConfiguration)
            {
                InternalAddInt32Configuration(text, configuration as Int32PropertyConfiguration, settingsKey);
            }
            else if (configuration is DoublePropertyConfiguration)
            {
                InternalAddDoubleConfiguration(text, configuration as DoublePropertyConfiguration, settingsKey);
            }
            else if (configuration is BooleanPropertyConfiguration)
            {
                InternalAddBooleanConfiguration(text, configuration as BooleanPropertyConfiguration, settingsKey);
            }
            else if (configuration is ColorPropertyConfiguration)
            {
                InternalAddColorConfiguration(text, configuration as ColorPropertyConfiguration, ColorPalette.PaletteFormat.Normal, settingsKey);
            }
            else if (configuration is StringPropertyConfiguration)
            {
                InternalAddStringConfiguration(text, configuration as StringPropertyConfiguration, settingsKey);
            }
            else
                throw new NotImplementedException();
            // Counted only after the builder has placed its control and registered its holder
            // under the current row.
            CurrentRow++;
        }

        /// <summary>
        /// Same row check as AddConfiguration, but lets the caller pick the palette format.
        /// </summary>
        public void AddColorConfiguration(string text, ColorPropertyConfiguration configuration, ColorPalette.PaletteFormat format = ColorPalette.PaletteFormat.Normal, string settingsKey = null)
        {
            int maxRowCount = LayoutRoot.RowDefinitions.Count;
            if (CurrentRow >= maxRowCount)
                throw new InvalidOperationException("You cannot add more than " + maxRowCount.ToString() + " configurations.");

            InternalAddColorConfiguration(text, configuration, format, settingsKey);
            CurrentRow++;
        }

        /// <summary>
        /// Enum choices need a dictionary from each value to its shown label, so they have their
        /// own entry point; T carries through to the list picker items.
        /// </summary>
        public void AddEnumConfiguration<T>(string text, EnumPropertyConfiguration<T> configuration, Dictionary<T, string> dictionary, string settingsKey = null)
        {
            int maxRowCount = LayoutRoot.RowDefinitions.Count;
            if (CurrentRow >= maxRowCount)
                throw new InvalidOperationException("You cannot add more than " + maxRowCount.ToString() + " configurations.");

            InternalAddDictionaryConfiguration<T>(text, configuration, dictionary, settingsKey);
            CurrentRow++;
        }

        /// <summary>
        /// Puts each row back to its configuration default by walking row keys 0 to Count-1 through
        /// SetValue, which also saves the default where the row has a settings key. Any exception
        /// ends the walk without being reported.
        /// </summary>
        public void Reset()
        {
            try
            {
                for (int i = 0; i < Properties.Count; i++)
                {
                    SetValue(i, Properties[i].Property.DefaultValue);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Removes all controls and holders but keeps the grid's row definitions, so the full row
        /// count is available again.
        /// </summary>
        public void Clear()
        {
            LayoutRoot.Children.Clear();
            Properties.Clear();
            CurrentRow = 0;
        }

        /// <summary>
        /// Sets the control in row index to value after passing it through the configuration's
        /// FixValue, then saves the fixed value under the row's settings key. A missing row or a
        /// control of an unexpected type ends in an exception that is swallowed here.
        /// </summary>
        public void SetValue(int index, object value)
        {
            try
            {
                PropertyHolder holder = Properties[index];
                // Both numeric kinds are edited by an EditableSlider, whose Value is a double.
                if (holder.Property is Int32PropertyConfiguration || holder.Property is DoublePropertyConfiguration)
                {
                    (holder.Element as EditableSlider).Value = Convert.ToDouble(holder.Property.FixValue(value));
                }
                else if (holder.Property is BooleanPropertyConfiguration)
                {
                    (holder.Element as CheckBox).IsChecked = Convert.ToBoolean(holder.Property.FixValue(value));
                }
                else if (holder.Property is ColorPropertyConfiguration)
                {
                    (holder.Element as ColorPalette).SelectedColor = (Color)holder.Property.FixValue(value);
                }
                else if (holder.Property is StringPropertyConfiguration)
                {
                    (holder.Element as TextBox).Text = (string)holder.Property.FixValue(value);
                }
                else if (holder.Property.ToString().Contains("EnumPropertyConfiguration"))
                {
                    // Enum configurations are generic, so they are recognised by the text of
                    // ToString rather than an is check. Items are KeyValuePair entries whose text
                    // form is "[key, label]"; for key Red labelled Rouge the item reads "[Red,
                    // Rouge]", which starts with "[Red,". If no item matches, the selection stays
                    // as it was.
                    object actualValue = holder.Property.FixValue(value);
                    var listPicker = (holder.Element as ListPicker);
                    for (int i = 0; i < listPicker.Items.Count; i++)
                    {
                        string item = listPicker.Items[i].ToString();
                        if (item.StartsWith("[" + actualValue.ToString() + ","))
                        {
                            listPicker.SelectedIndex = i;
                            break;
                        }
                    }
                }

                // Skipped when the row was added without a settings key.
                if (!string.IsNullOrEmpty(holder.SettingsKey))
                    Settings.Current.SetValue(holder.SettingsKey, holder.Property.FixValue(value));
            }
            catch (Exception) { }
        }

        private void InternalAddInt32Configuration(string text, Int32PropertyConfiguration configuration, string settingsKey)
        {
            // Copied into a local so the change handler reports this row, not whatever CurrentRow
            // holds when the user later moves the slider.
            int myRow = CurrentRow;
            var slider = InstantiateNewSlider();
            // N0 shows whole numbers with group separators, matching the int that is saved.
            slider.DisplayFormat = "N0";
            slider.Minimum = configuration.MinValue;
            slider.Maximum = configuration.MaxValue;
            slider.DisplayTitle = text;
            AddToLayout(slider, 0, myRow, 2);
            // Attached before the start value is set, so that assignment can already save to
            // settings and raise ConfigurationUpdated. The double is cast to int, truncating 3.7
            // to 3.
            slider.ValueChanged += e =>
            {
                try
                {
                    Settings.Current.SetValue(settingsKey, (int)slider.Value);
                    OnConfigurationUpdated(new ConfigurationUpdatedEventArgs(myRow, (int)slider.Value));
                }
                catch (Exception) { }
            };
            // GetValue gets the configuration default as the fallback for the settings key.
            slider.Value = Settings.Current.GetValue<int>(settingsKey, configuration.DefaultValue);
            Properties.Add(myRow, new PropertyHolder { Text = text, Property = configuration, Element = slider, SettingsKey = settingsKey });
        }

        private void InternalAddDoubleConfiguration(string text, DoublePropertyConfiguration configuration, string settingsKey)
        {
            int myRow = CurrentRow;
            var slider = InstantiateNewSlider();
            // N0 rounds only the shown text: 2.6 displays as 3 while 2.6 is saved and reported.
            slider.DisplayFormat = "N0";
            slider.Minimum = configuration.MinValue;
            slider.Maximum = configuration.MaxValue;
            slider.DisplayTitle = text;
            AddToLayout(slider, 0, myRow, 2);
            slider.ValueChanged += e =>
            {
                try
                {
                    Settings.Current.SetValue(settingsKey, slider.Value);
                    OnConfigurationUpdated(new ConfigurationUpdatedEventArgs(myRow, slider.Value));
                }
                catch (Exception) { }
            };
            slider.Value = Settings.Current.GetValue<double>(settingsKey, configuration.DefaultValue);
            Properties.Add(myRow, new PropertyHolder { Text = text, Property = configuration, Element = slider, SettingsKey = settingsKey });
        }

        private void InternalAddBooleanConfiguration(string text, BooleanPropertyConfiguration configuration, string settingsKey)
        {
            int myRow = CurrentRow;
            var checkBox = InstantiateNewCheckBox();
            checkBox.Content = text;
            // Starting from null rather than false makes the start value below a change either
            // way, so Checked or Unchecked fires for false as well as for true.
            checkBox.IsChecked = null;
            AddToLayout(checkBox, 0, myRow, 2);
            // Each state has its own handler that saves and reports a fixed true or false.
            checkBox.Checked += (s,e) =>
            {
                try
                {
                    Settings.Current.SetValue(settingsKey, true);
                    OnConfigurationUpdated(new ConfigurationUpdatedEventArgs(myRow, true));
                }
                catch (Exception) { }
            };
            checkBox.Unchecked += (s,e) =>
            {
                try
                {
                    Settings.Current.SetValue(settingsKey, false);
                    OnConfigurationUpdated(new ConfigurationUpdatedEventArgs(myRow, false));
                }
                catch (Exception) { }
            };
            checkBox.IsChecked = Settings.Current.GetValue(settingsKey, configuration.DefaultValue);
            Properties.Add(myRow, new PropertyHolder { Text = text, Property = configuration, Element = checkBox, SettingsKey = settingsKey });
        }

        private void InternalAddColorConfiguration(string text, ColorPropertyConfiguration configuration, ColorPalette.PaletteFormat format, string settingsKey)
        {
            int myRow = CurrentRow;

            var holderStack = new StackPanel();
            holderStack.Margin = new Thickness(0);
            holderStack.Orientation = System.Windows.Controls.Orientation.Horizontal;
            // The label is optional; with empty text only the palette sits in the row.
            if (!text.Equals(String.Empty))
            {
                TextBlock textBlock = InstantiateNewTextBlock();
                textBlock.Margin = new Thickness(5, 0, 0, 0);
                textBlock.Text = text;
                holderStack.Children.Add(textBlock);
            }

            ColorPalette colorPalette = InstantiateNewColorPalette();
            colorPalette.Format = format;
            holderStack.Children.Add(colorPalette);
            
            // The stack spans both columns, but the holder keeps the palette itself as its element
            // so SetValue can cast it.
            AddToLayout(holderStack, 0, myRow, 2);
            colorPalette.SelectedColorChanged += (s,e) =>
            {
                try
                {
                    // e.NewValue is the palette's new color, saved and reported as is.
                    Settings.Current.SetValue(settingsKey, e.NewValue);
                    OnConfigurationUpdated(new ConfigurationUpdatedEventArgs(myRow, e.NewValue));
                }
                catch (Exception) { }
            };
            colorPalette.SelectedColor = Settings.Current.GetValue<Color>(settingsKey, configuration.DefaultValue);
            Properties.Add(myRow, new PropertyHolder { Text = text, Property = configuration, Element = colorPalette, SettingsKey = settingsKey });
        }

        private void InternalAddStringConfiguration(string text, StringPropertyConfiguration configuration, string settingsKey)
        {
            int myRow = CurrentRow;
            var textBlock = InstantiateNewTextBlock();
            // Label in column 0 and text box in column 1, unlike the spanning slider and check box
            // rows.
            textBlock.Text = string.Format("{0}: ", text);
            AddToLayout(textBlock, 0, myRow);

            var textBox = InstantiateNewTextBox();
            // The configuration's MaxLength bounds what the user can type.
            textBox.MaxLength = configuration.MaxLength;
            AddToLayout(textBox, 1, myRow);
            // Fires on each edit, so every keystroke saves the whole text and raises
            // ConfigurationUpdated.
            textBox.TextChanged += (s,e) =>
            {
                try
                {
                    Settings.Current.SetValue(settingsKey, textBox.Text);
                    OnConfigurationUpdated(new ConfigurationUpdatedEventArgs(myRow, textBox.Text));
                }
                catch (Exception) { }
            };
            textBox.Text = Settings.Current.GetValue(settingsKey, configuration.DefaultValue);
            Properties.Add(myRow, new PropertyHolder { Text = text, Property = configuration, Element = textBox, SettingsKey = settingsKey });
        }

        private void InternalAddDictionaryConfiguration<T>(string text, EnumPropertyConfiguration<T> configuration, Dictionary<T, string> dictionary, string settingsKey)
        {
            int myRow = CurrentRow;

            var listPicker = InstantiateNewListPicker();
            // Binding the dictionary makes each item a KeyValuePair; DisplayMemberPath shows its
            // Value as the label, while the Key is what gets saved.
            listPicker.ItemsSource = dictionary;
            listPicker.DisplayMemberPath = "Value";

            // Without text the picker fills both columns; with text it shares the row with a
            // label.
            if (text.Equals(string.Empty))
                AddToLayout(listPicker, 0, myRow, 2);
            else
            {
                TextBlock textBlock = InstantiateNewTextBlock();
                textBlock.Text = string.Format("{0}: ", text);
                AddToLayout(textBlock, 0, myRow);
                AddToLayout(listPicker, 1, myRow);
            }

            listPicker.SelectionChanged += (s, e) =>
            {
                try
                {
                    // SelectedItem is cast back to KeyValuePair<T, string>, and only its Key is
                    // saved and reported.
                    Settings.Current.SetValue(settingsKey, ((KeyValuePair<T, string>)listPicker.SelectedItem).Key);
                    OnConfigurationUpdated(new ConfigurationUpdatedEventArgs(myRow, ((KeyValuePair<T, string>)listPicker.SelectedItem).Key));
                }
                catch(Exception) { }
            };
            // A stored key that is not in the dictionary falls back to the default.
            var value = Settings.Current.GetValue(settingsKey, configuration.DefaultValue);
            if (!dictionary.ContainsKey(value))
                value = configuration.DefaultValue;
            // The picker selects by index, so this finds the key's position in the dictionary's
            // enumeration order. If the default is also absent, the first item stays selected.
            int selectedIndex = 0;
            int runningIndex = 0;
            foreach (T key in dictionary.Keys)
            {
                if(key.Equals(value))
                {
                    selectedIndex = runningIndex;
                    break;
                }
                runningIndex++;
            }
            listPicker.SelectedIndex = selectedIndex;

            Properties.Add(myRow, new PropertyHolder { Text = text, Property = configuration, Element = listPicker, SettingsKey = settingsKey });
        }

        /// <summary>
        /// Factories give each kind of control its shared margins and alignment.
        /// </summary>
        private TextBlock InstantiateNewTextBlock()
        {
            return new TextBlock
            {
                Margin = new Thickness(0, 10, 0, 10),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };
        }

        private EditableSlider InstantiateNewSlider()
        {
            return new EditableSlider
            {
                Height = 45,
                Margin = new Thickness(0, 10, 0, 10),
            };
        }

        private CheckBox InstantiateNewCheckBox()
        {
            return new CheckBox();
        }

        private ColorPalette InstantiateNewColorPalette()
        {
            return new ColorPalette();
        }

        private TextBox InstantiateNewTextBox()
        {
            return new TextBox
            {
                Margin = new Thickness(0, 0, 0, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
        }

        private ListPicker InstantiateNewListPicker()
        {
            return new ListPicker
            {
                Margin = new Thickness(12, 0, 12, 0),
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
        }

        /// <summary>
        /// Sets the grid attached properties before adding to LayoutRoot; columnSpan 2 makes a
        /// control fill both columns of its row.
        /// </summary>
        private void AddToLayout(FrameworkElement element, int column, int row, int columnSpan = 1, int rowSpan = 1)
        {
            Grid.SetColumn(element, column);
            Grid.SetRow(element, row);
            Grid.SetColumnSpan(element, columnSpan);
            Grid.SetRowSpan(element, rowSpan);
            LayoutRoot.Children.Add(element);
        }

        /// <summary>
        /// The null check covers the case of no subscribers, where raising the event would throw.
        /// </summary>
        private void OnConfigurationUpdated(ConfigurationUpdatedEventArgs args)
        {
            if (ConfigurationUpdated != null)
                ConfigurationUpdated(this, args);
        }
    }
}
