/*
 * Commands a player can carry out: restarts, shutdown or a system info request, with
 * RestartComputer at zero.
 */
using System.ComponentModel;

namespace IxriTo.Enums
{
    public enum PlayerCommandType
    {
        [Description("RestartComputer")]RestartComputer = 0,
        [Description("ShutDownComputer")]ShutDownComputer = 1,
        [Description("GetSysInfo")]GetSysInfo = 2,
        [Description("RestartComputerImmediately")]RestartComputerImmediately = 3
    }
}
