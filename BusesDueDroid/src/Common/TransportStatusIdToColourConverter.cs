/*
 * Maps a line id to colour resource ids, one for the foreground and one for the background. Both
 * methods recognise the same sixteen ids, so a new line needs a case in each switch to get a
 * matching pair. The values returned are resource ids, not colour values, and callers resolve them
 * through the app's resources.
 */
using Android.Graphics;

namespace BusesDue.Droid.Common
{
    public class TransportStatusIdToColourConverter
    {
        /// <summary>
        /// Matching is exact and case-sensitive. "central" gives the Central foreground, but
        /// "Central", an empty string or null all fall through to the default foreground.
        /// </summary>
        public static int ConvertForeground(string id)
        {
            switch (id)
            {
                case "bakerloo":
                    return Resource.Color.foreground_line_bakerloo;
                case "central":
                    return Resource.Color.foreground_line_central;
                case "circle":
                    return Resource.Color.foreground_line_circle;
                case "district":
                    return Resource.Color.foreground_line_district;
                case "dlr":
                    return Resource.Color.foreground_line_dlr;
                case "hammersmith-city":
                    return Resource.Color.foreground_line_hammersmith_city;
                case "jubilee":
                    return Resource.Color.foreground_line_jubilee;
                case "metropolitan":
                    return Resource.Color.foreground_line_metropolitan;
                case "northern":
                    return Resource.Color.foreground_line_northern;
                case "london-overground":
                    return Resource.Color.foreground_line_overground;
                case "piccadilly":
                    return Resource.Color.foreground_line_piccadilly;
                case "victoria":
                    return Resource.Color.foreground_line_victoria;
                case "waterloo-city":
                    return Resource.Color.foreground_line_waterloo_city;
                case "tram":
                    return Resource.Color.foreground_line_tram;
                case "tfl-rail":
                    return Resource.Color.foreground_line_tfl_rail;
                case "elizabeth":
                    return Resource.Color.foreground_line_elizabeth;
                // The default covers every id not listed, so unknown lines still get a colour
                // instead of an error.
                default:
                    return Resource.Color.foreground_line_default;
            }
        }

        /// <summary>
        /// Uses the same keys and fallback as ConvertForeground. An id present in only one of the
        /// two switches would pair a line colour with the default colour.
        /// </summary>
        public static int ConvertBackground(string id)
        {
            switch (id)
            {
                case "bakerloo":
                    return Resource.Color.background_line_bakerloo;
                case "central":
                    return Resource.Color.background_line_central;
                case "circle":
                    return Resource.Color.background_line_circle;
                case "district":
                    return Resource.Color.background_line_district;
                case "dlr":
                    return Resource.Color.background_line_dlr;
                case "hammersmith-city":
                    return Resource.Color.background_line_hammersmith_city;
                case "jubilee":
                    return Resource.Color.background_line_jubilee;
                case "metropolitan":
                    return Resource.Color.background_line_metropolitan;
                case "northern":
                    return Resource.Color.background_line_northern;
                case "london-overground":
                    return Resource.Color.background_line_overground;
                case "piccadilly":
                    return Resource.Color.background_line_piccadilly;
                case "victoria":
                    return Resource.Color.background_line_victoria;
                case "waterloo-city":
                    return Resource.Color.background_line_waterloo_city;
                case "tram":
                    return Resource.Color.background_line_tram;
                case "tfl-rail":
                    return Resource.Color.background_line_tfl_rail;
                case "elizabeth":
                    return Resource.Color.background_line_elizabeth;
                default:
                    return Resource.Color.background_line_default;
            }
        }
    }
}
