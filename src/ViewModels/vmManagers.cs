/*
 * Holds no state or behaviour; its only member is an empty constructor.
 */
using System.Net.Http;
using Zodiac.Code;
using Zodiac.Models;

namespace Zodiac.ViewModels
{
    internal class vmManagers
    {
        public vmManagers()
        {

        }
    }
}
