/*
 * Exposes one shared Strings object and one shared Images object, held in static fields, so every
 * AssetManager instance returns the same two objects.
 */
namespace WP7.Cydemex.UI {
    public class AssetManager {

        private static Assets.Strings _strings = new Assets.Strings();
        public Assets.Strings Strings {
            get { return _strings; }
        }

        private static Assets.Images _images = new Assets.Images();
        public Assets.Images Images {
            get { return _images; }
        }
    }
}
