/*
 * Declares a presenter bound to an ITransformationView: it takes a WriteableBitmap source, updates
 * a preview, applies the transformation and reports the outcome through Success or Fail.
 */
using System.Windows.Media.Imaging;
using System;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    public interface ITransformationPresenter
    {
        ITransformationView View { get; set; }
        bool IsRunning { get; }

        void Initialize();

        void Reset();
        void SetSource(WriteableBitmap source);
        void UpdatePreview();
        void ApplyTransformation();
        void ReconfigureApplicationBar();

        void Release();

        event EventHandler Success;
        event EventHandler Fail;
    }
}
