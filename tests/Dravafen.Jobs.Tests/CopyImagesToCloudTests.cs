/*
 * An end-to-end test of CopyImagesToCloud.TrySync. It starts a local FTP server (pyftpdlib) rooted
 * at a temporary folder and an HttpListener that serves two of three photo paths. It seeds one
 * published item with three media rows and plants a stray file in that item's FTP folder. After
 * the sync it checks which files are on disk and how the media rows and ImageUrl were updated. The
 * finally block stops both servers and deletes the temporary root even when an assertion fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Dravafen.Automotive.Common.Data;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Automotive.Frame.Jobs;
using Xunit;

namespace Dravafen.Tests
{
    public class CopyImagesToCloudTests
    {
        [Fact]
        public void UnsyncedPhotosGoToTheMediaHostStrayFilesGoAndMissingSourcesAreSkipped()
        {
            // A fresh folder per run means files left by an earlier run cannot satisfy the
            // existence checks below.
            var ftpRoot = Path.Combine(Path.GetTempPath(), "dravafen-ftp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ftpRoot);
            // The -w flag grants write permission so uploads and deletions work, and -d roots the
            // server at ftpRoot, which is why the assertions can read the uploaded files straight
            // from disk.
            var ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p 2121 -w -u uploader@media-host.example -P \"<ftp-password>\" -d " + ftpRoot) { UseShellExecute = false });
            var source = new HttpListener();
            source.Prefixes.Add("http://127.0.0.1:8181/");
            source.Start();
            // The dealer site: the two photos that exist; any other path is not found.
            new Thread(() =>
            {
                // IsBackground is set on this thread so the serving loop cannot keep the test
                // process alive after the test returns.
                while (source.IsListening)
                {
                    var context = source.GetContext();
                    // Only the front and back photo paths answer 200, with a body of "photo " plus
                    // the path, for example "photo /pic/front.jpg", which the first assertion
                    // compares; gone.jpg gets a 404 with an empty body.
                    var found = context.Request.Url.AbsolutePath == "/pic/front.jpg" || context.Request.Url.AbsolutePath == "/pic/back.jpg";
                    context.Response.StatusCode = found ? 200 : 404;
                    var body = Encoding.ASCII.GetBytes(found ? "photo " + context.Request.Url.AbsolutePath : "");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            try
            {
                // Process.Start returns before python has bound the port, so this polls up to 50
                // times at 100 ms (about five seconds); if the port never opens the loop simply
                // ends and the test goes on.
                for (var i = 0; i < 50 && !Listening(2121); i++) Thread.Sleep(100);
                int itemId;
                using (var db = new ApplicationDbContext())
                {
                    // Dropping and re-initializing the database gives a known starting state;
                    // db.Users.First() below throws if initialization leaves no user.
                    db.Database.Delete();
                    db.Database.Initialize(true);
                    var item = new Item
                    {
                        DocType = DocType.Published, Make = "Volvo", Model = "V70", Vin = "YV1SW61R041234567", PurchaseDate = DateTime.Today,
                        PurchasedFrom = new Company { Name = "Auction Ltd" }, CreatedBy = db.Users.First().Id, CreatedOn = DateTime.Now,
                        LastEditOn = DateTime.Now, ImageUrl = "/pic/front.jpg"
                    };
                    // Two of the three media names are served by the source, and gone.jpg is the
                    // one it answers 404 for.
                    foreach (var name in new[] { "front.jpg", "back.jpg", "gone.jpg" })
                    {
                        item.MediaList.Add(new Media { MediaId = Guid.NewGuid(), MediaName = name, MediaPath = "/pic/" + name, CreatedOn = DateTime.Now });
                    }
                    db.Set<Item>().Add(item);
                    db.SaveChanges();
                    // The id is assigned by the database during SaveChanges, and the FTP folder
                    // below is named after it.
                    itemId = item.Id;
                }
                var folder = Path.Combine(ftpRoot, "images", "cars", itemId.ToString());
                Directory.CreateDirectory(folder);
                // old.jpg is named by no media row, so its absence afterwards shows the sync
                // removes stray files.
                File.WriteAllText(Path.Combine(folder, "old.jpg"), "a photo no media names");

                new CopyImagesToCloud().TrySync();

                Assert.Equal("photo /pic/front.jpg", File.ReadAllText(Path.Combine(folder, "front.jpg")));
                Assert.True(File.Exists(Path.Combine(folder, "back.jpg")));
                Assert.False(File.Exists(Path.Combine(folder, "old.jpg")));
                // The 404 source must not leave any file behind for gone.jpg.
                Assert.False(File.Exists(Path.Combine(folder, "gone.jpg")));
                using (var db = new ApplicationDbContext())
                {
                    var item = db.Set<Item>().Include("MediaList").Single(x => x.Id == itemId);
                    var front = item.MediaList.Single(m => m.MediaName == "front.jpg");
                    Assert.True(front.IsSynced);
                    // A synced photo's MediaPath becomes the public URL, which is the media host's
                    // /media/ prefix followed by the same images/cars/<id>/<name> path used on the
                    // FTP server.
                    Assert.Equal("http://media-host.example/media/images/cars/" + itemId + "/front.jpg", front.MediaPath);
                    // ImageUrl started as the relative front photo path, so this equality shows it
                    // is rewritten together with that media row.
                    Assert.Equal(front.MediaPath, item.ImageUrl);
                    Assert.True(item.MediaList.Single(m => m.MediaName == "back.jpg").IsSynced);
                    // The 404 response leaves gone.jpg unsynced.
                    Assert.False(item.MediaList.Single(m => m.MediaName == "gone.jpg").IsSynced);
                }
            }
            finally
            {
                source.Stop();
                ftp.Kill();
                Directory.Delete(ftpRoot, true);
            }
        }

        private static bool Listening(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
