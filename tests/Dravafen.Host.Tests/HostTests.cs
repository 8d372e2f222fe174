/*
 * Tests the application from outside, as a client of the running server. The static constructor
 * waits until a public API call answers. The tests then take bearer tokens from the token endpoint
 * or sign in through forms, call the JSON API, the MVC pages and the admin upload actions, and
 * assert on status codes, redirects and bodies. A shared client that keeps no cookies and follows
 * no redirects serves most calls; a test that needs a session builds its own with NewBrowser. Api,
 * Token and Json compose requests and check answers. Names made by Unique keep each test's rows
 * apart from other tests' rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dravafen.Tests
{
    /// <summary>
    /// The application as the start command serves it: http://127.0.0.1:8080 and https://127.0.0.1:8443.
    /// </summary>
    public class HostTests
    {
        /// <summary>
        /// The plain and TLS bases of the served application; the token endpoint is expected to
        /// refuse requests over the plain one.
        /// </summary>
        private const string Http = "http://127.0.0.1:8080/";
        private const string Https = "https://127.0.0.1:8443/";
        /// <summary>
        /// A phone browser's user agent, which makes the server redirect the site root to the car
        /// list.
        /// </summary>
        private const string IPhone = "Mozilla/5.0 (iPhone; CPU iPhone OS 16_0 like Mac OS X) AppleWebKit/605.1.15 Mobile/15E148";
        /// <summary>
        /// Shared by every test and by the static constructor. It keeps no cookies, so its calls
        /// carry no sign-in session, and it does not follow redirects.
        /// </summary>
        private static readonly HttpClient Client = NewBrowser(false);

        /// <summary>
        /// Polls a public endpoint up to 60 times with 2-second pauses, about two minutes plus the
        /// time of the requests themselves, and goes on once it answers OK. If it never does, the
        /// tests still run and fail on their own calls.
        /// </summary>
        static HostTests()
        {
            // The first request compiles the application and makes the database.
            for (var i = 0; i < 60 && Get(Http + "api/item/getpaymentmethods").StatusCode != HttpStatusCode.OK; i++)
            {
                Thread.Sleep(2000);
            }
        }

        // A client of its own, with its own cookies when asked; the start command's certificate is self-signed.
        private static HttpClient NewBrowser(bool cookies = true)
        {
            // Redirects are not followed, so tests can assert redirect status codes and their
            // Location headers. The certificate callback accepts any certificate. The three-minute
            // timeout leaves room for the slow first requests.
            var handler = new HttpClientHandler { AllowAutoRedirect = false, UseCookies = cookies, ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true };
            return new HttpClient(handler) { Timeout = TimeSpan.FromMinutes(3) };
        }

        /// <summary>
        /// Blocks on the response; a token, when given, is sent as a bearer Authorization header.
        /// </summary>
        private static HttpResponseMessage Get(string url, string token = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return Client.SendAsync(request).Result;
        }

        // A call of the JSON API over HTTPS: GET without a body, POST with it.
        private static HttpResponseMessage Api(string path, object body = null, string token = null)
        {
            // The body decides the method: null sends a GET, anything else a POST. A call that
            // must POST without data therefore passes the string "{}".
            var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, Https + "api/" + path);
            if (body != null)
            {
                // A string is sent as it stands, already JSON such as a JToken's text or "{}"; any
                // other object is serialized by Json.NET first.
                request.Content = new StringContent(body as string ?? JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return Client.SendAsync(request).Result;
        }

        private static string Text(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Fails the test with the status and body when the response is not a success, so a broken
        /// call shows the server's message. It then parses the body as any JSON token, object or
        /// array.
        /// </summary>
        private static JToken Json(HttpResponseMessage response)
        {
            Assert.True(response.IsSuccessStatusCode, response.StatusCode + ": " + Text(response));
            return JToken.Parse(Text(response));
        }

        /// <summary>
        /// Posts a password grant as form fields and returns the raw response, so callers can check
        /// refusals as well as read access_token.
        /// </summary>
        private static HttpResponseMessage Token(string baseUrl, string userName, string password)
        {
            return Client.PostAsync(baseUrl + "api/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "password" }, { "username", userName }, { "password", password }
            })).Result;
        }

        /// <summary>
        /// Goes through Json, so a refused administrator sign-in fails the calling test at once.
        /// </summary>
        private static string AdminToken()
        {
            return (string)Json(Token(Https, "admin", "Admin-123"))["access_token"];
        }

        /// <summary>
        /// Appends the first eight hex digits of a new GUID: "clerk" becomes "clerk" plus eight
        /// characters, which lets searches single out rows each test adds.
        /// </summary>
        private static string Unique(string name)
        {
            return name + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Saves one new company flagged as both supplier and customer, then reads its id back by
        /// searching its unique name. Single fails if the search matches any other row.
        /// </summary>
        private static int AddCompany(string token, string name)
        {
            Json(Api("company/savelist", new[] { new { Name = name, IsSupplier = true, IsCustomer = true, IsNew = true } }, token));
            return (int)Json(Api("company/getlist?take=10&search=" + name, null, token)).Single()["Id"];
        }

        /// <summary>
        /// Posts a published item with a VIN made from a fixed prefix and a Unique suffix,
        /// upper-cased, and with a new supplier from AddCompany. Issues are passed on as given,
        /// null when the caller has none. Returns the Entity node of the answer.
        /// </summary>
        private static JToken AddItem(string token, object issues = null)
        {
            var vin = Unique("YV1AS88").ToUpperInvariant();
            return Json(Api("item/addpublished", new
            {
                DocType = "Published", Vin = vin, Make = "Volvo", Model = "240", Color = "Blue", Year = 1988, Quantity = 1,
                PurchasedFromId = AddCompany(token, Unique("Supplier")), PurchaseDate = DateTime.Today, RetailCost = 3500,
                DisplayAtHome = true, DisplayInCarList = true, Affiliate = new[] { "127.0.0.1" }, Issues = issues
            }, token))["Entity"];
        }

        /// <summary>
        /// Draws a 64 by 48 bitmap of one colour and returns it encoded as JPEG, so the upload
        /// receives real image bytes.
        /// </summary>
        private static byte[] Photo()
        {
            using (var bitmap = new Bitmap(64, 48))
            using (var stream = new MemoryStream())
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.Firebrick);
                }
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        [Fact]
        public void TheAdministratorGetsATokenOverHttpsAndCallsTheApiWithIt()
        {
            // The token is asked for over TLS. The expires_in value must lie between one second
            // and fourteen days: 14 × 24 × 3600 = 1209600 seconds.
            var granted = Token(Https, "admin", "Admin-123");
            Assert.Equal(HttpStatusCode.OK, granted.StatusCode);
            var token = (string)JObject.Parse(Text(granted))["access_token"];
            Assert.InRange((long)JObject.Parse(Text(granted))["expires_in"], 1, 14 * 24 * 3600);

            var users = Get(Https + "api/account/getusers", token);
            Assert.Equal(HttpStatusCode.OK, users.StatusCode);
            Assert.Contains("\"UserName\":\"admin\"", Text(users));

            // Without a bearer token the same call is refused with 401. A wrong password gives 400
            // with invalid_grant, and a token request over plain HTTP gets anything but 200.
            Assert.Equal(HttpStatusCode.Unauthorized, Get(Https + "api/account/getusers").StatusCode);
            var refused = Token(Https, "admin", "wrong");
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Contains("invalid_grant", Text(refused));
            Assert.NotEqual(HttpStatusCode.OK, Token(Http, "admin", "Admin-123").StatusCode);
        }

        [Fact]
        public void UsersRolesAndManagementAndOnlyAnAdministratorRunsSql()
        {
            var token = AdminToken();
            var name = Unique("clerk");
            // Creates a user and finds it by name on a page of up to 100. Then assigns the
            // Registered role by sending back the role object that getuserroles returned.
            Json(Api("account/create", new { UserName = name, Email = name + "@dealer.test", Password = "Clerk-123", IsActive = true }, token));
            var user = Json(Api("account/getuserspaged?take=100", null, token))["Paged"].Single(u => (string)u["UserName"] == name);
            var registered = Json(Api("account/getuserroles?take=10", null, token)).Single(r => (string)r["SystemName"] == "Registered");
            Json(Api("account/update", new { Id = user["Id"], UserName = name, Email = name + "@dealer.test", IsActive = true, Roles = new[] { registered } }, token));
            Assert.Equal("Registered", (string)Json(Api("account/get?userId=" + user["Id"], null, token))["Entity"]["Roles"].Single()["SystemName"]);

            var role = Unique("Clerks");
            Json(Api("account/adduserrole", new { Name = role, SystemName = role, Active = true }, token));
            var roleId = Json(Api("account/getuserroles?take=10", null, token)).Single(r => (string)r["Name"] == role)["Id"];
            Assert.Equal(role, (string)Json(Api("account/getuserrole?roleId=" + roleId, null, token))["Entity"]["SystemName"]);

            // A token for the new user, who holds only Registered. Each of the four admin calls
            // must answer 401 to it; the delete call takes only an id and the role calls a full
            // role.
            var clerkToken = (string)Json(Token(Https, name, "Clerk-123"))["access_token"];
            foreach (var call in new[] { "account/delete", "account/adduserrole", "account/updateuserrole", "account/deleteuserrole" })
            {
                var body = call == "account/delete" ? (object)new { Id = user["Id"] } : new { Id = roleId, Name = role + "X", SystemName = role + "X", Active = true };
                Assert.Equal(HttpStatusCode.Unauthorized, Api(call, body, clerkToken).StatusCode);
            }
            Json(Api("account/deleteuserrole", new { Id = roleId }, token));
            Assert.DoesNotContain(Json(Api("account/getuserroles?take=10", null, token)), r => (string)r["SystemName"] == role);
            // The clerk's SQL call is refused as a server error carrying "Permission denied!", not
            // as 401. The administrator's call returns the column names and the rows.
            var denied = Api("management/runsql", new { sql = "SELECT 1" }, clerkToken);
            Assert.Equal(HttpStatusCode.InternalServerError, denied.StatusCode);
            Assert.Contains("Permission denied!", Text(denied));
            var rows = Json(Api("management/runsql", new { sql = "SELECT UserName FROM AspNetUsers ORDER BY Id" }, token));
            Assert.Equal("UserName", (string)rows["Columns"].Single());
            Assert.Contains(rows["Set"], r => (string)r["UserName"] == name);

            // The "{}" body turns the call into a POST with an empty JSON object, and the answer
            // must be the JSON value true.
            Assert.True((bool)Json(Api("management/resetcache", "{}", token)));
            var partner = Unique("Partner");
            // The ratio sent as 0.25 must read back as exactly 0.25m.
            Json(Api("management/savepartners", new[] { new { Name = partner, Ratio = 0.25, IsNew = true } }, token));
            Assert.Contains(Json(Api("management/getpartners", null, token)), p => (string)p["Name"] == partner && (decimal)p["Ratio"] == 0.25m);
        }

        [Fact]
        public void CompaniesAndCatalogListsAreSavedAndRead()
        {
            var token = AdminToken();
            var customer = Unique("Buyer");
            Json(Api("company/savelist", new[] { new { Name = customer, IsCustomer = true, IsNew = true } }, token));
            Assert.Equal(customer, (string)Json(Api("company/getcustomers?take=10&search=" + customer, null, token)).Single()["Name"]);
            // The customer-only company must not appear among suppliers even when searched by its
            // full name.
            Assert.Empty(Json(Api("company/getsuppliers?take=10&search=" + customer, null, token)));
            // A page holds customers or suppliers only; a row added and deleted before the save is not stored.
            var firm = Unique("Firm");
            Json(Api("company/savelist", new[]
            {
                new { Name = firm + "A", IsSupplier = false, IsCustomer = false, IsNew = true, IsDeleted = false },
                new { Name = firm + "B", IsSupplier = false, IsCustomer = true, IsNew = true, IsDeleted = false },
                new { Name = firm + "C", IsSupplier = true, IsCustomer = false, IsNew = true, IsDeleted = false },
                new { Name = firm + "D", IsSupplier = true, IsCustomer = true, IsNew = true, IsDeleted = true }
            }, token));
            Assert.Equal(firm + "B", (string)Json(Api("company/getcustomers?take=1&search=" + firm, null, token)).Single()["Name"]);
            Assert.Equal(firm + "C", (string)Json(Api("company/getsuppliers?take=1&search=" + firm, null, token)).Single()["Name"]);
            // Of the four rows posted, A, B and C are stored and D is not, so the unfiltered list
            // counts three.
            Assert.Equal(3, Json(Api("company/getlist?take=10&search=" + firm, null, token)).Count());

            var make = Unique("Make");
            Json(Api("item/savemanufacturers", new[] { new { Name = make, IsNew = true } }, token));
            // The make's id is read back by a name search and given to the model, so getmodels
            // must report the model under that make's name.
            var makeId = Json(Api("item/getmanufacturers?search=" + make, null, token)).Single()["Id"];
            Json(Api("item/savemodels", new[] { new { Name = "240", ManufacturerId = makeId, IsNew = true } }, token));
            Assert.Contains(Json(Api("item/getmodels?take=100", null, token)), m => (string)m["ManufacturerName"] == make);
            var warranty = Unique("Months");
            Json(Api("item/savewarranties", new[] { new { Name = warranty, IsNew = true } }, token));
            Assert.Contains(Json(Api("item/getwarranties", null, token)), w => (string)w["Name"] == warranty);
        }

        [Fact]
        public void AnInventoryItemIsAddedFoundChangedCountedAndDeleted()
        {
            var token = AdminToken();
            // The posted item carries one issue. The answer's description is composed from the
            // year, make and model that AddItem sent.
            var item = AddItem(token, new[] { new { IssueName = "Rust", IssueStatus = "InProcess", EstimatedOn = DateTime.Today } });
            var id = (int)item["Id"];
            Assert.Equal("1988 Volvo 240", (string)item["Description"]);

            // Read back with its issue, then changed without it: the issue row goes.
            var read = Json(Api("item/getitem/" + id))["Entity"];
            Assert.Equal("Rust", (string)read["Issues"].Single()["IssueName"]);
            // The item read back is changed in place and posted as its own JSON text. Every field
            // the server returned therefore goes back unchanged except the colour and the emptied
            // issue list.
            read["Color"] = "Red";
            read["Issues"] = new JArray();
            var updated = Json(Api("item/updatepublished", read.ToString(), token))["Entity"];
            Assert.Equal("Red", (string)updated["Color"]);
            Assert.Empty(Json(Api("item/getitem/" + id))["Entity"]["Issues"]);

            // The lists read the items that the first of them cached, in a request of its own.
            Assert.Contains(Json(Get(Http + "api/item/finditems?docType=Published&take=100&make=Volvo"))["Paged"], x => (int)x["Id"] == id);
            // The same item must also appear in the administrator's list, read over TLS with the
            // token.
            Assert.Contains(Json(Api("item/getlist?docType=Published&take=100", null, token))["Paged"], x => (int)x["Id"] == id);
            // Setting the flag by name must come back as the number 1 in Flags.
            Assert.Equal(1, (int)Json(Api("item/setflags", new { Item = new { Id = id }, Flags = "Marked" }, token))["Entity"]["Flags"]);
            Assert.True((bool)Json(Api("item/setsellready", new { Item = new { Id = id }, IsSellReady = true }, token))["Entity"]["IsSellReady"]);
            // Statistics are posted without a token. The month group keyed by the current month
            // and the best-price list must both include the new item.
            var statistics = Json(Api("item/getstatistics", new { DocType = "Published" }));
            Assert.Contains(statistics["ItemsByMonth"], x => (int)x["Timer"] == DateTime.Now.Month);
            Assert.Contains(statistics["TotalBestPrice"], x => (int)x["Id"] == id);

            // Importing by VIN must come back with the make and year of that VIN. The payment
            // types read after it need no token.
            var imported = Json(Api("item/import?vin=1HGCM82633A004352", null, token))["Entity"];
            Assert.Equal("Honda", (string)imported["Make"]);
            Assert.Equal(2003, (int)imported["Year"]);
            Assert.Contains("Finance", Text(Api("item/getpaymenttypes")));

            // Once the item is deleted, reading it gives 400 with "Item not found". A body whose
            // Year is not a number is refused with 400 naming that field.
            Json(Api("item/delete", new { Id = id }, token));
            var gone = Api("item/getitem/" + id);
            Assert.Equal(HttpStatusCode.BadRequest, gone.StatusCode);
            Assert.Contains("Item not found", Text(gone));
            var invalid = Api("item/addpublished", "{\"Year\":\"not a year\"}", token);
            Assert.Equal(HttpStatusCode.BadRequest, invalid.StatusCode);
            Assert.Contains("Year", Text(invalid));
        }

        [Fact]
        public void PlateTruckingTitlesCartAndPartSalesAreSavedAndRead()
        {
            var token = AdminToken();
            var id = (int)AddItem(token)["Id"];
            var make = Unique("Make");
            Json(Api("item/savemanufacturers", new[] { new { Name = make, IsNew = true } }, token));
            var makeId = (int)Json(Api("item/getmanufacturers?search=" + make, null, token)).Single()["Id"];
            Json(Api("item/savemodels", new[] { new { Name = "240", ManufacturerId = makeId, IsNew = true } }, token));
            // The model is picked by its manufacturer id, since the makes added by different tests
            // all get a model of the same name.
            var modelId = Json(Api("item/getmodels?take=100", null, token)).Single(m => (int)m["ManufacturerId"] == makeId)["Id"];

            var plate = Unique("PT");
            Json(Api("item/saveplatetruckings", new[] { new { No = plate, MakeId = makeId, ModelId = modelId, Year = 1988, GivenTo = "Jane Buyer", GivenDate = DateTime.Today, Fees = 25, IsNew = true } }, token));
            // Plate truckings carry the make as a nested object whose name must be the unique
            // make. The list of plate numbers is read without a token.
            Assert.Equal(make, (string)Json(Api("item/getplatetruckings?take=10&search=" + plate, null, token)).Single()["Make"]["Name"]);
            Assert.Contains(plate, Text(Api("item/getplatetruckingnos")));

            // The track is saved with the token and read back by item id without one.
            Json(Api("item/savetitlestatustrackings", new[] { new { ItemId = id, Status = "Sent to DMV", Location = "Office", GivenById = 1, IsNew = true } }, token));
            Assert.Equal("Sent to DMV", (string)Json(Api("item/gettitlestatustrackings?itemId=" + id)).Single()["Status"]);
            var due = Unique("Due");
            Json(Api("item/savetitlestatusdue", new[] { new { Name = due, Vin = "YV1AS8804J1234567", DatePurchase = DateTime.Today, DateDue = DateTime.Today.AddDays(30), IsNew = true } }, token));
            Assert.Contains(Json(Api("item/gettitlestatusdue?take=100"))["Paged"], d => (string)d["Name"] == due);

            var cart = Guid.NewGuid().ToString();
            // The cart is saved over plain HTTP without any token, keyed by a new GUID, and read
            // back by that key. A save without a Token is refused with 400.
            Json(Client.PostAsync(Http + "api/item/savecart", new StringContent(JsonConvert.SerializeObject(new { Token = cart, Cart = new[] { new { ItemId = id, Price = 3500, Notes = "Call me" } } }), Encoding.UTF8, "application/json")).Result);
            Assert.Equal("Call me", (string)Json(Get(Http + "api/item/getshoppingcart?token=" + cart))["Models"].Single()["Notes"]);
            Assert.Equal(HttpStatusCode.BadRequest, Api("item/savecart", new { Cart = new object[0] }).StatusCode);

            var part = Unique("Mirror");
            Json(Api("item/saveinventorypartsales", new[] { new { ShortName = part, LotCost = 20, LotPrice = 45, Year = 1988, IsNew = true } }, token));
            Assert.Contains(Json(Api("item/getinventorypartsales?take=100"))["Paged"], p => (string)p["ShortName"] == part);
            // Part statistics are posted with an empty JSON object. Other rows may add their
            // costs, so the total only has to reach at least the 20 saved here.
            Assert.True((decimal)Json(Api("item/getinventorypartsalestats", "{}"))["TotalLotCost"] >= 20m);
        }

        [Fact]
        public void TheAdministratorUploadsAndDeletesAnItemPhoto()
        {
            var id = (int)AddItem(AdminToken())["Id"];
            // A client with its own cookies, so the form sign-in below keeps a session for the
            // admin pages, the job dashboard and the upload actions.
            var browser = NewBrowser();
            var signedIn = browser.PostAsync(Https + "account/login", new FormUrlEncodedContent(new Dictionary<string, string> { { "UserName", "admin" }, { "Password", "Admin-123" } })).Result;
            Assert.True((bool)Json(signedIn)["IsAdmin"]);
            Assert.Contains("data-api=\"item/getlist?docType=Published\"", Text(browser.GetAsync(Https + "admin/item/published").Result));
            Assert.Contains("Recurring Jobs", Text(browser.GetAsync(Https + "hangfire/recurring").Result));

            var form = new MultipartFormDataContent { { new ByteArrayContent(Photo()), "file", "red.jpg" } };
            // The photo is posted as the multipart field "file" named red.jpg. The returned media
            // path must start with the item's own folder and the file name followed by "~lg".
            var media = Json(browser.PostAsync(Https + "admin/item/uploadimage?folder=client&itemId=" + id, form).Result);
            var path = (string)media["MediaPath"];
            Assert.StartsWith("/Content/saved/pic/" + id + "/red~lg", path);
            // The saved file is fetched over plain HTTP without the session and must be served as
            // JPEG. The item then names it as its image and counts one media row.
            Assert.Equal("image/jpeg", Get(Http + path.Substring(1)).Content.Headers.ContentType.MediaType);
            var item = Json(Api("item/getitem/" + id))["Entity"];
            Assert.Equal(path, (string)item["ImageUrl"]);
            Assert.Equal(1, (int)item["MediaCount"]);

            // Deleting the media removes the file, which then answers 404, and clears the item's
            // image URL.
            Json(browser.GetAsync(Https + "admin/item/deleteimage?itemId=" + id + "&mediaId=" + media["MediaId"]).Result);
            Assert.Equal(HttpStatusCode.NotFound, Get(Http + path.Substring(1)).StatusCode);
            Assert.Null((string)Json(Api("item/getitem/" + id))["Entity"]["ImageUrl"]);
        }

        [Fact]
        public void PublicPagesOpenAndAdminPagesAskForSignIn()
        {
            var list = Get(Http + "car/list");
            Assert.Equal(HttpStatusCode.OK, list.StatusCode);
            Assert.Contains("<table", Text(list));
            // Every listed page must open with 200 for a client without a session.
            foreach (var page in new[] { "home/about", "home/contact", "home/shipping", "home/contact", "car/details?id=1", "car/filter", "car/shoppingcart", "car/applyonline", "account/forgotpassword" })
            {
                Assert.Equal(HttpStatusCode.OK, Get(Http + page).StatusCode);
            }
            Assert.Contains("\"Paged\"", Text(Get(Http + "car/finditems?docType=Published")));
            Assert.Contains("\"Set\"", Text(Get(Http + "car/getcarfilterdata")));
            Assert.Contains("Cash", Text(Get(Http + "api/item/getpaymentmethods")));
            // The captcha endpoint must answer with a JPEG image.
            Assert.Equal("image/jpeg", Get(Http + "home/captcha").Content.Headers.ContentType.MediaType);

            // The shared client does not follow redirects, so the admin page and the job dashboard
            // answer with a redirect whose Location points at the sign-in page.
            var admin = Get(Http + "admin/item/published");
            Assert.Equal(HttpStatusCode.Redirect, admin.StatusCode);
            Assert.Contains("/account/login", admin.Headers.Location.ToString());
            Assert.Contains("/account/login", Get(Http + "hangfire").Headers.Location.ToString());
        }

        [Fact]
        public void APhoneAndTheMobileSwitchGetTheMobileView()
        {
            var phone = new HttpRequestMessage(HttpMethod.Get, Http);
            phone.Headers.UserAgent.ParseAdd(IPhone);
            // The phone user agent on the site root gets a redirect to the car list, read from the
            // Location header.
            Assert.EndsWith("/car/list", Client.SendAsync(phone).Result.Headers.Location.ToString());

            // The view choice must last across this client's requests, which carry its cookies.
            // After switching to mobile and back, each page offers the other view.
            var browser = NewBrowser();
            Assert.Contains("Mobile view", Text(browser.GetAsync(Http + "home/contact").Result));
            Assert.Equal(HttpStatusCode.Redirect, browser.GetAsync(Http + "home/switchview?mobile=true&returnUrl=/home/contact").Result.StatusCode);
            Assert.Contains("Desktop view", Text(browser.GetAsync(Http + "home/contact").Result));
            browser.GetAsync(Http + "home/switchview?mobile=false&returnUrl=/home/contact").Wait();
            Assert.Contains("Mobile view", Text(browser.GetAsync(Http + "home/contact").Result));
        }

        [Fact]
        public void AccountFormsSignInAndOutAndRefuseAMissingCaptcha()
        {
            var browser = NewBrowser();
            var login = new Func<string, HttpResponseMessage>(password => browser.PostAsync(Https + "account/login",
                new FormUrlEncodedContent(new Dictionary<string, string> { { "UserName", "admin" }, { "Password", password } })).Result);
            // A wrong password answers 400 with "User not found", and the right one a JSON body
            // with IsAuthenticated true. Logging off redirects to the sign-in page.
            var wrong = login("wrong");
            Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
            Assert.Contains("User not found", Text(wrong));
            Assert.True((bool)Json(login("Admin-123"))["IsAuthenticated"]);
            Assert.Contains("Access denied", Text(browser.GetAsync(Https + "account/accessdenied").Result));
            Assert.Contains("/account/login", browser.GetAsync(Https + "account/logoff").Result.Headers.Location.ToString());

            // The contact form posted without a captcha code is refused with 400 and the captcha
            // message.
            var contact = browser.PostAsync(Http + "home/contactus", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "Name", "Jane Buyer" }, { "Email", "jane@buyer.test" }, { "Message", "Is the Volvo still for sale?" }
            })).Result;
            Assert.Equal(HttpStatusCode.BadRequest, contact.StatusCode);
            Assert.Contains("The code from the picture is missing or wrong.", Text(contact));

            var form = Text(browser.GetAsync(Http + "account/register").Result);
            // Takes the anti-forgery token from the register form's hidden field, so the refusal
            // asserted below comes from the missing captcha and not from a missing token.
            var antiForgery = Regex.Match(form, "name=\"__RequestVerificationToken\"[^>]*value=\"([^\"]*)\"").Groups[1].Value;
            var register = browser.PostAsync(Http + "account/register", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "__RequestVerificationToken", antiForgery }, { "UserName", Unique("bob") }, { "Email", "bob@buyer.test" },
                { "Password", "Bob-12345" }, { "ConfirmPassword", "Bob-12345" }
            })).Result;
            Assert.Equal(HttpStatusCode.BadRequest, register.StatusCode);
            Assert.Contains("The code from the picture is missing or wrong.", Text(register));
        }
    }
}
