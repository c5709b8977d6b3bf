namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Checks whether an order may be completed or rejected (the reason when not).
    /// </summary>
    public interface IOrderValidator : IStopValidator
    {
    }
}
