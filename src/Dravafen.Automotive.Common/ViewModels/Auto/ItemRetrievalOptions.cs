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
		All = 126,

		Minimal = 0,
		// The title status is always mapped: this bit asks for nothing more.
		TitleStatus = 0x1,
		Images = IncludeMedia,
		Options = IncludeOptions,
		Default = IncludeMedia | IncludeOptions,
		Detailed = All
	}
}
