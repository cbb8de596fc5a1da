/*
 * Keeps a cache folder path for this page, starting at a fixed folder under c:\Temp; only a
 * changed value raises a change notice, and an equal value is ignored.
 */
using System.Runtime.CompilerServices;
using Zodiac;
using Zodiac.Code;
using Zodiac.Lib.Helpers;
using Zodiac.Lib.Interfaces;

namespace Zodiac.ViewModels
{
    public class vmPageLicenseExtendBuyNowViewModel : BaseLicenseExtendBuyNow
    {
        private string _CacheFolder = @"c:\Temp\WebView2";
        public string CacheFolder
        {
            get { return _CacheFolder; }
            set {

                if (_CacheFolder == value)
                {
                    return;
                }

                _CacheFolder = value;
                OnPropertyChanged();
            }
        }
    }
}
