/*
 * Lets the user choose a new pixel size for the application's current bitmap, then resizes it.
 * SetSource reads the source size and any size saved by the last resize. Initialize builds a
 * width/height grid with a lock-proportions check box. The text handlers clean, clamp and
 * cross-sync the two boxes, detaching the opposite handler while they write. ChangeUnit recomputes
 * the limits and the box text when the lock changes. ApplyTransformation swaps in a resized copy,
 * stores the size and raises Success or Fail. Initialize must run before Reset, ChangeUnit or the
 * handlers, because they use its controls.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Utils;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.UI.Assets;
using System.Windows.Input;

namespace WP7.Cydemex.UI.Presenters
{
    public class ResizeTransformationPresenter : ITransformationPresenter
    {
        #region Fields

        /// <summary>
        /// Raised by OnSuccess after the shared bitmap has been replaced.
        /// </summary>
        public event EventHandler Success;
        /// <summary>
        /// Raised for a non-positive size or for any exception during ApplyTransformation.
        /// </summary>
        public event EventHandler Fail;

        #endregion

        #region Enumerations

        /// <summary>
        /// Units the text boxes can hold; in Percentage the boxes show a percent of the original
        /// size, while NewWidth and NewHeight stay in pixels.
        /// </summary>
        private enum Unit 
        {
            Pixels = 0,
            Percentage
        }

        #endregion

        #region Properties

        /// <summary>
        /// Pixel bound for each side: 2000 unless SetSource raises it to the larger side of a
        /// bigger source.
        /// </summary>
        private int DefaultMaxWidth { get; set; }

        private int DefaultMaxHeight { get; set; }

        /// <summary>
        /// Pixel size of the source given to SetSource; every ratio and percentage is taken against
        /// it.
        /// </summary>
        private int OriginalWidth { get; set; }

        private int OriginalHeight { get; set; }

        /// <summary>
        /// Clamp for the box values in the selected unit; the text handlers apply it only in Pixels
        /// mode.
        /// </summary>
        private int MaxWidth { get; set; }

        private int MaxHeight { get; set; }

        /// <summary>
        /// Target size in pixels that ApplyTransformation uses.
        /// </summary>
        private int NewWidth { get; set; }

        private int NewHeight { get; set; }

        /// <summary>
        /// When true, editing one box rewrites the other to keep the original aspect ratio.
        /// </summary>
        private bool ConstrainProportions { get; set; }

        private bool ClipSize { get; set; }

        private Unit SelectedUnit { get; set; }

        /// <summary>
        /// Persisted through Settings, so the next SetSource starts from the size of the last
        /// resize; null until one has been saved.
        /// </summary>
        private int? LastSavedWidth
        {
            get
            {
                return Settings.Current.GetValue<int?>("ResizeLastSavedWidthKey", null);
            }
            set
            {
                Settings.Current.SetValue("ResizeLastSavedWidthKey", value);
            }
        }

        private int? LastSavedHeight
        {
            get
            {
                return Settings.Current.GetValue<int?>("ResizeLastSavedHeightKey", null);
            }
            set
            {
                Settings.Current.SetValue("ResizeLastSavedHeightKey", value);
            }
        }

        private Grid ResizeGrid { get; set; }

        private TextBox WidthTextBox { get; set; }

        private TextBox HeightTextBox { get; set; }

        private CheckBox ConstrainProportionsCheck { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Starts with a 2000 by 2000 pixel limit, locked proportions and Pixels; the sizes stay
        /// zero until SetSource runs in Initialize.
        /// </summary>
        public ResizeTransformationPresenter(ITransformationView view)
        {
            View = view;
            IsRunning = false;

            DefaultMaxWidth = 2000;
            DefaultMaxHeight = 2000;
            OriginalWidth = 0;
            OriginalHeight = 0;
            MaxWidth = DefaultMaxWidth;
            MaxHeight = DefaultMaxHeight;
            NewWidth = 0;
            NewHeight = 0;
            ConstrainProportions = true;
            ClipSize = false;
            SelectedUnit = Unit.Pixels;

            // ReconfigureApplicationBar is virtual and does nothing in this class.
            this.ReconfigureApplicationBar();
        }

        /// <summary>
        /// Release touches View and ResizeGrid; the empty catch keeps any exception from leaving
        /// the finalizer.
        /// </summary>
        ~ResizeTransformationPresenter()
        {
            try
            {
                Release();
            }
            catch { }
        }
        #endregion

        #region ITransformationPresenter members

        public ITransformationView View { get; set; }

        /// <summary>
        /// True only while ApplyTransformation runs; its finally block sets it back.
        /// </summary>
        public bool IsRunning { get; protected set; }

        public virtual void Initialize()
        {
            // The bitmap is loaded before the boxes are built, so the original size and the
            // starting NewWidth/NewHeight are known when the boxes are filled.
            CydemexApplication.Instance.UserHistorySteps.Add("Resize");
            View.ConfigurationPanel.Visibility = Visibility.Visible;
            this.SetSource(CydemexApplication.Instance.Bitmap);

            // Number input scopes request the numeric keyboard for both boxes.
            InputScope widthInputScope = new InputScope();
            widthInputScope.Names.Add(new InputScopeName() { NameValue = InputScopeNameValue.Number });

            InputScope heightInputScope = new InputScope();
            heightInputScope.Names.Add(new InputScopeName() { NameValue = InputScopeNameValue.Number });

            // Three auto-height rows (width, height, check box) and three columns: a label, a
            // stretching box and a "px" suffix.
            this.ResizeGrid = new Grid();
            this.ResizeGrid.Margin = new Thickness(20, 0, 20, 10);

            this.ResizeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            this.ResizeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            this.ResizeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            this.ResizeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            this.ResizeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            this.ResizeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

            TextBlock widthTextBlock = new TextBlock() { Text = Strings.ResizeWidthText, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(widthTextBlock, 0);
            Grid.SetRow(widthTextBlock, 0);
            this.ResizeGrid.Children.Add(widthTextBlock);

            // The handler is attached only after Text is set in the initializer, so the starting
            // value does not pass through it.
            this.WidthTextBox = new TextBox() { Text = this.NewWidth.ToString(), HorizontalContentAlignment = HorizontalAlignment.Right, VerticalContentAlignment = VerticalAlignment.Center, InputScope = widthInputScope };
            this.WidthTextBox.TextChanged += new TextChangedEventHandler(WidthTextBox_TextChanged);

            Grid.SetColumn(this.WidthTextBox, 1);
            Grid.SetRow(this.WidthTextBox, 0);
            this.ResizeGrid.Children.Add(this.WidthTextBox);

            TextBlock pixelWidthTextBlock = new TextBlock() { Text = "px", HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(pixelWidthTextBlock, 2);
            Grid.SetRow(pixelWidthTextBlock, 0);
            this.ResizeGrid.Children.Add(pixelWidthTextBlock);


            TextBlock heightTextBlock = new TextBlock() { Text = Strings.ResizeHeightText, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(heightTextBlock, 0);
            Grid.SetRow(heightTextBlock, 1);
            this.ResizeGrid.Children.Add(heightTextBlock);

            this.HeightTextBox = new TextBox() { Text = this.NewHeight.ToString(), HorizontalContentAlignment = HorizontalAlignment.Right, VerticalContentAlignment = VerticalAlignment.Center, InputScope = heightInputScope };
            this.HeightTextBox.TextChanged += new TextChangedEventHandler(HeightTextBox_TextChanged);

            Grid.SetColumn(this.HeightTextBox, 1);
            Grid.SetRow(this.HeightTextBox, 1);
            this.ResizeGrid.Children.Add(this.HeightTextBox);

            TextBlock pixelHeightTextBlock = new TextBlock() { Text = "px", HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(pixelHeightTextBlock, 2);
            Grid.SetRow(pixelHeightTextBlock, 1);
            this.ResizeGrid.Children.Add(pixelHeightTextBlock);

            // Ticking or clearing the box reruns ChangeUnit with the current unit, so the limits
            // and the height follow the new lock state.
            this.ConstrainProportionsCheck = new CheckBox() { Content = Strings.ResizeConstrainProportionsText, IsChecked = this.ConstrainProportions };
            this.ConstrainProportionsCheck.Checked += (sender, args) =>
                {
                    this.ConstrainProportions = true;
                    this.ChangeUnit(this.SelectedUnit);
                };
            this.ConstrainProportionsCheck.Unchecked += (sender, args) =>
                {
                    this.ConstrainProportions = false;
                    this.ChangeUnit(this.SelectedUnit);
                };

            Grid.SetColumn(this.ConstrainProportionsCheck, 0);
            Grid.SetRow(this.ConstrainProportionsCheck, 2);
            Grid.SetColumnSpan(this.ConstrainProportionsCheck, 3);
            this.ResizeGrid.Children.Add(this.ConstrainProportionsCheck);

            // Placed in row 1, column 0 of the configuration panel through Grid attached
            // properties.
            Grid.SetColumn(this.ResizeGrid, 0);
            Grid.SetRow(this.ResizeGrid, 1);
            View.ConfigurationPanel.Children.Add(this.ResizeGrid);

            // Locked proportions scale the pixel limits from the start, as ticking the box does.
            if (this.ConstrainProportions)
                this.ChangeUnit(this.SelectedUnit);
        }

        /// <summary>
        /// Strips non-digits, treats an empty box as 0 and, in Pixels mode, clamps to MaxHeight.
        /// Example: with a 1000×500 source, MaxHeight 1000 and the lock on, typing 1200 gives
        /// NewHeight 1000 and NewWidth 1000 × (1000 / 500) = 2000.
        /// </summary>
        void HeightTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string text = this.RemoveNonDigits(this.HeightTextBox.Text);
            if (text.Equals(string.Empty))
                text = "0";

            int value;
            if (int.TryParse(text, out value))
            {
                if (SelectedUnit == Unit.Pixels)
                    value = Math.Min(value, this.MaxHeight);

                if (this.NewHeight != value)
                {
                    this.NewHeight = value;
                    if (this.ConstrainProportions)
                    {
                        // The width handler is detached while the width box is written, so that
                        // write does not run it and push a value back into the height.
                        this.WidthTextBox.TextChanged -= new TextChangedEventHandler(WidthTextBox_TextChanged);
                        double updateRatio = (double)NewHeight / (double)OriginalHeight;
                        NewWidth = (int)(OriginalWidth * updateRatio);
                        this.WidthTextBox.Text = this.NewWidth.ToString();
                        this.WidthTextBox.TextChanged += new TextChangedEventHandler(WidthTextBox_TextChanged);
                    }
                }

                // If TryParse fails, for example on digits too large for int, NewHeight is kept
                // and only the stripped digits are written back.
                text = value.ToString();
            }

            // Writing the cleaned text fires this handler again; that second pass finds the same
            // value and text and stops. The caret moves to the end, except for "0", which is
            // selected so the next digit replaces it.
            if (!text.Equals(this.HeightTextBox.Text))
            {
                this.HeightTextBox.Text = text;
                if (!text.Equals("0"))
                {
                    this.HeightTextBox.SelectionStart = text.Length;
                    this.HeightTextBox.SelectionLength = 0;
                }
                else
                    this.HeightTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Mirror of the height handler with the roles swapped: clamps to MaxWidth and, when the
        /// lock is on, sets NewHeight from NewWidth / OriginalWidth.
        /// </summary>
        void WidthTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string text = this.RemoveNonDigits(this.WidthTextBox.Text);
            if (text.Equals(string.Empty))
                text = "0";

            int value;
            if (int.TryParse(text, out value))
            {
                if (SelectedUnit == Unit.Pixels)
                    value = Math.Min(value, this.MaxWidth);

                if (this.NewWidth != value)
                {
                    this.NewWidth = value;
                    if (this.ConstrainProportions)
                    {
                        this.HeightTextBox.TextChanged -= new TextChangedEventHandler(HeightTextBox_TextChanged);
                        double updateRatio = (double)NewWidth / (double)OriginalWidth;
                        NewHeight = (int)(OriginalHeight * updateRatio);
                        this.HeightTextBox.Text = this.NewHeight.ToString();
                        this.HeightTextBox.TextChanged += new TextChangedEventHandler(HeightTextBox_TextChanged);
                    }
                }

                text = value.ToString();
            }

            if (!text.Equals(this.WidthTextBox.Text))
            {
                this.WidthTextBox.Text = text;
                if (!text.Equals("0"))
                {
                    this.WidthTextBox.SelectionStart = text.Length;
                    this.WidthTextBox.SelectionLength = 0;
                }
                else
                    this.WidthTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Checking the box fires Checked only if it was clear. Writing the original sizes runs
        /// both text handlers; with the lock on, the width write also sets the height to
        /// OriginalHeight × 1.
        /// </summary>
        public virtual void Reset()
        {
            this.ConstrainProportionsCheck.IsChecked = true;

            this.WidthTextBox.Text = OriginalWidth.ToString();
            this.HeightTextBox.Text = OriginalHeight.ToString();
        }

        /// <summary>
        /// Removes the grid built by Initialize and clears the preview that SetSource filled.
        /// </summary>
        public virtual void Release()
        {
            View.ConfigurationPanel.Children.Remove(this.ResizeGrid);
            View.PreviewImage.Source = null;
        }

        /// <summary>
        /// Starts from the last saved size if there is one, otherwise from the source size.
        /// Example: a saved 800×600 with a 600×800 source gives ratios 1.33 and 0.75, which fall on
        /// opposite sides of 1. The pair is swapped to 600×800, the ratios then match, and the lock
        /// is turned on.
        /// </summary>
        public void SetSource(WriteableBitmap source)
        {
            int? savedWidth = this.LastSavedWidth;

            int? savedHeight = this.LastSavedHeight;

            OriginalWidth = source.PixelWidth;
            OriginalHeight = source.PixelHeight;

            NewWidth = savedWidth ?? source.PixelWidth;
            NewHeight = savedHeight ?? source.PixelHeight;

			double newRatio = (double)NewWidth / (double)NewHeight;
			double originalRatio = (double)OriginalWidth / (double)OriginalHeight;

			if ((newRatio > 1 && originalRatio < 1) || (newRatio < 1 && originalRatio > 1))
			{
				int temp = NewWidth;
				NewWidth = NewHeight;
				NewHeight = temp;
				newRatio = (double)NewWidth / (double)NewHeight;
			}

            // An exact double comparison, so the lock starts on only when both sizes give the same
            // quotient.
            ConstrainProportions = newRatio == originalRatio;

            // Example: a 3000×2000 source sets both defaults to 3000 and the limits to 3000 and
            // 2000, so the full size fits.
            if (source.PixelWidth > DefaultMaxWidth || source.PixelHeight > DefaultMaxHeight)
            {
                int max = Math.Max(source.PixelWidth, source.PixelHeight);
                DefaultMaxWidth = max;
                DefaultMaxHeight = max;

                MaxWidth = source.PixelWidth;
                MaxHeight = source.PixelHeight;
            }

			View.PreviewImage.Source = source;
        }

        /// <summary>
        /// Empty; the preview keeps the bitmap that SetSource placed there.
        /// </summary>
        public void UpdatePreview()
        {
        }

        public void ApplyTransformation()
        {

            try
            {
                IsRunning = true;

                // The early return still passes through finally, so IsRunning is reset.
                if (NewWidth <= 0 || NewHeight <= 0)
                {
                    this.OnFail();
                    return;
                }

                // Saved before the resize, so this size is the starting point next time even if a
                // later step throws.
                this.LastSavedWidth = NewWidth;
                this.LastSavedHeight = NewHeight;

                // The clone is taken before the current bitmap is handed to GCHelper.Collect, so
                // the resize reads from the copy.
                WriteableBitmap originalBitmap = CydemexApplication.Instance.Bitmap.Clone();

                GCHelper.Collect(View.CurrentAfterPhoto);
                GCHelper.Collect(CydemexApplication.Instance.Bitmap);

                CydemexApplication.Instance.Bitmap = BitmapOps.AdjustBitmapSize(originalBitmap, this.NewWidth, this.NewHeight, false);

                View.CurrentAfterPhoto = CydemexApplication.Instance.Bitmap;

                // Marks the shared bitmap as changed.
                CydemexApplication.Instance.BitmapModified = true;

                GCHelper.Collect(originalBitmap);

                AnalyticsHelper.Instance.Track("Image", "Resize");

                this.OnSuccess();
            }
            catch (Exception e)
            {
                // The formatted exception message is tracked under "Bug", and the failure is
                // reported through Fail.
                AnalyticsHelper.Instance.Track("Bug", "Resize", e.FormatExceptionMessage());
                this.OnFail();
            }
            finally
            {
                IsRunning = false;
            }
        }

        /// <summary>
        /// The null check means raising the event with no subscribers does nothing.
        /// </summary>
        protected void OnSuccess()
        {
            if (this.Success != null)
                this.Success(this, new EventArgs());
        }

        protected void OnFail()
        {
            if (this.Fail != null)
                this.Fail(this, new EventArgs());
        }

        public virtual void ReconfigureApplicationBar()
        {
        }

        /// <summary>
        /// Keeps only characters for which Char.IsDigit is true: "1a2b3" becomes "123", and
        /// all-letter input becomes empty.
        /// </summary>
        private string RemoveNonDigits(string input)
        {
            string output = string.Empty;
            for (int i = 0; i < input.Length; i++)
            {
                if (Char.IsDigit(input[i]))
                    output += input[i];
            }

            return output;
        }

        /// <summary>
        /// Both text handlers are detached while the boxes are rewritten and reattached afterwards.
        /// Each new delegate removes the earlier one because delegates compare by target and
        /// method. SelectedUnit is updated only after the boxes are set.
        /// </summary>
        private void ChangeUnit(Unit unit)
        {
            try
            {
                this.WidthTextBox.TextChanged -= new TextChangedEventHandler(WidthTextBox_TextChanged);
                this.HeightTextBox.TextChanged -= new TextChangedEventHandler(HeightTextBox_TextChanged);

                /* the unit is changing from Percentage to Pixels */
                if (unit == Unit.Pixels)
                {
                    if (!ConstrainProportions)
                    {
                        this.MaxWidth = this.DefaultMaxWidth;
                        this.MaxHeight = this.DefaultMaxHeight;

                        this.WidthTextBox.Text = this.NewWidth.ToString();
                        this.HeightTextBox.Text = this.NewHeight.ToString();
                    }
                    else
                    {
                        // Example: limits of 2000 and a 1000×500 source give a ratio of 2, so
                        // MaxWidth is 2000 and MaxHeight is 1000. With NewWidth 800, NewHeight
                        // becomes 500 × 0.8 = 400.
                        double ratio = (double)Math.Max(DefaultMaxWidth, DefaultMaxHeight) / Math.Max(OriginalWidth, OriginalHeight);
                        this.MaxWidth = (int)(OriginalWidth * ratio);
                        this.MaxHeight = (int)(OriginalHeight * ratio); 

                        this.WidthTextBox.Text = NewWidth.ToString();

                        this.NewHeight = (int)((double)this.OriginalHeight * ((double)this.NewWidth / (double)this.OriginalWidth));
                        this.HeightTextBox.Text = this.NewHeight.ToString();
                    }
                }
                else
                {
                    if (!ConstrainProportions)
                    {
                        // Each side gets its own percent limit: 2000 / 1000 × 100 = 200 for a side
                        // of 1000 pixels.
                        this.MaxWidth = (int)((this.DefaultMaxWidth / (double)this.OriginalWidth) * 100);
                        this.MaxHeight = (int)((this.DefaultMaxHeight / (double)this.OriginalHeight) * 100);
                    }
                    else
                    {
                        // With the lock on, both sides share one percent taken from the larger
                        // sides: 2000 / 1000 × 100 = 200 for a 1000×500 source.
                        double value = ((double)Math.Max(DefaultMaxWidth, DefaultMaxHeight) / Math.Max(OriginalWidth, OriginalHeight)) * 100;
                        this.MaxWidth = (int) value;
                        this.MaxHeight = (int) value;
                    }

                    // The boxes show NewWidth and NewHeight as truncated percents; for example,
                    // 800 of 1000 shows 80.
                    this.WidthTextBox.Text = ((int)(((double)this.NewWidth / (double)this.OriginalWidth) * 100)).ToString();
                    this.HeightTextBox.Text = ((int)(((double)this.NewHeight / (double)this.OriginalHeight) * 100)).ToString();
                }

                this.WidthTextBox.TextChanged += new TextChangedEventHandler(WidthTextBox_TextChanged);
                this.HeightTextBox.TextChanged += new TextChangedEventHandler(HeightTextBox_TextChanged);

                this.SelectedUnit = unit;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Turns the box text into pixel sizes, reading percents as a share of the original, so 50
        /// on a 1000-pixel side gives 500. The handlers are detached while the pixel values are
        /// written back.
        /// </summary>
        private void CalculateNewSize()
        {
            this.WidthTextBox.TextChanged -= new TextChangedEventHandler(WidthTextBox_TextChanged);
            this.HeightTextBox.TextChanged -= new TextChangedEventHandler(HeightTextBox_TextChanged);

            if (this.SelectedUnit == Unit.Pixels)
            {
                this.NewWidth = int.Parse(this.WidthTextBox.Text);
                this.NewHeight = int.Parse(this.HeightTextBox.Text);
            }
            else
            {
                this.NewWidth = (int)((this.OriginalWidth * int.Parse(this.WidthTextBox.Text)) / (double)100);
                this.NewHeight = (int)((this.OriginalHeight * int.Parse(this.HeightTextBox.Text)) / (double)100);
            }

            this.WidthTextBox.Text = this.NewWidth.ToString();
            this.HeightTextBox.Text = this.NewHeight.ToString();

            this.WidthTextBox.TextChanged += new TextChangedEventHandler(WidthTextBox_TextChanged);
            this.HeightTextBox.TextChanged += new TextChangedEventHandler(HeightTextBox_TextChanged);
        }

        #endregion
    }
}
