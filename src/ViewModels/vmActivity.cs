/*
 * Holds process-wide static state for activities and field personnel: a flat activity collection,
 * the personnel collection with its current selection, and a list of further activity collections.
 * fnClearData resets all of it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zodiac.Models;

namespace Zodiac.ViewModels
{
    class vmActivity
    {
        internal static int iTimer = 1;
        internal static ObservableCollection<Activity> obcActivitys = new ObservableCollection<Activity>();

        internal static FieldPersonnel SelectedFieldPersonnel { get; set; }
        internal static ObservableCollection<FieldPersonnel> obcFieldPersonnel = new ObservableCollection<FieldPersonnel>();
        internal static List<ObservableCollection<Activity>> lisFieldActivities = new List<ObservableCollection<Activity>>();

        /// <summary>
        /// Clears each inner collection before the list drops them, so anything still bound to one
        /// of them sees it emptied. iTimer goes back to its starting value 1, while
        /// SelectedFieldPersonnel is left as it was.
        /// </summary>
        internal static void fnClearData()
        {
            obcActivitys.Clear();

            obcFieldPersonnel.Clear();

            for (int i = 0; i < lisFieldActivities.Count; i++)
            {
                lisFieldActivities[i].Clear();
            }

            lisFieldActivities.Clear();

            iTimer = 1;
        }
    }
}
