/*
 * Three sync states; Disabled is zero, so an unset value means disabled.
 */
namespace obbeRa.Models
{
    public enum SyncState
    {
        Disabled,
        Waiting,
        Syncing
    }
}
