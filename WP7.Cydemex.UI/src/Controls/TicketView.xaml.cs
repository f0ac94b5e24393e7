/*
 * Builds the ticket view and fills its text block with the string CydemexTicket.Generate returns
 * when the control is created.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Controls
{
    public partial class TicketView : UserControl
    {
        public TicketView()
        {
            this.InitializeComponent();

            this.TicketText.Text = CydemexTicket.Generate();
        }
    }
}
