using System;
using System.Collections.ObjectModel;
using Zodiac.ViewModels;

namespace Zodiac.Menus
{
    /// <summary>
    /// One entry of MainWindow's side lists. MenuName is what the list shows; MenuPage is the key
    /// that MainWindow's SelectionChanged handlers switch on.
    /// </summary>
    class vmMenus
    {
        /// <summary>
        /// Bound to lisMenu. Filled after each successful log-in, cleared at log-off and when the
        /// licence check fails.
        /// </summary>
        internal static ObservableCollection<vmMenus> obcMenu = new ObservableCollection<vmMenus>();
        /// <summary>
        /// Bound to lisMenuBase. Filled once, when MainWindow starts.
        /// </summary>
        internal static ObservableCollection<vmMenus> obcMenuBase = new ObservableCollection<vmMenus>();

        public string MenuName { get; set; }
        public string MenuPage { get; set; }

        public vmMenus(string sMenuName, string sMenuPage)
        {
            MenuName = sMenuName;
            MenuPage = sMenuPage;
        }

        /// <summary>
        /// Cleared first, so a second log-in does not list the items twice. Reads
        /// vmClientLogin.EmailAddress, so it runs after the log-in has set it.
        /// </summary>
        internal static void fnMenuGet()
        {
            try
            {
                obcMenu.Clear();
                obcMenu.Add(new vmMenus("Home", "PageHome"));
                // A client login holds an '@'. A staff login reaches its own pages through the
                // staff ribbon tab, so it gets only Home and Exit here.
                if (vmClientLogin.EmailAddress.Contains("@"))
                {
                    obcMenu.Add(new vmMenus("Sites", "PageSite"));
                    obcMenu.Add(new vmMenus("Blocks", "PageBlock"));
                    obcMenu.Add(new vmMenus("Points", "PagePoint"));
                    obcMenu.Add(new vmMenus("Staff", "PageStaff"));
                    obcMenu.Add(new vmMenus("Schedule", "PageSchedule"));
                }
                obcMenu.Add(new vmMenus("Exit", "PageExit"));
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, Menus.vmMenus [fnMenuGet()] --> " + ex.Message);
            }
        }

        internal static void fnMenuGetBase()
        {
            try
            {
                obcMenuBase.Clear();
                obcMenuBase.Add(new vmMenus("Account", "PageAccount"));
                obcMenuBase.Add(new vmMenus("Settings", "PageSettings"));
                obcMenuBase.Add(new vmMenus("About", "PageAbout"));
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac, Menus.vmMenus [fnMenuGetBase()] --> " + ex.Message);
            }
        }
    }
}
