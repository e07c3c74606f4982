using System.IO;
using System.Windows.Controls;

namespace PCRPrepare
{
    /// <summary>
    /// Shows the operating manual shipped beside the program (Manual\Manual.txt).
    /// </summary>
    public partial class ViewManualPage : Page
    {
        public ViewManualPage()
        {
            InitializeComponent();
            if (File.Exists(@"Manual\Manual.txt"))
            {
                tbkManual.Text = File.ReadAllText(@"Manual\Manual.txt");
            }
        }
    }
}
