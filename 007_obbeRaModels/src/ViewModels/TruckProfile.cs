namespace obbeRa.Models.ViewModels
{
    /// <summary>
    /// A trip's truck routing profile (JSON); weights in pounds, lengths in inches.
    /// </summary>
    public class TruckProfile
    {
        public TruckDimensions Dimensions { get; set; }
        public HazMatRoutingEnum HazMatRouting { get; set; }
    }

    public class TruckDimensions
    {
        public double TotalWeight { get; set; }
        public double MaxWeightPerAxleGroup { get; set; }
        public double StraightLength { get; set; }
        public double MaxWidth { get; set; }
        public double MaxHeight { get; set; }
    }
}
