/*
 * Holds one flat record combining a rota assignment number with rota details (rota number, name,
 * description, client and frequency) as six plain strings. Unlike Rota and RotaAssignment, it has
 * no change notification. Setters skip equal strings and otherwise store silently, so nothing is
 * told when a value changes after a binding first reads it.
 */
using System.Collections.Generic;
using System.Windows;
using Zodiac.ViewModels;

namespace Zodiac.Models
{
    // MUST retain this class not for use in List Boxes
    class StaffRota
    {
        /// <summary>
        /// All fields start null and no constructor takes values, so a record is filled one
        /// property at a time.
        /// </summary>
        private string _AutoNumberRotaAssignment;
        private string _AutoNumberRota;        
        private string _RotaName;
        private string _RotaDescription;
        private string _ClientID;
        private string _Frequency;

        public string AutoNumberRotaAssignment
        {
            get
            {
                return this._AutoNumberRotaAssignment;
            }
            set
            {
                // The same value-based check as the other setters. With no event to suppress, it
                // only avoids rewriting an identical string.
                if (this._AutoNumberRotaAssignment == value)
                {
                    return;
                }
                this._AutoNumberRotaAssignment = value;
            }
        }

        /// <summary>
        /// Nothing here references a Rota object; these values are independent text.
        /// </summary>
        public string AutoNumberRota
        {
            get
            {
                return this._AutoNumberRota;
            }
            set
            {
                if (this._AutoNumberRota == value)
                {
                    return;
                }
                this._AutoNumberRota = value;
            }
        }

        public string RotaName
        {
            get
            {
                return this._RotaName;
            }
            set
            {
                if (this._RotaName == value)
                {
                    return;
                }
                this._RotaName = value;
            }
        }

        public string RotaDescription
        {
            get
            {
                return this._RotaDescription;
            }
            set
            {
                if (this._RotaDescription == value)
                {
                    return;
                }
                this._RotaDescription = value;
            }
        }

        public string ClientID
        {
            get
            {
                return this._ClientID;
            }
            set
            {
                if (this._ClientID == value)
                {
                    return;
                }
                this._ClientID = value;
            }
        }

        public string Frequency
        {
            get
            {
                return this._Frequency;
            }
            set
            {
                if (this._Frequency == value)
                {
                    return;
                }
                this._Frequency = value;
            }
        }
    }
}
