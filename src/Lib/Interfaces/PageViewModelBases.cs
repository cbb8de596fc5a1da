using Zodiac.Lib.Helpers;

namespace Zodiac.Lib.Interfaces
{
    /// <summary>
    /// The bases of the page view models (MainWindow holds one static instance of each). They add
    /// nothing to BaseViewModel; each names the page it serves.
    /// </summary>
    public class BasePageHome : BaseViewModel { }

    public class BasePageLicenseBuyNow : BaseViewModel { }

    public class BaseLicenseExtendBuyNow : BaseViewModel { }

    public class BasePageProductOrderCheckOut : BaseViewModel { }

    public class BasePageStaffOrderPayNow : BaseViewModel { }
}
