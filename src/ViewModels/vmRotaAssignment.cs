#region NameSpaces.

using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Zodiac.Code;
using Zodiac.Models;
using Microsoft.AspNetCore.SignalR.Client;


#endregion

namespace Zodiac.ViewModels
{
    /// <summary>
    /// ViewModel for the rota assignment information.
    /// </summary>
    class vmRotaAssignment
    {
        #region Auto-Properties.

        /// <summary>
        /// Maps object with the observable collection.
        /// Enabeles databinding to take place.
        /// </summary>
        internal static RotaAssignment SelectedRotaAssignment;

        #endregion

        #region Collections.

        /// <summary>
        /// Static and shared across views. Nothing in this class fills the collection or sets
        /// SelectedRotaAssignment, so they start empty and null.
        /// </summary>
        internal static ObservableCollection<RotaAssignment> obcRotaAssignment = new ObservableCollection<RotaAssignment>();

        #endregion

        #region Constructors.

        public vmRotaAssignment()
        {
        }

        #endregion

    }
}
