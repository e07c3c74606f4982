// SCAFFOLD (temporary, replaced by the issue-6 owner)
namespace PCRPrepare
{
    public class TubeSelectForm : System.Windows.Window
    {
        public delegate void TubeSelected(string tubeName);
        public event TubeSelected TubeSelect;
        public TubeSelectForm(TubeUsage usage) { }
    }
}
