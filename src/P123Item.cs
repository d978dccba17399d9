/*
 * Holds the settings shared by factor and formula items: a name, a type label fixed at
 * construction, three integer settings for universe, after-ranking filters and pre-announcements,
 * and a last-update time. Subclasses pass their type label through the protected constructor.
 * LastUpdate has no setter, so the time changes only through SetLastUpdateIfNewer. SerializeItem
 * hands the whole item to PlugIn for storage.
 */
using System;
using QualaTra.Structs;

using System.Windows.Forms;

using Microsoft.Win32;

namespace QualaTra.P123
{
	// Base class for any P123 Item, implemented by factors and formulas
	[Serializable]
    public abstract class P123Item : ABListItems
	{
		/// <summary>
		/// Starts at DateTime.MinValue, so the first SetLastUpdateIfNewer call with any later date
		/// replaces it.
		/// </summary>
		private DateTime lastUpdate;
		public bool isRankingSystem;

		// Takes values "Factor" or "Formula"
		private string type;

        // Universe Settings
        private int universeValue;

        #region Universe Properties

        public int UniverseValue
        {
            get
            {
                return universeValue;
            }
            set
            {
                universeValue = value;
            }
        }

        #endregion

        // After Ranking Filter Settings
        private int filtersAfterRankingValue;

        #region FiltersAfterRanking Settings Properties

        public int FiltersAfterRankingValue
        {
            get
            {
                return filtersAfterRankingValue;
            }
            set
            {
                filtersAfterRankingValue = value;
            }
        }
        #endregion
        
        // PreAnnouncements
        private int preAnnouncementsNA;

        #region PreAnnouncements Properties

        public int PreAnnouncementsNA
        {
            get
            {
                return preAnnouncementsNA;
            }
            set
            {
                preAnnouncementsNA = value;
            }
        }
        #endregion

        protected P123Item(string name1, string type1)
		{
			Name = name1;
			type = type1;
		}
		
		#region Properties

        [ListItems("Type", ListItemsElementType.STRING)]
		public string ItemType
		{
			get
			{
                return type;
			}
		}

        [ListItems("LastUpdate", ListItemsElementType.DATE)]
		public DateTime LastUpdate
		{
			get
			{
				return lastUpdate;
			}
		}

		#endregion
		
		// Standard methods
		public string GetName()
		{
			return Name;
		}

		public string GetDatabaseName()
		{
            // Spaces become underscores before Trim runs, so Trim only strips other whitespace at
            // the ends; "My Factor" gives "CE_My_Factor" and " A" gives "CE__A". A null Name
            // throws here.
            return "CE_" + Name.Replace(" ", "_").Trim();
		}

		// For serialization objects
		internal void SerializeItem()
		{
			PlugIn.SerializeP123Item(this);
		}
		
		// Changes the lastUpdate value only if the given date is newer
        internal void SetLastUpdateIfNewer(DateTime date1)
		{
			// The comparison is strictly greater, so an equal or older date leaves the stored time
			// unchanged.
			if (date1 > lastUpdate)
			{
				lastUpdate = date1;
			}
		}
	}
}
