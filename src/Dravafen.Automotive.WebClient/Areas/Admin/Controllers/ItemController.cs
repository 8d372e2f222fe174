/*
 * Serves the admin inventory pages and manages the images attached to an item. Most actions only
 * render a view and load no data here. UploadImage checks the posted file, re-encodes it through
 * ImageHelper into ~/Content/saved/pic/{itemId}, and appends a new Media to the item's MediaList.
 * DeleteImage removes every media of the item that shares the chosen one's original upload name,
 * deletes local files for unsynced media, and picks a new cover ImageUrl when needed. Both paths
 * persist the item through IItemService.UpdateItem.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Domain.Auto.Configuration;
using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Automotive.Common.Services.Auto;
using Dravafen.Automotive.Common.Services.Common;
using Dravafen.Automotive.Common.ViewModels;
using Dravafen.Automotive.Common.ViewModels.Common;
using Dravafen.Automotive.Frame.Web.Mvc;
using Dravafen.Common.Domain;
using Dravafen.Drawing.Utility;
using Dravafen.Web.Frame.Mvc.Controllers;
using FluentFTP;

namespace Dravafen.Automotive.WebClient.Areas.Admin.Controllers
{
	/// <summary>
	/// Uses IItemService to load and save items and IMediaService to look up and delete stored
	/// media records.
	/// </summary>
	public class ItemController : MvcControllerBase
	{
		private readonly IItemService _itemService;
		private readonly IMediaService _mediaService;
        private readonly ItemSettings _itemSettings;

        public ItemController(IItemService itemService, IMediaService mediaService, ItemSettings itemSettings)
        {
            _itemService = itemService;
            _mediaService = mediaService;
            _itemSettings = itemSettings;
        }

		public System.Web.Mvc.ActionResult Makes()
		{
			return View();
		}

		public ActionResult Models()
		{
			return View();
		}

		public ActionResult TitleStatuses()
		{
			return View();
		}

		public ActionResult ExpenseTypes()
		{
			return View();
		}

		public ActionResult TitleBrands()
		{
			return View();
		}

		public System.Web.Mvc.ActionResult Warranties()
		{
			return View();
		}

		public System.Web.Mvc.ActionResult CarOptions()
		{
			return View();
		}

		public System.Web.Mvc.ActionResult Published()
		{
			// Restricted requests go to the parts sales page instead of the published list, which
			// is also this area's default route.
			if (Request.IsRestricted())
				return RedirectToAction("InventoryPartSales");
			return View();
		}

		public System.Web.Mvc.ActionResult EditPublished()
		{
			return View();
		}

		public System.Web.Mvc.ActionResult Sold()
		{
			return View();
		}

		public System.Web.Mvc.ActionResult Archived()
		{
			return View();
		}

		public System.Web.Mvc.ActionResult EditSold()
		{
			return View();
		}

		public ActionResult BillOfSale()
		{
			return View();
		}

		public ActionResult BillOfSaleCflo()
		{
			return View();
		}

		public ActionResult BillOfSaleInsurance()
		{
			return View();
		}

		public ActionResult BillOfSaleInsuranceCflo()
		{
			return View();
		}

		public ActionResult BuyerGuide()
		{
			return View();
		}

		public ActionResult BuyerGuideCflo()
		{
			return View();
		}

		public ActionResult VehicleRepairInvoice()
		{
			return View();
		}

		public ActionResult OdometerDiscloser()
		{
			return View();
		}

		public ActionResult DealerRegPlatePermit()
		{
			return View();
		}

		public ActionResult VehicleRepairInvoiceCflo()
		{
			return View();
		}

		public ActionResult OdometerDiscloserCflo()
		{
			return View();
		}

		public ActionResult DealerRegPlatePermitCflo()
		{
			return View();
		}

		public ActionResult InventoryPartSales()
		{
			return View();
		}

		#region Images

		public ActionResult ImagesPartial()
		{
			return PartialView();
		}

		/// <summary>
		/// Loads the file from disk and writes a resized copy to saveAs through ImageHelper; the
		/// using block disposes the source image afterwards.
		/// </summary>
		protected void SaveImage(string sourceImagePath, string saveAs, Size size)
		{
			using (var img = Image.FromFile(sourceImagePath))
			{
				ImageHelper.ResizeAndSave(img, saveAs, size, 75);
			}
		}

		/// <summary>
		/// Returns the item's resulting ImageUrl as JSON, which may be null; any exception becomes
		/// a server error response.
		/// </summary>
		public ActionResult DeleteImage(long itemId, Guid mediaId)
		{
			try
			{
				 var item = _itemService.GetItem(itemId).Entity;
				 var mediaToDelete = _mediaService.FindMedia(mediaId);
				 // Variants are grouped by InitialName, so one request clears every size of that
				 // upload, and two uploads with the same original file name are both removed.
				 var deleteList = item.MediaList.Where(x => x.InitialName == mediaToDelete.InitialName).ToList();
				 var changedImgUrl = false;
				 foreach (var variant in deleteList)
				 {
					 // The entry is looked up again by MediaId so the instance removed is the one
					 // held in the item's own list.
					 var itemMedia = item.MediaList.FirstOrDefault(x => x.MediaId == variant.MediaId);
					 if (itemMedia != null)
					 {
						 item.MediaList.Remove(itemMedia);
						 item.MediaCount = item.MediaList.Count;
						 item.LastEditOn = DateTime.Now;
						 item.LastEditBy = CurrentUser.GetIdValue<long>();
						 var storedMedia = _mediaService.FindMedia(variant.MediaId);
						 // Records whether the current cover is among the removed variants so a
						 // replacement can be chosen after the loop.
						 if (!String.IsNullOrEmpty(item.ImageUrl) && storedMedia.MediaPath == item.ImageUrl)
							 changedImgUrl = true;

						 storedMedia.Deleted = true;
						 // Synced media keep their stored record and file; only the deleted flag
						 // and the item update apply to them.
						 if (!storedMedia.IsSynced)
						 {
							 // The file is deleted first, and the media record and item change
							 // only once the file is confirmed gone; if File.Delete throws, the
							 // catch returns an error without saving this removal.
							 var file = Server.MapPath(itemMedia.MediaPath);
							 System.IO.File.Delete(file);
							 if (!System.IO.File.Exists(file))
							 {
								 _mediaService.DeleteMedia(storedMedia);
								 _itemService.UpdateItem(item);
							 }
						 }
						 else
						 {
							 _itemService.UpdateItem(item);
						 }
					 }
				 }
					 
					  
				// The new cover is the earliest-created lg variant, or null when none remain.
				// Example: deleting the first of three uploads makes the second upload's lg image
				// the cover.
				if(changedImgUrl || String.IsNullOrEmpty(item.ImageUrl))
				{
					var res = item.MediaList.OrderBy(x => x.CreatedOn).FirstOrDefault(x => x.MediaSize == "lg");
					item.ImageUrl = res != null ? res.MediaPath : null;

					_itemService.UpdateItem(item);
				}

				return JsonContent(item.ImageUrl);
			}
			catch (Exception e)
			{
				return InternalServerError(e);
			}
		}

		/// <summary>
		/// Expects the multipart file under the key file; when no files are posted at all, it
		/// returns false as JSON.
		/// </summary>
		[HttpPost]
		public ActionResult UploadImage(long itemId, string folder)
		{
			try
			{
				if (Request.Files.AllKeys.Any())
				{
					var item = _itemService.GetItem(itemId).Entity;
					var postedFile = Request.Files["file"];
					// Files over 8,100,000 bytes or with names over 50 characters are rejected
					// with 400 before anything is written.
					if (postedFile.ContentLength > 8100000)
					{
						return JsonError(HttpStatusCode.BadRequest, "Invalid image size", false);
					}
					if (postedFile.FileName.Length > 50)
					{
						return JsonError(HttpStatusCode.BadRequest, String.Format("File {0} name is too long, length should be less then 50 characters", postedFile.FileName), false);
					}
					// The item id is the subfolder name, so item 42 writes into
					// ~/Content/saved/pic/42.
					var media = UploadMediaToLocalFolder(postedFile, itemId.ToString());

					if (media != null)
					{
						// Order is one past the current count, so the first image of an empty item
						// gets 1 and becomes its cover; MediaCount 3 gives order 4.
						media.MediaOrder = item.MediaCount == 0 ? 1 : item.MediaCount + 1;
						media.MediaFolder = folder;

						if (media.MediaOrder == 1)
						{
							item.ImageUrl = media.MediaPath;
						}
						
						item.MediaList.Add(media);
						item.MediaCount = item.MediaList.Count;
						item.LastEditOn = DateTime.Now;
						item.LastEditBy = CurrentUser.GetIdValue<long>();
						_itemService.UpdateItem(item);
					}

					return JsonContent(media.ToModel());
				}
			}
			catch (Exception e)
			{
				LogException(e);
				return InternalServerError(e);
			}
			return JsonContent(false);
		}

		/// <summary>
		/// Creates the item folder if needed, decodes the upload as an image (a stream that is not
		/// an image throws), re-encodes it at its own size, and returns a Media for the written
		/// file, or null if the file is absent afterwards.
		/// </summary>
		Media UploadMediaToLocalFolder(HttpPostedFileBase postedFile, string subdir)
		{
			string dir = String.Format("{0}/{1}", "~/Content/saved/pic", subdir);

			string physicalFolder = Server.MapPath(dir);
			if (!Directory.Exists(physicalFolder))
			{
				Directory.CreateDirectory(physicalFolder);
			}

			Media media;
			string filePath;

			using (var sr = postedFile.InputStream)
			using (var image = Image.FromStream(sr))
			{
				// The stored name is the original name, then ~lg, the subfolder and an extension;
				// car.png uploaded for item 42 becomes car~lg42.png.
				media = new Media
				{
					MediaId = Guid.NewGuid(),
					MediaName = string.Format("{0}~{1}{2}{3}", Path.GetFileNameWithoutExtension(postedFile.FileName), "lg", subdir, GetImageExtension(image, postedFile.FileName)),
					MediaSize = "lg",
					MediaType = postedFile.ContentType,
					InitialContentLength = postedFile.ContentLength,
					InitialName = postedFile.FileName,
					CreatedOn = DateTime.Now
				};

				// MediaPath keeps the app-relative URL for the browser, while filePath is the
				// physical path the image is written to.
				string mediaPath = Path.Combine(dir, media.MediaName);
				filePath = Server.MapPath(mediaPath);
				media.MediaPath =  Url.Content(mediaPath);

				using (var stream = System.IO.File.Create(filePath))
				{
					ImageHelper.WriteToStream(image, stream, image.Size, 75);
					// ContentLength records the re-encoded size, while InitialContentLength keeps
					// the size of the upload.
					media.ContentLength = stream.Length;
				}
			}

			if (System.IO.File.Exists(filePath))
            {
                return media;
            }
            else
            {
                return null;
            }
		}

		/// <summary>
		/// Keeps the upload's extension only when the decoder for the image's actual format lists
		/// it; otherwise returns that decoder's first extension in lower case. A PNG named
		/// photo.jpg becomes .png, while a JPEG named photo.JPG keeps .JPG. Throws for formats with
		/// no decoder.
		/// </summary>
		private static string GetImageExtension(Image image, string fileName)
		{
			var codec = ImageCodecInfo.GetImageDecoders().FirstOrDefault(c => c.FormatID == image.RawFormat.Guid);
			if (codec == null || String.IsNullOrEmpty(codec.FilenameExtension))
				throw new InvalidOperationException("Unsupported image format");

			var extensions = codec.FilenameExtension.Split(';').Select(e => e.Trim().TrimStart('*')).Where(e => e.Length > 0).ToArray();
			var extension = Path.GetExtension(fileName);
			return extensions.Any(e => String.Equals(e, extension, StringComparison.OrdinalIgnoreCase))
				? extension
				: extensions[0].ToLowerInvariant();
		}

		private static bool DeleteFileFromFtp(string fileName, string dirName)
		{
			var client = new FtpClient()
			{
				Host = "ftp.hosting.example",
				Credentials = new System.Net.NetworkCredential("ftp-user@mail.example", "FTP_PASSWORD_PLACEHOLDER")
			};

			client.Connect();

			string fileFTPPath = "/images/cars/" + dirName + "/" + fileName;
			if (client.FileExists(fileFTPPath))
			{
				client.DeleteFile(fileFTPPath);
				if (client.FileExists(fileFTPPath))
				{
					return false;
				}
			}
			return true;

		}

		public ActionResult ItemImageEditView()
		{
			return PartialView();
		}

        #endregion

		public System.Web.Mvc.ActionResult PartsOnly()
		{
			return View();
		}

		public System.Web.Mvc.ActionResult PlateTrucking()
		{
			return View();
		}
		public ActionResult TitleStatusTracking(long itemId)
		{
			return View();
		}

		public ActionResult TitleStatusDue()
		{
			return View();
		}
	}
}
