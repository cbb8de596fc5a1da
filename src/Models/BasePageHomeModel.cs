/*
 * Declares no members of its own, so everything it offers comes from BaseViewModel.
 */
using Zodiac.Lib.Helpers;

namespace Zodiac.Models
{
    public class BasePageHomeModel : BaseViewModel
    {
    }
}
