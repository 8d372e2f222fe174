/*
 * Downloads every unsynced vehicle photo from the dealer site, uploads it over FTP into a folder
 * per vehicle, then points the media row, and the vehicle's main image when it matched, at the new
 * public address. TrySync opens the database context and FTP connection that Sync, SyncItem,
 * SyncMedia and DeleteDetachedFiles all share, so it must run before any of them. After uploading,
 * vehicles edited in the last day have their FTP folders pruned of files that none of their synced
 * media name.
 */
using Dravafen.Automotive.Common.Data;
using Dravafen.Common.Logging;
using Dravafen.Common.Utility;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Net;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Domain.Common;

using FluentFTP;

namespace Dravafen.Automotive.Frame.Jobs
{
    public class CopyImagesToCloud
    {
        private readonly ILogger _logger = new TextLoggerFactory().GetLogger(typeof(CopyImagesToCloud));
        private ApplicationDbContext _context;
        private readonly WebClient _webClient = new WebClient();
        private FtpClient _ftp;
        /// <summary>
        /// Running count of media attempted across all vehicles in one run, used only to number log
        /// lines.
        /// </summary>
        private int _counter;

        public CopyImagesToCloud()
        {

        }
        public void TrySync()
        {
            _context = new ApplicationDbContext();
            _ftp = new FtpClient
            {
                Host = System.Configuration.ConfigurationManager.AppSettings["FtpHost"] ?? "203.0.113.10",
                Port = int.Parse(System.Configuration.ConfigurationManager.AppSettings["FtpPort"] ?? "21"),
                Credentials = new NetworkCredential("uploader@media-host.example", "<ftp-password>")
            };

            try
            {
                // A failed connect is disconnected and rethrown, so the job fails instead of
                // running without FTP.
                _ftp.Connect();
            }
            catch
            {
                _ftp.Disconnect();
                _context.Dispose();
                throw;
            }

            // Work runs only when the connection is up; otherwise the method returns without
            // logging anything.
            if (_ftp.IsConnected)
            {
                try
                {
                    Sync();
                }
                finally
                {
                    _webClient.Dispose();
                    _ftp.Disconnect();
                    _context.Dispose();
                }
                _logger.Info("________________________________________________________!");
                _logger.Info("COMPLETED!");
            }
        }

        private void Sync()
        {


            // Unsynced media are counted first so the vehicle query and its log line are skipped
            // when nothing is pending.
            var total = _context.Set<Media>().Count(x => x.IsSynced == false);

            if (total > 0)
            {
                // Vehicles and their media are loaded through the same tracked context, so the
                // SaveChanges calls in SyncItem persist changes to both the media row and the
                // item.
                var vehicles = _context.Set<Item>()
                    .Include(x => x.MediaList)
                    .Where(x =>
                        x.MediaList.Any(m => m.IsSynced == false)).ToList();

                _logger.InfoFormat("{0} items to sync", total);

                foreach (var vehicle in vehicles)
                {

                    SyncItem(vehicle);
                }

            }

            // The prune step looks only at vehicles whose LastEditOn falls within the past 24
            // hours of local time, and passes only their synced media as the list of files to
            // keep.
            var offset = DateTime.Now.AddDays(-1);
            var latest = _context.Set<Item>()
                .Include(x => x.MediaList)
                .Where(x =>
                    x.LastEditOn > offset).ToList();

            if (latest.Count > 0)
            {
                _logger.InfoFormat("{0} items for detached file check", latest.Count);
                foreach (var vehicle in latest)
                {

                    DeleteDetachedFiles(vehicle.Id, vehicle.MediaList.Where(x => x.IsSynced));
                }
            }
        }

        private void SyncItem(Item item)
        {

            var mediaSet = _context.Set<Media>();
            _logger.InfoFormat("Car Id:{0}", item.Id);
          
            foreach (var media in item.MediaList.Where(x=> !x.IsSynced))
            {
                _counter++;
                _logger.InfoFormat("{0}.{1} syncing...", _counter, media.MediaName);

                try
                {
                    // The stored path is relative to the dealer site, so it is appended to the
                    // site root; a failed download throws and is handled by the catch below.
                    using (var memoryStream = new MemoryStream(_webClient.DownloadData((System.Configuration.ConfigurationManager.AppSettings["DealerSiteUrl"] ?? "http://dealer-site.example") + media.MediaPath)))
                    {
                        // Checked before the path is replaced, because afterwards the media path
                        // no longer matches the item's ImageUrl.
                        var isMain = item.ImageUrl == media.MediaPath;
                        string url;
                        if (SyncMedia(memoryStream, media.MediaName, item.Id.ToString(), out url))
                        {
                            // Each media is saved right after its upload, so a failure later in
                            // the loop leaves earlier uploads marked synced.
                            var storedMedia = mediaSet.FirstOrDefault(x => x.MediaId == media.MediaId);
                            storedMedia.MediaPath = url;

                            if (isMain)
                            {
                                item.ImageUrl = url;

                            }

                            storedMedia.IsSynced = true;
                            _context.SaveChanges();
                            _logger.InfoFormat("{0}.{1} synced!", _counter, media.MediaName);

                        }
                    }

                }
                catch (Exception exception)
                {
                    // Errors are logged and swallowed per media so one bad photo does not stop the
                    // rest; a message containing 404 is logged as a deleted source image.
                    _logger.ErrorFormat(exception.Message.Contains("404") ? "File deleted, and cant be syncted" : exception.ToFriendlyString());

                }
            }
        }
        /// <summary>
        /// Writes to /images/cars/{vehicle id}/{media name} and returns true with the public
        /// address only when a new file was written; if that file already exists nothing is written
        /// and false is returned, so the media stays unsynced.
        /// </summary>
        private bool SyncMedia(MemoryStream stream, string fileName, string dir, out string outputPath)
        {

            bool response = false;
            outputPath = null;

            if (!_ftp.IsConnected)
            {
                _logger.Warn("Ftp not connected");
                return false;
            }
            var targetDirectory = "/images/cars/" + dir;
            if (!_ftp.DirectoryExists(targetDirectory))
            {
                _ftp.CreateDirectory(targetDirectory);
            }

            var targetFileName = "/images/cars/" + dir + "/" + fileName;

            _logger.Info("Destination file for writing");
            _logger.Info(targetFileName);

            if (!_ftp.FileExists(targetFileName))
            {
                using (var ftpStream = _ftp.OpenWrite(targetFileName))
                {
                
                    stream.WriteTo(ftpStream);

                }
                // Success is judged by the file being visible on the server once the write has
                // closed.
                response = _ftp.FileExists(targetFileName);
            }

            if (response)
            {
                // The public address is a fixed media prefix plus the same FTP path, for example
                // the prefix followed by /images/cars/42/front.jpg.
                outputPath = "http://media-host.example/media" + targetFileName;

                _logger.Info("Output Path");
                _logger.Info(outputPath);
            }
            return response;
        }
     
        private void DeleteDetachedFiles(long id, IEnumerable<Media> medias)
        {
            Console.ForegroundColor = ConsoleColor.Cyan;

            Console.WriteLine("Checking Car-{0}...", id);
            Console.ForegroundColor = ConsoleColor.White;
            var files = _ftp.GetListing("/images/cars/" + id, FtpListOption.AllFiles);

            // An empty keep list skips deletion, so a vehicle with no synced media never has its
            // folder emptied; otherwise, with synced a.jpg and b.jpg and a folder holding a.jpg
            // and c.jpg, only c.jpg is deleted.
            if (medias.Any())
            {
                foreach (var file in files)
                {
                    Console.WriteLine("Checking {0}", file.FullName);
                    if (medias.All(x => x.MediaName != file.Name))
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("Deleting {0}", file.FullName);
                        Console.ForegroundColor = ConsoleColor.White;
                        _ftp.DeleteFile(file.FullName);
                    }
                }
            }




        }
    }
}
