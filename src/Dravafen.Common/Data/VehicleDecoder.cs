using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravafen.Common.Data
{
    /// <summary>
    /// Reads a 17-character vehicle identification number (ISO 3779): the maker from its world
    /// manufacturer identifier, the region from its first character and the model year from its
    /// tenth. A number of another length, with letters I, O or Q, or with a wrong North American
    /// check digit gives null.
    /// </summary>
    public static class VehicleDecoder
    {
        private const string YearCodes = "ABCDEFGHJKLMNPRSTVWXY123456789";
        private const string Transliteration = "0123456789.ABCDEFGH..JKLMN.P.R..STUVWXYZ";
        private static readonly int[] Weights = { 8, 7, 6, 5, 4, 3, 2, 10, 0, 9, 8, 7, 6, 5, 4, 3, 2 };

        private static readonly Dictionary<string, string> Makers = new Dictionary<string, string>
        {
            { "1FA", "Ford" }, { "1FT", "Ford" }, { "1G1", "Chevrolet" }, { "1GC", "Chevrolet" }, { "1HG", "Honda" },
            { "1N4", "Nissan" }, { "2HG", "Honda" }, { "2T1", "Toyota" }, { "3VW", "Volkswagen" }, { "4T1", "Toyota" },
            { "5YJ", "Tesla" }, { "JHM", "Honda" }, { "JM1", "Mazda" }, { "JN1", "Nissan" }, { "JT2", "Toyota" },
            { "KMH", "Hyundai" }, { "KNA", "Kia" }, { "SAL", "Land Rover" }, { "WAU", "Audi" }, { "WBA", "BMW" },
            { "WDB", "Mercedes-Benz" }, { "WVW", "Volkswagen" }, { "YV1", "Volvo" }, { "YS3", "Saab" }
        };

        public static ImportItem GetVehicle(string vin)
        {
            vin = (vin ?? string.Empty).Trim().ToUpperInvariant();
            if (vin.Length != 17 || vin.Any(c => !char.IsLetterOrDigit(c) || "IOQ".Contains(c)))
            {
                return null;
            }

            var region = Region(vin[0]);
            if (region == "North America" && vin[8] != CheckDigit(vin))
            {
                return null;
            }

            string make;
            var year = 1980 + YearCodes.IndexOf(vin[9]);
            // The codes repeat every 30 years: the later year is taken unless it lies in the future.
            if (year >= 1980 && year + 30 <= DateTime.Now.Year + 1)
            {
                year += 30;
            }
            return new ImportItem
            {
                Vin = vin,
                Make = Makers.TryGetValue(vin.Substring(0, 3), out make) ? make : null,
                Country = region,
                Year = year < 1980 ? 0 : year
            };
        }

        private static char CheckDigit(string vin)
        {
            var sum = vin.Select((c, i) => Transliteration.IndexOf(c) % 10 * Weights[i]).Sum();
            var remainder = sum % 11;
            return remainder == 10 ? 'X' : (char)('0' + remainder);
        }

        private static string Region(char code)
        {
            if (code >= '1' && code <= '5') return "North America";
            if (code >= 'A' && code <= 'H') return "Africa";
            if (code >= 'J' && code <= 'R') return "Asia";
            if (code >= 'S' && code <= 'Z') return "Europe";
            if (code >= '6' && code <= '7') return "Oceania";
            return "South America";
        }
    }
}
