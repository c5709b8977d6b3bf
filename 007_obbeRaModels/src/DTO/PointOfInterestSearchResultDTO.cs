/*
 * Response of the points-of-interest search: places with address, coordinates and a preferred
 * flag. The list starts out empty, so it stays non-null until something assigns it.
 */
using System;
using System.Collections.Generic;

namespace obbeRa.Models.DTO
{
    public class PointOfInterestSearchResultDTO
    {
        public List<PointOfInterestDTO> results { get; set; } = new List<PointOfInterestDTO>();
    }

    public class PointOfInterestDTO
    {
        public string name { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public bool preferred { get; set; }
    }
}
