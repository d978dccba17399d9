/*
 * Describes a factor item: a formula plus two integer codes, rankingType and rankVs, that
 * GetRankingType and GetScope turn into display labels. The constructor labels the item "Factor"
 * through the base class and clears isRankingSystem, and GetAfterDownloadInformation returns null.
 */
using System;
using QualaTra.Structs;

using System.Windows.Forms;

using Microsoft.Win32;

namespace QualaTra.P123
{
	[Serializable]
	public class P123ItemFactor : P123Item
	{
		// Ranking type
		// 0 - Normal
		// 1 - Min-Max
		// 2 - Positive-Negative
		int rankingType;

		int rankVs;
		
		string formula;
		
		public P123ItemFactor(string name, int rankingType1, int rankVs1, string formula1)
            : base(name, "Factor")
		{
			isRankingSystem = false;
			
			rankVs = rankVs1;
			rankingType = rankingType1;
			
			formula = formula1;
		}
		
		#region Properties
		
		public int RankingType
		{
			get
			{
				return rankingType;
			}
			set
			{
				rankingType = value;
			}
		}

		public int RankVs
		{
			get
			{
				return rankVs;
			}
			set
			{
				rankVs = value;
			}
		}
		
		public string Formula
		{
			get
			{
				return formula;
			}
			set
			{
				formula = value;
			}
		}
		
		#endregion

		// Standard methods
		
		public string GetFormula()
		{
			return formula;
		}

		public string GetScope()
		{
			// Only 2 and 1 are matched; 0 and any other value, such as -1 or 7, fall through to
			// "Sector".
			if (rankVs == 2)
			{
				return "Countrywide";
			}
			else if (rankVs == 1)
			{
				return "Industry";
			}
			else
			{
				return "Sector";
			}
		}

		public string GetRankingType()
		{
			// Any code other than 2 or 1, for example 5, reads as "Normal".
			if (rankingType == 2)
			{
				return "Positive - Negative";
			}
			else if (rankingType == 1)
			{
				return "Min - Max";
			}
			else
			{
				return "Normal";
			}
		}

		public override IAfterDownloadInformation GetAfterDownloadInformation()
		{
			return null;
		}

	}
}
