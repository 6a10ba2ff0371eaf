/*
 * Fixed identity of the activities module: the product GUID reported by ComponentService, the name
 * used in log and error messages, and the robot executable's file name.
 */
using System;

namespace TORBEDOR.Launcher.Activities.Definitions
{
    internal class Module
    {
        internal static Guid ProductCode = new("2d5b0eed-a36c-43b9-8ce7-d180358168d4");

        internal class Names
        {
            internal const string ModuleName = "Meldanix RPA Activities";
            internal const string DistributionPackage = "Activities";
            internal const string WorkflowRobotExecutableFileName = "TORBEDOR.WorkflowRobot.exe";
        }
    }
}
