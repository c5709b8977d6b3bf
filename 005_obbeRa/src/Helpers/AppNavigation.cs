namespace obbeRa.Helpers
{
    /// <summary>
    /// Names of navigation targets, used through nameof.
    /// </summary>
    public static class AppNavigation
    {
        public const string EditLoadDetailPage = nameof(EditLoadDetailPage);
        public const string ProductSearchPage = nameof(ProductSearchPage);
    }
}
