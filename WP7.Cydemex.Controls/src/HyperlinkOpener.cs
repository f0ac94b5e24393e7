/*
 * Opens a link from code by building an unattached HyperlinkButton with the given address and
 * target and running its click handling, as if tapped.
 */
using System.Windows.Controls;

namespace WP7.Cydemex.Controls
{
    public class HyperlinkOpener : HyperlinkButton
    {
        private HyperlinkOpener()
        {
        }

        protected override void OnClick()
        {
            base.OnClick();
        }

        public static void Open(System.Uri navigateUri, string targetName)
        {
            HyperlinkOpener opener = new HyperlinkOpener { NavigateUri = navigateUri, TargetName = targetName };
            opener.OnClick();
        }
    }
}
