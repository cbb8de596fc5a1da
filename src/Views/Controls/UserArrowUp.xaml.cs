using System.Windows;
using System.Windows.Controls;

namespace Zodiac.Views.Controls
{
    /// <summary>
    /// Interaction logic for UserArrowUp.xaml
    /// </summary>
    public partial class UserArrowUp : UserControl
    {
        public UserArrowUp()
        {
            // Builds the XAML tree and assigns transTransform, null before this call.
            InitializeComponent();
        }
    }
}
