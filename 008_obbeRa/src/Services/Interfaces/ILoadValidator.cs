namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Checks whether a load may be completed or rejected (the reason when not).
    /// </summary>
    public interface ILoadValidator : IStopValidator
    {
    }
}
