namespace obbeRa.ViewModels
{
    /// <summary>
    /// Keyboard of a prompt, as the input type number the prompts take.
    /// </summary>
    public enum KeyboardType
    {
        Default = 0,
        Numeric = 3,
        Password = 5
    }
}
