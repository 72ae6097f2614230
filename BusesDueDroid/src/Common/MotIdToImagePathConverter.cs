/*
 * Maps a transport-mode id to a drawable resource id for the given data source.
 */
using BusesDue.ViewModel;
using System;

namespace BusesDue.Droid.Common
{
    public class MotIdToImagePathConverter
    {
        /// <summary>
        /// A null id returns null before the provider is checked, so a null id never throws. Only
        /// the Tfl provider is handled; any other provider value throws NotImplementedException
        /// with the provider string as its message.
        /// </summary>
        public static int? Convert(string dataSourceProvider, int? id)
        {
            if (id == null)
                return null;

            if (dataSourceProvider == DataSourceType.Tfl)
            {
                switch (id)
                {
                    case -1:
                        return Resource.Drawable.tfl_tram;
                    case 0:
                        return Resource.Drawable.tfl_national_rail;
                    case 1:
                        return Resource.Drawable.tfl_coach;
                    case 2:
                        return Resource.Drawable.tfl_tfl_rail;
                    case 3:
                        return Resource.Drawable.tfl_dlr;
                    case 4:
                        return Resource.Drawable.tfl_serious_delays;
                    case 5:
                        return Resource.Drawable.tfl_all;
                    case 7:
                        return Resource.Drawable.tfl_bus;
                    case 8:
                        return Resource.Drawable.tfl_bike;
                    case 9:
                        return Resource.Drawable.tfl_river_bus;
                    // Ids with no case of their own, such as 6 or 10, get the same drawable as -1.
                    default:
                        return Resource.Drawable.tfl_tram;
                }
            }
            else
            {
                throw new NotImplementedException(dataSourceProvider);
            }
        }
    }
}
