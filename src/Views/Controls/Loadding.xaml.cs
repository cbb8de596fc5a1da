using System.Windows;
using System.Windows.Controls;

namespace Zodiac.Views.Controls
{
    /// <summary>
    /// Interaction logic for Loadding.xaml
    /// </summary>
    public partial class Loadding : UserControl
    {
        public Loadding()
        {
            // Loads the XAML; transTransform stays null until this call returns.
            InitializeComponent();
        }
    }
}
