using System.Windows.Forms;
using Trace.VoiceOnDemand.Windows.Models;

namespace Trace.VoiceOnDemand.Windows.Forms
{
    public partial class MainWindow : Form
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        public void RunUrlIntegrationSearch(TvodProtocolSearchArguments search)
        {
        }
    }
}
