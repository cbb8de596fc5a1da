using System.Collections.Generic;
using System.Linq;

namespace Zodiac.Helpers
{
    /// <summary>
    /// The hours and minutes a schedule detail can be set to, as two-digit strings, so that hour
    /// "08" and minute "15" make the action time "08:15".
    /// </summary>
    static class Times
    {
        internal static List<string> listHours = Enumerable.Range(0, 24).Select(i => i.ToString("00")).ToList();
        internal static List<string> listMinutes = Enumerable.Range(0, 60).Select(i => i.ToString("00")).ToList();
    }
}
