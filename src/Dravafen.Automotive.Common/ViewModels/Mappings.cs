/*
 * Converts between the domain entities and the view models in both directions, as extension
 * methods. ToModel methods copy fields into new view models and turn loaded navigation properties
 * into user names, names or nested models, checking each for null first. ToEntity methods build
 * new entities; some copy the Id and others leave it at its default. ApplyValues and
 * ApplyValuesToEntity overwrite an entity that already exists. The Item mapping also derives ages
 * in days, a title warning level and preferred images, and it maps child collections only when the
 * ItemRetrievalOptions flags ask for them.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Dravafen.Automotive.Common.Domain;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Domain.Auto.Configuration;
using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Automotive.Common.Domain.Finance;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Automotive.Common.ViewModels.Account;
using Dravafen.Automotive.Common.ViewModels.Auto;
using Dravafen.Automotive.Common.ViewModels.Common;
using Dravafen.Common.Collections;
using Dravafen.Common.Domain;
using Dravafen.Common.Security;
using Dravafen.Common.Utility;
using ApplicationRoleModel = Dravafen.Automotive.Common.ViewModels.Account.ApplicationRoleModel;
using ApplicationUserModel = Dravafen.Automotive.Common.ViewModels.Account.ApplicationUserModel;
using MediaModel = Dravafen.Automotive.Common.ViewModels.Common.MediaModel;

namespace Dravafen.Automotive.Common.ViewModels
{
	public static class Mappings
	{
		#region Account
		/// <summary>
		/// Delegates to the ApplicationUser overload, so roles are never included from this entry
		/// point. The argument has to be an ApplicationUser, because the as cast turns any other
		/// IUser into null.
		/// </summary>
		public static ApplicationUserModel ToModel(this IUser user)
		{
			return ToModel(user as ApplicationUser);
		}

		public static ApplicationUserModel ToModel(this ApplicationUser user, bool includeRoles = false)
		{
			var result = new ApplicationUserModel()
				             {
								 Id = user.Id,
								 Email = user.Email,
								 SystemName = user.SystemName,
				                 UserName = user.UserName,
								 EmailConfirmed = user.EmailConfirmed,
				                 IsActive = user.IsActive,
				                 IsOnline = user.IsOnline,
				                 IsSystemAccount = user.IsSystemAccount,
				                 LastActivityDate = user.LastActivityDate,
				                 LastIpAddress = user.LastIpAddress,
				                 LastLoginDate = user.LastActivityDate
				             };

			// Roles are mapped only when the caller asks for them and at least one role link
			// exists. Otherwise Roles keeps whatever value the new ApplicationUserModel starts
			// with. Each link is reduced to its Role and mapped with the role overload below.
			if (includeRoles && user.Roles != null && user.Roles.Any())
			{
				result.Roles = user.Roles.Convert(u => u.Role.ToModel());
			}

			return result;
		}
		#endregion

		public static ApplicationRoleModel ToModel(this ApplicationRole role)
		{
			return new ApplicationRoleModel
				       {
						   Id = role.Id,
						   Name = role.Name,
						   Active = role.Active,
						   IsSystemRole = role.IsSystemRole,
						   SystemName = role.SystemName
				       };
		}

		#region Common

		public static PartnerModel ToModel(this Partner entity)
		{
			return new PartnerModel
				       {
					       Id = entity.Id,
					       Name = entity.Name,
					       Ratio = entity.Ratio
				       };
		}
		
		/// <summary>
		/// Id is not copied, so the new Partner carries the default key. Only Name and Ratio come
		/// from the model.
		/// </summary>
		public static Partner ToEntity(this PartnerModel model)
		{
			return new Partner
				       {
					       Name = model.Name,
					       Ratio = model.Ratio
				       };
		}

		/// <summary>
		/// Unlike the Partner and Manufacturer mappings, the role keeps the model's Id.
		/// </summary>
		public static ApplicationRole ToEntity(this ApplicationRoleModel model)
		{
			return new ApplicationRole
				       {
						   Id = model.Id,
						   Name = model.Name,
						   Active = model.Active,
						   IsSystemRole = model.IsSystemRole,
						   SystemName = model.SystemName
				       };
		}

		public static MediaModel ToModel(this Media entity)
		{
			return new MediaModel()
				       {
						   MediaId = entity.MediaId,
						   MediaOrder = entity.MediaOrder,
						   MediaName = entity.MediaName,
						   MediaPath = entity.MediaPath,
						   MediaType = entity.MediaType,
						   MediaSize = entity.MediaSize,
						   CreatedOn = entity.CreatedOn,
						   ContentLength = entity.ContentLength,
						   MediaFolder = entity.MediaFolder
				       };
		}

		public static ManufacturerViewModel ToModel(this Manufacturer entity)
		{
			return new ManufacturerViewModel
				       {
						   Id = entity.Id,
						   Name = entity.Name
				       };
		}

		/// <summary>
		/// Only Name is copied; the new Manufacturer keeps a default Id.
		/// </summary>
		public static Manufacturer ToEntity(this ManufacturerViewModel model)
		{
			return new Manufacturer
				       {
						   Name = model.Name
				       };
		}
		
		public static ManufacturerModelViewModel ToModel(this ManufacturerModel entity)
		{
			var model = new ManufacturerModelViewModel
				            {
						        Id = entity.Id,
						        Name = entity.Name,
								ManufacturerId = entity.ManufacturerId
				            };

			// ManufacturerName is filled only when the Manufacturer navigation was loaded with the
			// entity. ManufacturerId is copied whether it was loaded or not.
			if (entity.Manufacturer != null)
			{
				model.ManufacturerName = entity.Manufacturer.Name;
			}

			return model;
		}

		/// <summary>
		/// Name and the ManufacturerId foreign key are copied. Id is not.
		/// </summary>
		public static ManufacturerModel ToEntity(this ManufacturerModelViewModel model)
		{
			return new ManufacturerModel
				       {
						   Name = model.Name,
						   ManufacturerId = model.ManufacturerId
				       };
		}

		public static CompanyModel ToModel(this Company entity)
		{
			return new CompanyModel
				       {
						   Description = entity.Description,
						   Id = entity.Id,
						   IsCustomer = entity.IsCustomer,
						   IsSupplier = entity.IsSupplier,
						   IsOurCompany = entity.IsOurCompany,
						   Name = entity.Name,
						   OperationAuthority = entity.OperationAuthority
				       };
		}

		/// <summary>
		/// Every field is copied in both directions, including Id, so this pair round-trips a
		/// company unchanged.
		/// </summary>
		public static Company ToEntity(this CompanyModel model)
		{
			return new Company
				       {
						   Description = model.Description,
						   Id = model.Id,
						   IsCustomer = model.IsCustomer,
						   IsSupplier = model.IsSupplier,
						   IsOurCompany = model.IsOurCompany,
						   Name = model.Name,
						   OperationAuthority = model.OperationAuthority
				       };
		}
		#endregion

		#region Auto

		public static ItemOptionModel ToModel(this ItemOption entity)
		{
			return new ItemOptionModel
				       {
						   Id = entity.Id,
						   Name = entity.Name,
						   Value = entity.Value,
						   Category = entity.Category
				       };
		}

		/// <summary>
		/// The creating and editing users are flattened to their UserName strings. These stay unset
		/// when the navigations were not loaded.
		/// </summary>
		public static ItemExpenseModel ToModel(this ItemExpense entity)
		{
			var model = new ItemExpenseModel
			{
				Id = entity.Id,
				ExpenseType = entity.ExpenseType,
				ExpenseDate = entity.ExpenseDate,
				ExpenseAmount = entity.ExpenseAmount,
				CreatedBy = entity.CreatedBy,
				CreatedOn = entity.CreatedOn,
				LastEditBy = entity.LastEditBy,
				LastEditOn = entity.LastEditOn,
				LineId = entity.LineId,
				Comments = entity.Comments
			};

			if (entity.CreatedByUser != null)
			{
				model.CreatedByUser = entity.CreatedByUser.UserName;
			}

			if (entity.LastEditByUser != null)
			{
				model.LastEditByUser = entity.LastEditByUser.UserName;
			}

			return model;
		}
		
		/// <summary>
		/// Id and LineId are not written, so the result carries only the expense data and audit
		/// fields from the model.
		/// </summary>
		public static ItemExpense ToEntity(this ItemExpenseModel model)
		{
			return new ItemExpense
				       {
					       ExpenseType = model.ExpenseType,
					       ExpenseDate = model.ExpenseDate,
					       ExpenseAmount = model.ExpenseAmount,
						   CreatedBy = model.CreatedBy,
						   CreatedOn = model.CreatedOn,
						   LastEditBy = model.LastEditBy,
						   LastEditOn = model.LastEditOn,
						   Comments = model.Comments
				       };
		}
			
		public static ItemIssue ToEntity(this ItemIssueModel model)
		{
			return new ItemIssue
				       {
						   IssueName = model.IssueName,
						   IssueStatus = model.IssueStatus,
						   EstimatedOn = model.EstimatedOn,
						   RepairCost = model.RepairCost,
						   IssueType = model.IssueType,
						   ItemId = model.ItemId,
						   CreatedBy = model.CreatedBy,
						   CreatedOn = model.CreatedOn,
						   LastEditBy = model.LastEditBy,
						   LastEditOn = model.LastEditOn,
						   Comments = model.Comments
				       };
		}

		/// <summary>
		/// Unlike the expense and payment mappings, the creating and editing users become full user
		/// models here, not plain names.
		/// </summary>
		public static ItemIssueModel ToModel(this ItemIssue entity)
		{
			var model = new ItemIssueModel
				            {
						        Id = entity.Id,
								ItemId = entity.ItemId,
								IssueName = entity.IssueName,
								IssueStatus = entity.IssueStatus,
								EstimatedOn = entity.EstimatedOn,
								RepairCost = entity.RepairCost,
							    IssueType = entity.IssueType,
								CreatedBy = entity.CreatedBy,
								CreatedOn = entity.CreatedOn,
								LastEditBy = entity.LastEditBy,
								LastEditOn = entity.LastEditOn,
								Comments = entity.Comments
				            };

			if (entity.CreatedByUser != null)
			{
				model.CreatedByUser = entity.CreatedByUser.ToModel();
			}
			if (entity.LastEditByUser != null)
			{
				model.LastEditByUser = entity.LastEditByUser.ToModel();
			}

			return model;
		}

		public static ItemOption ToEntity(this ItemOptionModel model)
		{
			return new ItemOption
				       {
						   Id = model.Id,
						   Name = model.Name,
						   Value = model.Value,
						   Category = model.Category
				       };
		}

		/// <summary>
		/// After the field copy, the numeric type and method ids are turned into enum member names
		/// for display.
		/// </summary>
		public static ItemPaymentModel ToModel(this ItemPayment entity)
		{
			var model = new ItemPaymentModel
				            {
						        Id = entity.Id,
						        ItemId = entity.ItemId,
						        PaymentAmount = entity.PaymentAmount,
						        PaymentDate = entity.PaymentDate,
								PaymentMethodId = entity.PaymentMethodId,
								PaymentTypeId = entity.PaymentTypeId,
						        CreatedBy = entity.CreatedBy,
						        CreatedOn = entity.CreatedOn,
						        LastEditBy = entity.LastEditBy,
						        LastEditOn = entity.LastEditOn,
						        Comments = entity.Comments
				            };

			// Enum.GetName returns null when no member of the enum has the given value, so an
			// unknown id leaves PaymentType or PaymentMethod null.
			model.PaymentType = Enum.GetName(typeof (PaymentType), model.PaymentTypeId);
			model.PaymentMethod = Enum.GetName(typeof(PaymentMethod), model.PaymentMethodId);

			if (entity.CreatedByUser != null)
			{
				model.CreatedByUser = entity.CreatedByUser.UserName;
			}

			if (entity.LastEditByUser != null)
			{
				model.LastEditByUser = entity.LastEditByUser.UserName;
			}

			return model;
		}

		/// <summary>
		/// Only the ids and raw values travel back. The display names derived from the enums and
		/// the user names are not part of the entity.
		/// </summary>
		public static ItemPayment ToEntity(this ItemPaymentModel model)
		{
			return new ItemPayment
				       {
					       ItemId = model.ItemId,
					       PaymentAmount = model.PaymentAmount,
					       PaymentDate = model.PaymentDate,
						   PaymentMethodId = model.PaymentMethodId,
						   PaymentTypeId = model.PaymentTypeId,
					       CreatedBy = model.CreatedBy,
					       CreatedOn = model.CreatedOn,
					       LastEditBy = model.LastEditBy,
					       LastEditOn = model.LastEditOn,
					       Comments = model.Comments
				       };
		}

		public static ItemTitleStatus ToEntity(this ItemTitleStatusModel model)
		{
			return new ItemTitleStatus
				       {
						   Id = model.Id,
						   Name = model.Name
				       };
		}

		public static ItemTitleStatusModel ToModel(this ItemTitleStatus entity)
		{
			return new ItemTitleStatusModel
				       {
						   Id = entity.Id,
						   Name = entity.Name
				       };
		}
		
		/// <summary>
		/// Id is not copied, so this builds a new track record. Use ApplyValuesToEntity to update
		/// an existing one.
		/// </summary>
		public static ItemTitleStatusTrack ToEntity(this ItemTitleStatusTrackModel model)
		{
			return new ItemTitleStatusTrack
				       {
					       Location = model.Location,
					       Status = model.Status,
					       ItemId = model.ItemId,
					       Comments = model.Comments,
					       CreatedBy = model.CreatedBy,
					       CreatedOn = model.CreatedOn,
					       LastEditBy = model.LastEditBy,
						   GivenById = model.GivenById,
					       LastEditOn = model.LastEditOn
				       };
		}

		public static ItemTitleStatusTrackModel ToModel(this ItemTitleStatusTrack entity)
		{
			// Unlike the creator and editor names below, GivenBy is read without a null check. The
			// GivenBy navigation must therefore be loaded before this is called.
			var model = new ItemTitleStatusTrackModel
				            {
						        Id = entity.Id,
						        Status = entity.Status,
						        Location = entity.Location,
						        ItemId = entity.ItemId,
						        Comments = entity.Comments,
						        CreatedBy = entity.CreatedBy,
						        CreatedOn = entity.CreatedOn,
						        LastEditBy = entity.LastEditBy,
								GivenById = entity.GivenById,
								GivenBy = entity.GivenBy.UserName,
						        LastEditOn = entity.LastEditOn
				            };

			if (entity.CreatedByUser != null)
			{
				model.CreatedByName = entity.CreatedByUser.UserName;
			}

			if (entity.LastEditByUser != null)
			{
				model.LastEditByName = entity.LastEditByUser.UserName;
			}


			return model;
		}
		
		/// <summary>
		/// Overwrites the target with every stored field of the model, including Id and the
		/// creation audit fields. The target ends up mirroring the model, not merging with it.
		/// </summary>
		public static void ApplyValuesToEntity(this ItemTitleStatusTrackModel model, ItemTitleStatusTrack entity)
		{
			entity.Comments = model.Comments;
			entity.Id = model.Id;
			entity.Status = model.Status;
			entity.Location = model.Location;
			entity.ItemId = model.ItemId;
			entity.Comments = model.Comments;
			entity.CreatedBy = model.CreatedBy;
			entity.CreatedOn = model.CreatedOn;
			entity.LastEditBy = model.LastEditBy;
			entity.GivenById = model.GivenById;
			entity.LastEditOn = model.LastEditOn;

		}

		/// <summary>
		/// Copies from one instance onto another of the same type. The target's Id and any property
		/// not listed here keep their current values.
		/// </summary>
		public static void ApplyValuesToEntity(this InventoryPartSale model, InventoryPartSale entity)
		{
			entity.StockId = model.StockId;
			entity.ShortName = model.ShortName;
			entity.LongName = model.LongName;
			entity.StockCategory = model.StockCategory;
			entity.StockStatus = model.StockStatus;
			entity.StockCondition = model.StockCondition;
			entity.LotId = model.LotId;
			entity.LotType = model.LotType;
			entity.LotLocation = model.LotLocation;
			entity.LotMarketUrl = model.LotMarketUrl;
			entity.LotUrl = model.LotUrl;
			entity.LotDate = model.LotDate;
			entity.LotCost = model.LotCost;
			entity.LotPrice = model.LotPrice;
			entity.LotMarketPrice = model.LotMarketPrice;
			entity.LotSellFee = model.LotSellFee;
			entity.LotShippingCost = model.LotShippingCost;
			entity.LotExpenseAmount = model.LotExpenseAmount;
			entity.LotSoldPrice = model.LotSoldPrice;
			entity.LotNetAmoumt = model.LotNetAmoumt;
			entity.LotWarranty = model.LotWarranty;
			entity.SoldTo = model.SoldTo;
			entity.SoldToContact = model.SoldToContact;
			entity.SoldDate = model.SoldDate;
			entity.ShipDate = model.ShipDate;
			entity.ShipBy = model.ShipBy;
			entity.ShipNotes = model.ShipNotes;
			entity.Vin = model.Vin;
			entity.Year = model.Year;
			entity.Make = model.Make;
			entity.Model = model.Model;
			entity.Color = model.Color;
			entity.Comments = model.Comments;
			entity.SelerNotes = model.SelerNotes;
			entity.Issues = model.Issues;
			entity.EbayAccount = model.EbayAccount;
		}

		/// <summary>
		/// Copies the listed fields between two instances of the same type. The target's Id is left
		/// as it was.
		/// </summary>
		public static void ApplyValuesToEntity(this TitleStatusDue model, TitleStatusDue entity)
		{
			entity.Name = model.Name;
			entity.YearModel = model.YearModel;
			entity.Vin =model.Vin;
			entity.DatePurchase = model.DatePurchase;
			entity.DateDue = model.DateDue;
			entity.PinkSlip = model.PinkSlip;
			entity.ToPenndot = model.ToPenndot;
			entity.PaidToAgency = model.PaidToAgency;
			entity.TitleStatus = model.TitleStatus;
			entity.Sent = model.Sent;
			entity.PlateNumber = model.PlateNumber;
		}

		public static TitleBrand ToEntity(this TitleBrandModel model)
		{
			return new TitleBrand
				       {
						   Id = model.Id,
						   Description = model.Description
				       };
		}

		public static TitleBrandModel ToModel(this TitleBrand entity)
		{
			return new TitleBrandModel
				       {
						   Id = entity.Id,
						   Description = entity.Description
				       };
		}
		
		public static Warranty ToEntity(this WarrantyModel model)
		{
			return new Warranty
				       {
						   Id = model.Id,
						   Name = model.Name
				       };
		}

		public static WarrantyModel ToModel(this Warranty entity)
		{
			return new WarrantyModel
				       {
						   Id = entity.Id,
						   Name = entity.Name
				       };
		}
		public static ExpenseType ToEntity(this ExpenseTypeModel model)
		{
			return new ExpenseType
				       {
						   Id = model.Id,
						   Name = model.Name
				       };
		}

		public static ExpenseTypeModel ToModel(this ExpenseType entity)
		{
			return new ExpenseTypeModel
				       {
						   Id = entity.Id,
						   Name = entity.Name
				       };
		}

		/// <summary>
		/// Maps in three stages: a flat field copy, then derived values (ages, title state, images,
		/// condition text), then child collections. Each child collection is included only when its
		/// ItemRetrievalOptions flag is set and the entity's collection is not empty. With the
		/// default All, every optional part is mapped.
		/// </summary>
		public static ItemModel ToModel(this Item entity, ItemSettings itemSettings, ItemRetrievalOptions options = ItemRetrievalOptions.All)
		{
			// PurchaseCost is deliberately absent from this copy and is set only under
			// IncludePurchaseCost below. TitStatusState starts at 0 and may be raised later in the
			// method.
			var model = new ItemModel
				            {
						        Id = entity.Id,
						        No = entity.No,
						        DocType = entity.DocType,
						        Type = entity.Type,
						        Description = entity.Description,
						        Vin = entity.Vin,
						        Model = entity.Model,
						        Color = entity.Color,
						        Make = entity.Make,
						        Year = entity.Year,

						        TradeVin = entity.TradeVin,
						        TradeMake = entity.TradeMake,
						        TradeModel = entity.TradeModel,
						        TradeYear = entity.TradeYear,
						        TradePrice = entity.TradePrice,
							    BillTradePrice = entity.BillTradePrice,
						        TradeMiles = entity.TradeMiles,
						        TradeColor = entity.TradeColor,

						        Plate = entity.Plate,
						        Mileage = entity.Mileage,

						        Lot = entity.Lot,
						        LotDate = entity.LotDate,

						        WarrantyId = entity.WarrantyId,

						        Flags = entity.Flags,

						        PurchasedFromId = entity.PurchasedFromId,
						        PurchaseDate = entity.PurchaseDate,

						        RetailCost = entity.RetailCost,
						        SoldCost = entity.SoldCost,
						        SuggestedPrice = entity.SuggestedPrice,

						        BillPrice = entity.BillPrice,
								SalesTax = entity.SalesTax,
								RegistrationFee = entity.RegistrationFee,
							    MiscFee =  entity.MiscFee,
						        BillDate = entity.BillDate,

						        SoldToId = entity.SoldToId,
						        SoldDate = entity.SoldDate,
						        SoldToName = entity.SoldToName,
						        SoldToPhone = entity.SoldToPhone,
						        SoldToAddress = entity.SoldToAddress,

						        PaymentType = entity.PaymentType,
						        Comment = entity.Comment,
						        TitleBrand = entity.TitleBrand,
						        TitStatus = entity.TitStatus,
						        TitStatusState = 0,
						        TitStatusLastEditOn = entity.TitStatusLastEditOn,
						        TitStatusLastEditBy = entity.TitStatusLastEditBy,
						        TitleGivenToCustomer = entity.TitleGivenToCustomer,
						        CommentForClient = entity.CommentForClient,

						        Quantity = entity.Quantity,
						        Expenses = entity.Expenses,
						        ExpensesClosed = entity.ExpensesClosed,
						        ExpensesLabor = entity.ExpensesLabor,
						        ExpensesTowing = entity.ExpensesTowing,
								ExpensesFloorPlanFee = entity.ExpensesFloorPlanFee,
						        ExpensesParts = entity.ExpensesParts,
						        ExpensesSalesFee = entity.ExpensesSalesFee,

						        BestOffer = entity.BestOffer,
						        Views = entity.Views,

						        PriceNegotiable = entity.PriceNegotiable,

						        CreatedBy = entity.CreatedBy,
						        CreatedOn = entity.CreatedOn,

						        LastEditBy = entity.LastEditBy,
						        LastEditOn = entity.LastEditOn,

						        ImportId = entity.ImportId,

								MediaCount = entity.MediaCount,

								TitleStatusId = entity.TitleStatusId,

						        TitleStatusIdLastEditBy = entity.TitleStatusIdLastEditBy,
						        TitleStatusIdLastEditOn = entity.TitleStatusIdLastEditOn,

								DisplayAtHome = entity.DisplayAtHome,
								DisplayInCarList = entity.DisplayInCarList,
								PayMethod = entity.PayMethod,
								SalesmanId = entity.SalesmanId,
								OdometerDef = entity.OdometerDef,
								CustomerCameFrom = entity.CustomerCameFrom,
								Advertisments = entity.Advertisments,
								Trim = entity.Trim,
								IsDamaged = entity.IsDamaged,
								DamageType = entity.DamageType,
								FloorPlan = entity.FloorPlan,
								DealStatus = entity.DealStatus,
								DealStatusComment = entity.DealStatusComment,

								TotalPaidAmount = entity.TotalPaidAmount,
								TotalPaidAmountBoS = entity.TotalPaidAmountBoS,
								TotalDue = entity.TotalDue,
								TotalDueBoS = entity.TotalDueBoS,
								ImageUrl = entity.ImageUrl,
							    OwnershipId = entity.OwnershipId,
							    OwnershipRatio = entity.OwnershipRatio,
							    NetProfit = entity.NetProfit,
							    GrossProfit = entity.GrossProfit,
							    InsCompany = entity.InsCompany,
							    InsNo = entity.InsNo,
							    InsEffectiveDate = entity.InsEffectiveDate,
							    InsExpirationDate = entity.InsExpirationDate,
							    PlateTrackNo = entity.PlateTrackNo,
							    DriverLicense = entity.DriverLicense,
							    Rebuildable = entity.Rebuildable,
							    FinancePrice = entity.FinancePrice,
							    RetailCostChangedOn = entity.RetailCostChangedOn,
							    RetailCostOld = entity.RetailCostOld,
							    MarketPrice = entity.MarketPrice,

								IssueCount = entity.IssueCount,
								IssueFixedCount = entity.IssueFixedCount,
								IssueInProcessCount = entity.IssueInProcessCount,

								TakenForRepairDate = entity.TakenForRepairDate,

								DealStatusDate = entity.DealStatusDate,
								DealClosedDate =  entity.DealClosedDate
				            };

			// Affiliate is stored as one comma-joined string, and ApplyValues joins it the same
			// way. Empty entries survive the split: "a,,b" gives three values, the middle one
			// empty.
			model.Affiliate = !string.IsNullOrEmpty(entity.Affiliate)
				? entity.Affiliate.Split(",")
				: Enumerable.Empty<string>();

			// For sold items, day counts are measured to the sale date, falling back to now if
			// SoldDate is missing. For unsold items they are measured to now. So an item sold 40
			// days after purchase always shows 40, however long ago the sale was.
			var referenceDate = entity.DocType != DocType.Sold ? DateTime.Now : entity.SoldDate ?? DateTime.Now;

			// TotalDays is fractional; As<int> turns it into the whole-day count stored on the
			// model.
			model.PurchasedAgoDays = referenceDate.Subtract(entity.PurchaseDate).TotalDays.As<int>();

			// The text form comes from TimeAgo on the purchase date alone and does not use
			// referenceDate.
			model.PurchasedAgo = entity.PurchaseDate.TimeAgo();

			// Without a LotDate, both on-sale values keep their defaults.
			if (entity.LotDate != null)
			{
				model.OnSaleAgo = entity.LotDate.Value.TimeAgo();
				model.OnSaleAgoDays = referenceDate.Subtract(entity.LotDate.Value).TotalDays.As<int>();
			}


			// This count is always measured to now, even for sold items, unlike the purchase and
			// on-sale counts.
			if (entity.RetailCostChangedOn != null)
			{
				model.CashPriceChangedDays = DateTime.Now.Subtract(entity.RetailCostChangedOn.Value).TotalDays.As<int>();
			}

			if (entity.CreatedByUser != null)
			{
				model.CreatedByUser = entity.CreatedByUser.UserName;
			}

			if (entity.Brand != null)
			{
				model.Brand = entity.Brand.ToModel();
			}

			if (entity.Warranty != null)
			{
				model.Warranty = entity.Warranty.Name;
			}

			if (entity.LastEditByUser != null)
			{
				model.LastEditByUser = entity.LastEditByUser.UserName;
			}

			// Cost figures are exposed only when the caller asks for them. For example, a purchase
			// cost of 5000 with expenses of 800 gives PurchaseCostIncExpenses of 5800.
			if (options.Has(ItemRetrievalOptions.IncludePurchaseCost))
			{
				model.PurchaseCost = entity.PurchaseCost;
				model.PurchaseCostIncExpenses = entity.PurchaseCost + entity.Expenses;
			}
			if (entity.TitleStatus != null)
			{
				model.TitleStatus = entity.TitleStatus.Name;
				// This is a case-sensitive substring test, so any title status name containing
				// "Sale Ready" marks the item as ready to sell.
				model.IsSellReady = entity.TitleStatus.Name.Contains("Sale Ready");
			}

			if (entity.TitleStatusIdLastEditByUser != null)
			{
				model.TitleStatusIdLastEditByName = entity.TitleStatusIdLastEditByUser.ToFriendlyName();
			}

			if (entity.TitStatusLastEditByUser != null)
			{
				model.TitStatusLastEditByName = entity.TitStatusLastEditByUser.ToFriendlyName();
			}

			// Marks how long an "In Process" title status has gone without an edit. Under 14 days
			// stays 0, 14 to 20 days gives 1, and 21 days or more gives 2. For example, a last
			// edit 15 days ago gives 1 and one 25 days ago gives 2. Any other status text keeps 0.
			if (model.TitStatusLastEditOn.HasValue && model.TitStatus == "In Process")
			{
				if (model.TitStatusLastEditOn.Value.AddDays(21) <= DateTime.Now)
				{
					model.TitStatusState = 2;
				}
				else if (model.TitStatusLastEditOn.Value.AddDays(14) <= DateTime.Now)
				{
					model.TitStatusState = 1;
				}
			}

			// These collections are tested with Any, so they must be non-null when their flag is
			// set. Select is deferred, so the model's list re-runs the media ToModel each time it
			// is enumerated.
			if (options.Has(ItemRetrievalOptions.IncludeMedia) && entity.MediaList.Any())
			{
				model.MediaList = entity.MediaList.Select(x => x.ToModel());
				
			    // For each size code the entry with the lowest MediaOrder wins. The codes are
			    // compared exactly, so a size missing from the list leaves that image property
			    // unset.
			    var large = entity.MediaList.OrderBy(x => x.MediaOrder).FirstOrDefault(x => x.MediaSize == "lg");
			    var medium = entity.MediaList.OrderBy(x => x.MediaOrder).FirstOrDefault(x => x.MediaSize == "md");
			    var small = entity.MediaList.OrderBy(x => x.MediaOrder).FirstOrDefault(x => x.MediaSize == "sm");

			    if (large != null)
			    {
			        model.ImageLg = large.MediaPath;
			    }

			    if (medium != null)
			    {
			        model.ImageMd = medium.MediaPath;
			    }
			    
                if (small != null)
			    {
			        model.ImageSm = small.MediaPath;
			    }
			}

			// Deferred projection: options are mapped only when the model's list is enumerated.
			if (options.Has(ItemRetrievalOptions.IncludeOptions) && entity.Options.Any())
			{
				model.Options = entity.Options.Select(x => x.ToModel());
			}

			// Each expense is mapped with user names flattened, as in the expense ToModel.
			if (options.Has(ItemRetrievalOptions.IncludeExpenses) && entity.ExpenseList.Any())
			{
				model.ExpenseList = entity.ExpenseList.Select(x => x.ToModel());
			}

			// Issues map with nested user models, not names.
			if (options.Has(ItemRetrievalOptions.IncludeIssues) && entity.Issues.Any())
			{
				model.Issues = entity.Issues.Select(x => x.ToModel());
			}
			
			// Each payment also receives its enum display names.
			if (options.Has(ItemRetrievalOptions.IncludePayments) && entity.Payments.Any())
			{
				model.Payments = entity.Payments.Select(x => x.ToModel());
			}

			if (entity.DamageType.HasValue)
			{
				// The condition text comes from the first ItemModel.Damages entry whose Key equals
				// the damage type.
				model.CarCondition = ItemModel.Damages.FirstOrDefault(x => x.Key == entity.DamageType.Value).Value;
			}

			if (entity.PurchasedFrom != null)
			{
				model.PurchasedFrom = entity.PurchasedFrom.Name;
			}

			// Rewrites the <red> and </red> markers into a span with the color-red class. For
			// example, "Call <red>now</red>" becomes "Call <span class="color-red">now</span>".
			// Other text passes through unchanged.
			if (!string.IsNullOrEmpty(entity.CommentForClient))
			{
				model.CommentForClient = entity.CommentForClient
					.Replace("<red>", "<span class=\"color-red\">")
					.Replace("</red>", "</span>");
			}

			return model;
		}

		/// <summary>
		/// Builds a new Item through ApplyValues, so the entity gets the same field rules as an
		/// update and keeps a default Id.
		/// </summary>
		public static Item ToEntity(this ItemModel model)
		{
			var entity = new Item();
			
			model.ApplyValues(entity);

			return entity;
		}

		/// <summary>
		/// Writes the model's editable fields onto an existing item and returns the same instance.
		/// Id, the expense breakdowns, the counts, ImageUrl, the profit figures and the retail cost
		/// change history are not written back.
		/// </summary>
		public static Item ApplyValues(this ItemModel model, Item item)
		{
			item.No = model.No;
			item.DocType = model.DocType;
			item.Type = model.Type;
			item.Description = model.Description;
			item.Vin = model.Vin;
			item.Model = model.Model;
			item.Color = model.Color;
			item.Make = model.Make;
			item.Year = model.Year;

			item.TradeVin = model.TradeVin;
			item.TradeMake = model.TradeMake;
			item.TradeModel = model.TradeModel;
			item.TradeYear = model.TradeYear;
			item.TradePrice = model.TradePrice;
			item.BillTradePrice = model.BillTradePrice;
			item.TradeMiles = model.TradeMiles;
			item.TradeColor = model.TradeColor;

			item.Plate = model.Plate;
			item.Mileage = model.Mileage;

			item.Lot = model.Lot;
			item.LotDate = model.LotDate;

			item.WarrantyId = model.WarrantyId;

			item.Flags = model.Flags;

			item.PurchasedFromId = model.PurchasedFromId;
			item.TitleStatusId = model.TitleStatusId;
			item.TitleBrand = model.TitleBrand;

			item.PurchaseDate = model.PurchaseDate;
			// PurchaseCost is always written. A model built without IncludePurchaseCost carries
			// the default cost, and that value lands on the item.
			item.PurchaseCost = model.PurchaseCost;

			item.RetailCost = model.RetailCost;
			item.SoldDate = model.SoldDate;
			item.SoldCost = model.SoldCost;
			item.BillPrice = model.BillPrice;
			item.SuggestedPrice = model.SuggestedPrice;
			item.SalesTax = model.SalesTax;
			item.RegistrationFee = model.RegistrationFee;

			item.MiscFee = model.MiscFee;

			item.BillDate = model.BillDate;

			item.SoldToId = model.SoldToId;
			item.SoldToName = model.SoldToName;
			item.SoldToPhone = model.SoldToPhone;
			item.SoldToAddress = model.SoldToAddress;

			item.PaymentType = model.PaymentType;
			item.Comment = model.Comment;
			item.CommentForClient = model.CommentForClient;

			item.Quantity = model.Quantity;
			item.Expenses = model.Expenses;
			item.ExpensesClosed = model.ExpensesClosed;

			item.BestOffer = model.BestOffer;

			item.DisplayAtHome = model.DisplayAtHome;
			item.DisplayInCarList = model.DisplayInCarList;
			item.Views = model.Views;

			item.PriceNegotiable = model.PriceNegotiable;

			item.CreatedBy = model.CreatedBy;
			item.CreatedOn = model.CreatedOn;

			item.LastEditBy = model.LastEditBy;
			item.LastEditOn = model.LastEditOn;

			item.ImportId = model.ImportId;

			item.PayMethod = model.PayMethod;
			item.SalesmanId = model.SalesmanId;
			item.OdometerDef = model.OdometerDef;
			item.CustomerCameFrom = model.CustomerCameFrom;
			item.Advertisments = model.Advertisments;
			item.Trim = model.Trim;

			item.IsDamaged = model.IsDamaged;
			item.DamageType = model.DamageType;


			item.TitStatus = model.TitStatus;

			item.FloorPlan = model.FloorPlan;
			item.DealStatus = model.DealStatus;

			item.DealStatusDate = model.DealStatusDate;
			item.DealClosedDate = model.DealClosedDate;

			item.DealStatusComment = model.DealStatusComment;

			item.TitleGivenToCustomer = model.TitleGivenToCustomer;

			item.TotalPaidAmount = model.TotalPaidAmount;
			item.TotalPaidAmountBoS = model.TotalPaidAmountBoS;
			item.TotalDue = model.TotalDue;
			item.TotalDueBoS = model.TotalDueBoS;

			item.TitStatusLastEditOn = model.TitStatusLastEditOn;
			item.TitStatusLastEditBy = model.TitStatusLastEditBy;

			item.TitleStatusIdLastEditOn = model.TitleStatusIdLastEditOn;
			item.TitleStatusIdLastEditBy = model.TitleStatusIdLastEditBy;

			item.OwnershipId = model.OwnershipId;
			item.OwnershipRatio = model.OwnershipRatio;

			item.InsCompany = model.InsCompany;
			item.InsNo = model.InsNo;
			item.InsEffectiveDate = model.InsEffectiveDate;
			item.InsExpirationDate = model.InsExpirationDate;

			item.PlateTrackNo = model.PlateTrackNo;
			item.DriverLicense = model.DriverLicense;
			item.Rebuildable = model.Rebuildable;

			item.FinancePrice = model.FinancePrice;
			item.MarketPrice = model.MarketPrice;

			item.TakenForRepairDate = model.TakenForRepairDate;

			// A null list becomes an empty string, and any other list is joined with commas, the
			// inverse of the split in ToModel.
			item.Affiliate = model.Affiliate != null ? string.Join(",", model.Affiliate) : "";

			// IsDamaged is recomputed from DamageType and overrides the value copied above. It is
			// false when there is no damage type or the type is 1 or 6, and true otherwise; for
			// example, 3 gives true.
			if (model.DamageType == null || (model.DamageType == 1 | model.DamageType == 6 ))
			{
				item.IsDamaged = false;
			}
			else
			{
				item.IsDamaged = true;
			}

			return item;
		}

		#endregion

		/// <summary>
		/// On success the expression is compiled and applied to the entity; the compilation happens
		/// on every call. On failure the converter is never run, and a failed result carries the
		/// source result's errors.
		/// </summary>
		public static EntityResult<TModel> ToModelResult<TModel, TEntity>(this EntityResult<TEntity> result, Expression<Func<TEntity, TModel>> converter) where TModel : IModel where TEntity : IModel
		{
			EntityResult<TModel> modelResult;

			if (result.Success)
			{
				modelResult = EntityResult<TModel>.FromEntity(converter.Compile()(result.Entity));
			}
			else
			{
				modelResult = EntityResult<TModel>.Failed();
				modelResult.AddErrors(result.Errors);
			}

			return modelResult;
		}

		#region Plate Truck

		/// <summary>
		/// Goes through ApplyValuesToEntity, so a new record gets DaysLate recalculated just as an
		/// update does.
		/// </summary>
		public static PlateTrucking ToEntity(this PlateTruckingModel model)
		{
			var entity = new PlateTrucking();
			model.ApplyValuesToEntity(entity);
			return entity;
		}

		public static PlateTruckingModel ToModel(this PlateTrucking entity)
		{
			var model = new PlateTruckingModel()
				            {
						        Id = entity.Id,
						        Description = entity.Description,
						        Address = entity.Address,
						        Comments = entity.Comments,
						        ContactInfo = entity.ContactInfo,
						        GivenTo = entity.GivenTo,
						        DaysLate = entity.DaysLate,
						        MakeId = entity.MakeId,
						        ModelId = entity.ModelId,
						        Status = entity.Status,
						        Insured = entity.Insured,
						        ReturnDate = entity.ReturnDate,
								GivenDate = entity.GivenDate,
						        ExpectedDate = entity.ExpectedDate,
						        Year = entity.Year,
						        No = entity.No,
						        Vin = entity.Vin,
						        Fees = entity.Fees,
								FeesPaid = entity.FeesPaid,
						        FeesOutstanding = entity.FeesOutstanding
				            };

			// Make and Model become nested models only when their navigations were loaded. MakeId
			// and ModelId are copied regardless.
			if (entity.Make != null)
			{
				model.Make = entity.Make.ToModel();
			}

			if (entity.Model != null)
			{
				model.Model = entity.Model.ToModel();
			}

			return model;
		}

		public static void ApplyValuesToEntity(this PlateTruckingModel model, PlateTrucking entity)
		{
			entity.Description = model.Description;
			entity.Address = model.Address;
			entity.Comments = model.Comments;
			entity.ContactInfo = model.ContactInfo;
			entity.GivenTo = model.GivenTo;
			entity.DaysLate = model.DaysLate;
			entity.MakeId = model.MakeId;
			entity.ModelId = model.ModelId;
			entity.Status = model.Status;
			entity.Insured = model.Insured;
			entity.ReturnDate = model.ReturnDate;
			entity.ExpectedDate = model.ExpectedDate;
			entity.GivenDate = model.GivenDate;
			entity.Year = model.Year;
			entity.No = model.No;
			entity.Vin = model.Vin;
			entity.Fees = model.Fees;
			entity.FeesPaid = model.FeesPaid;
			entity.FeesOutstanding = model.FeesOutstanding;

			// DaysLate is first copied from the model, then recalculated whenever a date allows
			// it. Both branches compare calendar dates and ignore the time of day.
			if (entity.ReturnDate != null)
			{
				// A returned record is late by the whole days between expected and actual return.
				// For example, expected on day 10 and returned on day 13 gives 3, and an early
				// return gives 0. A null ExpectedDate makes the comparison false, which also gives
				// 0.
				entity.DaysLate = entity.ReturnDate >= entity.ExpectedDate ? Convert.ToInt32((entity.ReturnDate.Value.Date - entity.ExpectedDate.Value.Date).TotalDays) : 0;
			}
			else if (entity.ExpectedDate != null)
			{
				// A record not yet returned keeps counting against today, so a plate expected 5
				// days ago shows 5 and grows daily. When neither date is set, the copied model
				// value stays.
				entity.DaysLate = DateTime.Now >= entity.ExpectedDate ? Convert.ToInt32((DateTime.Now.Date - entity.ExpectedDate.Value.Date).TotalDays) : 0;
			}
		}

		#endregion

		#region Shopping Cart

		public static ShoppingCartModel ToModel(this ShoppingCart entity)
		{
			// StatusText is the string form of Status, kept next to the raw value for display.
			var model = new ShoppingCartModel
				            {
						        ItemId = entity.ItemId,
						        Token = entity.Token,
						        CreatedBy = entity.CreatedBy,
						        CreatedOn = entity.CreatedOn,
						        LastEditBy = entity.LastEditBy,
						        LastEditOn = entity.LastEditOn,
						        Notes = entity.Notes,
						        Price = entity.Price,
						        Status = entity.Status,
						        StatusReason = entity.StatusReason,
                                StatusText = entity.Status.ToString()
				            };

			// The image and description come from the linked item and stay unset when Item was not
			// loaded.
			if (entity.Item != null)
			{
				model.ImageUrl = entity.Item.ImageUrl;
				model.Description = entity.Item.Description;
			}

			if (entity.CreatedByUser != null)
			{
				model.CreatedByUser = entity.CreatedByUser.UserName;
			}

			if (entity.LastEditByUser != null)
			{
				model.LastEditByUser = entity.LastEditByUser.UserName;
			}

			return model;
		}

		/// <summary>
		/// Only stored cart fields go back. StatusText, the item-derived image and description, and
		/// the user names are display-only.
		/// </summary>
		public static ShoppingCart ToEntity(this ShoppingCartModel model)
		{
			return new ShoppingCart
				       {
						   ItemId = model.ItemId,
						   CreatedBy = model.CreatedBy,
						   CreatedOn = model.CreatedOn,
						   LastEditBy = model.LastEditBy,
						   LastEditOn = model.LastEditOn,
						   Notes = model.Notes,
						   Price = model.Price,
						   Token = model.Token,
						   Status = model.Status,
						   StatusReason = model.StatusReason
				       };
		}

		#endregion
	}
}
