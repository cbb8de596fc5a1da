using System.Windows;
using Zodiac.Models;

namespace Zodiac
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Static, so every window shares this one order for the process lifetime.
        /// </summary>
        internal static ProductOrder oProductOrder = new ProductOrder();
    }
}
