/*
 * Geographic helpers: one computes the great-circle distance between two coordinates, and the
 * other builds a turn-by-turn navigation deep link to a destination, optionally with truck
 * restrictions. The link is a scheme prefix followed by one URL-encoded script whose commands are
 * joined with "&&&".
 */
using System;
using Xamarin.Essentials;
using System.Linq;
using obbeRa.Models.ViewModels;
using System.Text;
using obbeRa.Services.Interfaces;
using System.Collections.Generic;
using System.Web;

namespace obbeRa.Helpers
{
    public static class MapHelper
    {
        /// <summary>
        /// Spherical law of cosines; the result is in statute miles, converted to kilometres for
        /// 'K' and nautical miles for 'N', and any other letter leaves it in miles. Example: (0,0)
        /// to (1,0) is 1 degree, so 60 × 1.1515 ≈ 69.09 miles, or ≈111.2 km with 'K'.
        /// </summary>
        public static double CalculateDistance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            double theta = lon1 - lon2;
            double dist = Math.Sin(Deg2Rad(lat1)) * Math.Sin(Deg2Rad(lat2)) + Math.Cos(Deg2Rad(lat1)) * Math.Cos(Deg2Rad(lat2)) * Math.Cos(Deg2Rad(theta));
            // Rounding can push the cosine slightly past ±1 for identical or antipodal points, and
            // Acos would then return NaN.
            dist = Math.Max(-1.0, Math.Min(1.0, dist));
            dist = Math.Acos(dist);
            dist = Rad2Deg(dist);
            dist = dist * 60 * 1.1515;
            if (unit == 'K')
            {
                dist = dist * 1.609344;
            }
            else if (unit == 'N')
            {
                dist = dist * 0.8684;
            }
            return dist;
        }

        private static double Deg2Rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        private static double Rad2Deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }

        public static string BuildTbtNavigationUrl(Placemark destination, TruckProfile truckProfile, IDeliveryDb database, IAppSettings settings)
        {
            var url = new StringBuilder("com.sygic.aura://");
            var parts = new List<string>();

            parts.Add($"activate|{settings.TbTActivationCode}|4721|36|{settings.CompanyCode}:{settings.DeviceInfoId}");

            if (truckProfile != null)
            {
                // Invariant formatting keeps '.' as the decimal separator whatever the device
                // culture is. Weights are divided by 2.2 and dimensions multiplied by 25.4, so a
                // TotalWeight of 440 becomes 200 and a MaxHeight of 100 becomes 2540.
                var truckSettings = FormattableString.Invariant($"rou=tru&wei={truckProfile.Dimensions.TotalWeight / 2.2}&axl={truckProfile.Dimensions.MaxWeightPerAxleGroup / 2.2}&len={truckProfile.Dimensions.StraightLength * 25.4}&wid={truckProfile.Dimensions.MaxWidth * 25.4}&hei={truckProfile.Dimensions.MaxHeight * 25.4}");
                truckSettings += "&hClass=0";

                // Any HazMatRouting other than None or WaterPolluting is sent as general=1.
                switch (truckProfile.HazMatRouting)
                {
                    case HazMatRoutingEnum.None:
                        truckSettings += "&hClass=0&general=0&water=0&adr=0";
                        break;
                    case HazMatRoutingEnum.WaterPolluting:
                        truckSettings += "&hClass=0&general=0&water=1&adr=0";
                        break;
                    default:
                        truckSettings += "&hClass=0&general=1&water=0&adr=0";
                        break;
                }

                parts.Add($"truckSettings|{truckSettings}");
            }
            else
            {
                parts.Add("truckSettings|hClass=0&rou=tru&adr=0&general=0&water=0");
            }

            //Longitude then Latitude
            parts.Add(FormattableString.Invariant($"coordinateaddr|{destination.Location.Longitude:N6}|{destination.Location.Latitude:N6}|{destination.FeatureName}|driveNow"));

            var script = HttpUtility.UrlEncode(string.Join("&&&", parts));

            url.Append(script);

            return url.ToString();
        }
    }
}
