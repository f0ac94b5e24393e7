/*
 * A plain data holder for one transformation: its title, description, help text, icon and
 * presenter key.
 */
using System;
using WP7.Cydemex.UI.Presenters;

namespace WP7.Cydemex.UI
{
    public class Transformation
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Help { get; set; }
        public Uri Icon { get; set; }
        public ValidTransformationPresenter PresenterKey { get; set; }
    }
}
