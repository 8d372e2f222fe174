using System;

namespace Dravafen.Automotive.Common.ViewModels.Auto
{
	[Flags]
	public enum ItemRetrievalOptions
	{
    	IncludeMedia = 0x2,
		IncludeOptions = 0x4,
		IncludeExpenses = 0x8,
		IncludePurchaseCost = 0x10,
		IncludePayments = 0x20,
		IncludeIssues = 0x40,
		All = 126
	}
}
