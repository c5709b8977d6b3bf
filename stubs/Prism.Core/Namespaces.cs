// Stand-in for Prism.Core's IDestructible, and for namespaces the app imports without using a type from them.
namespace Prism.Navigation
{
    public interface IDestructible
    {
        void Destroy();
    }
}

namespace Prism.AppModel
{
    internal static class Placeholder
    {
    }
}

namespace Prism.Logging
{
    internal static class Placeholder
    {
    }
}

namespace Prism.Decorators
{
    internal static class Placeholder
    {
    }
}

namespace Prism.Extensions.Validation
{
    internal static class Placeholder
    {
    }
}
