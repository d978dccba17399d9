using System;
using QualaTra.Structs;
using QualaTra.P123.Properties;

namespace QualaTra.P123
{
    /// <summary>
    /// a class for indicate a ranking
    /// </summary>
    [Serializable]
    public class P123ItemRanking : P123Item
    {
        #region variable(s)
        private int rankingId = 0;
        #endregion

        #region constructor(s)
        /// <summary>
        /// A ranking always carries the P123Ranking resource as its base value; only the name and
        /// id vary.
        /// </summary>
        public P123ItemRanking(string name, int rankingId) : base(name, Resources.P123Ranking) 
        { 
            // Marks this item as a ranking system through the flag held by the base class.
            this.isRankingSystem = true;
            this.rankingId = rankingId;
        }
        #endregion

        #region method(s)
        /// <summary>
        /// upadate the name of the ranking
        /// </summary>
        public void UpdateName(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// returns the rankingId
        /// </summary>
        /// <returns></returns>
        public int GetRankingId()
        {
            return this.rankingId;
        }

        /// <summary>
        /// return the information to download, in this class null is returned
        /// </summary>
        /// <returns></returns>
        public override IAfterDownloadInformation GetAfterDownloadInformation()
        {            
            // A ranking has nothing to process after download, so callers must accept a null
            // result.
            return null;
        }    
	    #endregion
    }
}
