/*
 * Builds the named style and script bundles, each served under its own virtual path, and is called
 * once from Startup.Configuration with BundleTable.Bundles. Stylesheets go through
 * ProperStyleBundle and most scripts through ScriptBundle, which minifies, while the theme scripts
 * and the application's own Angular scripts use a plain Bundle, which only concatenates. The
 * shared Angular bundle picks its debug or release config files from the compilation debug flag at
 * registration time. The method ends by forcing optimizations on, so bundles are served combined
 * even when debugging is enabled.
 */
using System.Web;
using System.Web.Optimization;

namespace Dravafen.Automotive.WebClient
{
    public class BundleConfig
    {
        // For more information on Bundling, visit http://go.microsoft.com/fwlink/?LinkId=254725
        public static void RegisterBundles(BundleCollection bundles)
        {
            #region INSPINIA
            bundles.Add(new ProperStyleBundle("~/Content/inspinia/css")
                            .Include("~/Assets/inspinia/css/style.min.css"));

            // A plain Bundle has no minifying transform, so these theme scripts are joined
            // unchanged even though optimizations are forced on below.
            bundles.Add(new Bundle("~/bundles/inspinia/js")
                            .Include("~/Assets/inspinia/js/app.js")
                            .Include("~/Assets/inspinia/js/directives.js")
                            .Include("~/Assets/inspinia/js/inspinia.js")
                            .Include("~/Assets/inspinia/js/skin.config.js"));
            #endregion
            #region ADDITIONAL ASSETS

            // Styles for the plugins whose scripts are in ~/bundles/assets/js, kept as one request
            // so a page links them together.
            bundles.Add(new ProperStyleBundle("~/content/assets/css")
                            .Include("~/Assets/iCheck/custom.css")
                            .Include("~/Assets/font-awesome-4.5.0/css/font-awesome.min.css")
                            .Include("~/Assets/inspinia/css/animate.css")
                            .Include("~/Assets/toastr/toastr.min.css")
                            .Include("~/Assets/ngHelperBusy/ngHelperBusy.css")
                            .Include("~/Assets/angular-ios-alertview/angular-ios-alertview.css")
                            .Include("~/Assets/angular-contaxtmenu/contextmenu.css")
                            .Include("~/Assets/jquery/jquery.prettyPhoto.css")
                            .Include("~/Assets/codemirror/codemirror.css")
                            .Include("~/Assets/chosen/chosen.css")
                );

            // These plugins extend Angular and jQuery when they load, and neither library is in
            // this bundle, so a page needs ~/bundles/angular/js and ~/bundles/jquery/js earlier
            // than this one.
            bundles.Add(new ScriptBundle("~/bundles/assets/js")
                            .Include("~/Assets/angular-translate/angular-translate.min.js")
                                .Include("~/Assets/ui-router/angular-ui-router.js")
                                .Include("~/Assets/bootstrap/ui-bootstrap-tpls-1.2.4.min.js")
                                .Include("~/Assets/oclazyload/dist/ocLazyLoad.js")
                                .Include("~/Assets/slimscroll/jquery.slimscroll.js")
                                .Include("~/Assets/iCheck/icheck.min.js")
                                .Include("~/Assets/toastr/toastr.min.js")
                                .Include("~/Assets/metisMenu/metisMenu.min.js")
                                .Include("~/Assets/smart-table/smart-table.js")
                                .Include("~/Assets/ngHelperBusy/ngHelperBusy.js")
                                .Include("~/Assets/angular-file-upload/angular-file-upload.js")
                                .Include("~/Assets/angular-ios-alertview/angular-ios-alertview.js")
                                .Include("~/Assets/ngclipboard/ngclipboard.js")
                                .Include("~/Assets/angular-contaxtmenu/contextmenu.js")
                                .Include("~/Assets/filesaver/filesaver.js")
                                .Include("~/Assets/jquery/jquery.prettyPhoto.js")
                                .Include("~/Assets/angular-infinite-scroll/ng-infinite-scroll.min.js")
                                .Include("~/Assets/codemirror/codemirror.js")
                                .Include("~/Assets/codemirror/sql.js")
                                .Include("~/Assets/codemirror/ui-codemirror.js")
                                .Include("~/Assets/chosen/chosen.jquery.js")
                                .Include("~/Assets/chosen/angular-chosen.min.js")
                );
            #endregion

            bundles.Add(new ProperStyleBundle("~/Content/ng-sortable")
                .Include("~/Assets/ng-sortable/ng-sortable.min.css")
                .Include("~/Assets/ng-sortable/ng-sortable.style.min.css")
                );


            bundles.Add(new ScriptBundle("~/bundles/ng-sortable")
                                .Include(
                                "~/Assets/ng-sortable/ng-sortable.js"));

            bundles.Add(new ScriptBundle("~/bundles/login/js")
                .Include("~/Assets/EasePack/EasePack.min.js")
                .Include("~/Assets/TweenLite/TweenLite.min.js"));


            bundles.Add(new ScriptBundle("~/bundles/sparkline/js")
                            .Include(
                            "~/Assets/jquery/jquery.sparkline.min.js"));

            bundles.Add(new ScriptBundle("~/bundles/angular/js")
                            .Include("~/Assets/angular/angular.js")
                            .Include("~/Assets/angular/angular-sanitize.js")
                            .Include("~/Assets/angular/angular-animate.js")
                            .Include("~/Assets/angular/angular-route.js")
                            .Include("~/Assets/angular/angular-local-storage.js")
                            .Include("~/Assets/ngHelperBusy/ngHelperBusy.js"));

            // jQuery itself is listed first because the plugins after it attach to the jQuery
            // object as soon as they run.
            bundles.Add(new ScriptBundle("~/bundles/jquery/js")
                            .Include("~/Assets/jquery/jquery-1.10.2.js")
                            .Include("~/Assets/jquery/jquery.slimscroll.min.js")
                .Include("~/Assets/jquery/jquery.flexslider-min.js")
                .Include("~/Assets/jquery/jquery.easing.min.js")
                .Include("~/Assets/jquery/jquery.carouFredSel-6.1.0-packed.js")
                            .Include("~/Assets/modernizr/modernizr-2.6.2.js"));

            // The trailing asterisk takes every file in that folder whose name starts with
            // jquery.validate, so new validation scripts dropped there are bundled without
            // changing this list; the modernizr bundle below uses the same wildcard.
            bundles.Add(new ScriptBundle("~/bundles/jqueryval")
                            .Include(
                            "~/Assets/jquery/jquery.validate*"));

            // Use the development version of Modernizr to develop with and learn from. Then, when you're
            // ready for production, use the build tool at http://modernizr.com to pick only the tests you need.
            bundles.Add(new ScriptBundle("~/bundles/modernizr")
                            .Include(
                            "~/Assets/modernizr/modernizr-*"));

            // Bootstrap's base stylesheet comes before the date-picker styles so their later rules
            // win over Bootstrap's at equal specificity.
            bundles.Add(new ProperStyleBundle("~/content/bootstrap/css")
                            .Include("~/Assets/bootstrap/bootstrap.css")
                            .Include("~/Assets/bootstrap-datepicker/css/datepicker.css")
                            .Include("~/Assets/bootstrap-datetimepicker/css/datetimepicker.css"));

            // bootstrap.min.js depends on jQuery, which this bundle does not contain.
            bundles.Add(new ScriptBundle("~/bundles/bootstrap/js")
                .Include("~/Assets/bootstrap/bootstrap.min.js")
                .Include("~/Assets/bootstrap-datepicker/js/bootstrap-datepicker.js")
                .Include("~/Assets/bootstrap-datetimepicker/js/bootstrap-datetimepicker.js")
                .Include("~/Assets/bootstrap/respond.js"));


            // Each of these three site stylesheets is its own bundle, so a layout can link just
            // the one it needs.
            bundles.Add(new ProperStyleBundle("~/Content/client/css")
                            .Include("~/Content/client.css"));

            bundles.Add(new ProperStyleBundle("~/Content/mobile/css")
                            .Include("~/Content/mobile.css"));

            bundles.Add(new ProperStyleBundle("~/Content/admin/css")
                            .Include("~/Content/admin.css"));

            bundles.Add(new ScriptBundle("~/bundles/app/js")
                                .Include("~/Scripts/ui.js")
                                .Include("~/Scripts/app.js"));

            // IncludeDirectory with only a search pattern does not look into subfolders, so
            // scripts must sit directly in these folders to be picked up. The config choice below
            // reads HttpContext.Current.IsDebuggingEnabled once, during registration, so it needs
            // a current HTTP context at that moment and stays fixed while the bundles exist. With
            // debug on, config.debug.js is included, otherwise config.release.js.
            bundles.Add(new Bundle("~/bundles/app/angular/js")
                                .IncludeDirectory("~/Scripts/common/controllers/", "*.js")
                                .IncludeDirectory("~/Scripts/common/directives/", "*.js")
                                .IncludeDirectory("~/Scripts/common/services/", "*.js")

                                .IncludeDirectory("~/Scripts/shared/services/", "*.js")
                                .IncludeDirectory("~/Scripts/shared/controllers/", "*.js")

                                .Include("~/Scripts/common/conf.js")
                                .Include(HttpContext.Current.IsDebuggingEnabled ?
                                        "~/Scripts/common/config.debug.js" : "~/Scripts/common/config.release.js")

                                .Include("~/Scripts/shared/config.js")
                                .Include(HttpContext.Current.IsDebuggingEnabled ?
                                        "~/Scripts/shared/config.debug.js" : "~/Scripts/shared/config.release.js")

                );

            // Client-only controllers and config live in a separate bundle from the shared one, so
            // admin pages do not load them; like the shared bundle it concatenates without
            // minifying and does not search subfolders.
            bundles.Add(new Bundle("~/bundles/app/angular/client/js")
                                .IncludeDirectory("~/Scripts/client/controllers", "*.js")
                                .Include("~/Scripts/client/config.js")
                );

            // Admin counterpart of the client bundle, built the same way from the admin folder.
            bundles.Add(new Bundle("~/bundles/app/angular/admin/js")
                                .IncludeDirectory("~/Scripts/admin/controllers", "*.js")
                                .Include("~/Scripts/admin/config.js")
                );


            // Overrides the debug setting for bundling: bundles are combined and ScriptBundle
            // output minified even in debug, while the config.debug.js or config.release.js choice
            // above still follows the debug flag.
            BundleTable.EnableOptimizations = true;

            // This only matters for bundles created with a CDN path; none of the bundles above has
            // one, so each is still served from its local virtual path.
            bundles.UseCdn = true;

        }


    }
}
