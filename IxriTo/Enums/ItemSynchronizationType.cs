/*
 * How an item takes part in synchronization: not at all, starting when a package is received, or
 * sending a sync when launched; None is the default.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum ItemSynchronizationType
    {
        [Description("None")]None = 0,
        [Description("StartWhenReceivingPackage")]StartWhenReceivingPackage = 1,
        [Description("SendSyncOnItemLaunch")]SendSyncOnItemLaunch = 2
    }
}
