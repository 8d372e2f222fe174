/*
 * Holds process-wide database settings, created on first use, and a cached installed flag. The
 * flag is derived from whether a data connection string is configured.
 */
using System;
using Dravafen.Data.Configuration;
using Dravafen.Common.Utility;

namespace Dravafen.Data {
    public class DatabaseManager {
        private static DatabaseSettings _settings;
        private static bool? _isInstalled;

        public static DatabaseSettings Settings {
            get {
                return _settings ?? (_settings = new DatabaseSettings());
            }
        }

        public static bool IsInstalled {
            get {
                if (_isInstalled.IsNull()) {
                    _isInstalled = (Settings != null) && (!String.IsNullOrEmpty(Settings.DataConnectionString));
                }

                return (_isInstalled.HasValue && _isInstalled.Value);
            }

            set {
                // Setting false stores null instead of false, so the next read recomputes the flag
                // from the settings.
                _isInstalled = value ? (bool?)true : null;
            }
        }
    }
}
