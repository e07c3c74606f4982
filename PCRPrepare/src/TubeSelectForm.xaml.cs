using System.Windows;
using System.Windows.Input;

namespace PCRPrepare
{
    /// <summary>
    /// Picks a tube type by name for one tube usage of the B zone set-up (sample, control, water, premix row).
    /// </summary>
    public partial class TubeSelectForm : Window
    {
        public delegate void TubeSelected(string tubeName);

        /// <summary>
        /// Raised with the chosen tube type name when OK is pressed; not raised on Cancel.
        /// </summary>
        public event TubeSelected TubeSelect;

        public TubeSelectForm(TubeUsage usage)
        {
            InitializeComponent();
            Title = "Select Tube Type - " + usage.ToString();
            foreach (string tubeName in TubeManager.GetRackTubeNames())
            {
                lstTubeType.Items.Add(tubeName);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (lstTubeType.SelectedItem == null)
            {
                return;
            }
            TubeSelect?.Invoke(lstTubeType.SelectedItem.ToString());
            Close();
        }

        private void lstTubeType_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            btnOK_Click(sender, e);
        }
    }
}
