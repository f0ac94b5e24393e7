/*
 * Runs the add-watermark step, with an editable copy of the stored watermark, a single text field
 * in a configuration panel, a live preview and a final apply. Initialize must run before any
 * preview or apply, because it creates the preview base bitmap, the watermark clone and the panel.
 * Each text edit renders the watermark again on a fresh copy of the preview base.
 * ApplyTransformation renders it on a clone of the application bitmap, makes that clone the new
 * application bitmap, then raises Success or Fail.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Adorners;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.PropertyModel;
using WP7.Cydemex.Sharing;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Controls;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.Utils;
using WP7.Cydemex.UI.Presenters;

namespace WP7.Cydemex.UI.Presenters
{
	public class AddWatermarkTransformationPresenter : ITransformationPresenter
	{
		public AddWatermarkTransformationPresenter(ITransformationView view)
		{
			this.View = view;
			this.IsRunning = false;
			ReconfigureApplicationBar();
		}

		/// <summary>
		/// Any exception thrown by Release during finalization is discarded.
		/// </summary>
		~AddWatermarkTransformationPresenter()
		{
			try
			{
				Release();
			}
			catch
			{
			}
		}

		#region ITransformationPresenter Members

		public ITransformationView View
		{
			get;
			set;
		}

		public bool IsRunning
		{
			get;
			protected set;
		}

		public virtual void Initialize()
		{
			CydemexApplication.Instance.UserHistorySteps.Add("AddWatermark");

			// Cloning keeps edits away from the application bitmap and the stored watermark
			// settings. The preview is shown on yet another clone so that PreviewBitmap stays an
			// unmarked base.
			this.PreviewBitmap = CydemexApplication.Instance.Bitmap.Clone();
			this.Watermark = AppSettings.Current.Watermark.Clone();

			SetSource(this.PreviewBitmap.Clone());

			this.ConfigurationPanel = new ConfigurationPanel();
			this.ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
			this.ConfigurationPanel.ConfigurationUpdated +=
				new EventHandler<ConfigurationUpdatedEventArgs>(ConfigurationPanel_ConfigurationUpdated);

			// This single configuration sits at index 0, which is the TextIndex the update handler
			// expects. Its initial text comes from the stored watermark.
			this.ConfigurationPanel.AddConfiguration(
				Strings.AddWatermarkTextParam,
				new StringPropertyConfiguration(AppSettings.Current.Watermark.Text),
				"AddWatermarkTextConfigurationKey");

			View.ConfigurationPanel.Children.Add(this.ConfigurationPanel);
			View.ConfigurationPanel.Visibility = Visibility.Visible;
		}

		private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
		{
			const int TextIndex = 0;

			// Any other index throws, so adding a configuration means adding a case here.
			switch (e.Index)
			{
				case TextIndex: Text = (string)e.NewValue; break;
				default: throw new InvalidOperationException();
			}

			UpdatePreview();
		}

		public virtual void Reset()
		{
			this.ConfigurationPanel.Reset();
		}

		public virtual void Release()
		{
			View.ConfigurationPanel.Children.Remove(this.ConfigurationPanel);
			View.ConfigurationPanel.Visibility = Visibility.Collapsed;

			GCHelper.Collect(this.PreviewBitmap);
		}

		public void SetSource(WriteableBitmap source)
		{
			// The previous preview bitmap is collected before the new one replaces it.
			GCHelper.Collect(View.PreviewImage.Source);
			View.PreviewImage.Source = source;
		}

		public void UpdatePreview()
		{
			WriteableBitmap result;
			// Rendering on a fresh clone each time keeps the texts of earlier edits from piling up
			// on the preview.
			result = this.PreviewBitmap.Clone();

			this.Watermark.Text = this.Text;
			this.Watermark.Render(result);

			SetSource(result);
		}

		public void ApplyTransformation()
		{
			try
			{
				IsRunning = true;

				// The clone is taken before the current bitmap is collected. It then replaces both
				// the after photo and the application bitmap.
				var watermarkedBitmap = CydemexApplication.Instance.Bitmap.Clone();

				GCHelper.Collect(View.CurrentAfterPhoto);
				GCHelper.Collect(CydemexApplication.Instance.Bitmap);

				this.Watermark.Render(watermarkedBitmap);

				View.CurrentAfterPhoto = watermarkedBitmap;
				CydemexApplication.Instance.Bitmap = watermarkedBitmap;
				CydemexApplication.Instance.BitmapModified = true;
				OnSuccess();

				AnalyticsHelper.Instance.Track("Image", "AddWatermark");
			}
			catch (Exception ex)
			{
				// Failures are sent to analytics with the formatted message and signalled through
				// Fail rather than rethrown.
				AnalyticsHelper.Instance.Track("Bug", "AddWatermark", Utils.FormatExceptionMessage(ex));
				OnFail();
			}
			finally
			{
				IsRunning = false;
			}
		}

		public event EventHandler Success;
		protected void OnSuccess()
		{
			if (Success != null)
				Success(this, new EventArgs());
		}

		public event EventHandler Fail;
		protected void OnFail()
		{
			if (Fail != null)
				Fail(this, new EventArgs());
		}

		#endregion

	    public virtual void ReconfigureApplicationBar()
	    {}

		private string Text { get; set; }
		private WriteableBitmap PreviewBitmap { get; set; }
		private Watermark Watermark { get; set; }
		private ConfigurationPanel ConfigurationPanel { get; set; }
	}
}
