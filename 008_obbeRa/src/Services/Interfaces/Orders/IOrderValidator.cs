namespace obbeRa.Services.Interfaces.Orders
{
    /// <summary>
    /// Checks whether an order may be completed or rejected (the reason when not).
    /// </summary>
    public interface IOrderValidator : IStopValidator
    {
    }
}
