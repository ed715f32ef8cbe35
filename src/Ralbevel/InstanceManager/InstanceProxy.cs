using System;
using System.Security.Permissions;

namespace Ralbevel.InstanceManager
{
    /// <summary>
    /// Implements a proxy for the communication between the first instance and the other application instances.
    /// </summary>
	[Serializable]
	[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
	internal class InstanceProxy : MarshalByRefObject
	{

        /// <summary>
        /// Indicates whether the current instance is the first instance.
        /// </summary>
        public static bool IsFirstInstance
        {
            // Static, so there is one value per application domain, shared by every proxy in it.
            get;
            internal set;
        }


        /// <summary>
        /// Stores the command line arguments that the current instance was called with.
        /// </summary>
        public static string[] CommandLineArgs
        {
            get;
            internal set;
        }


        /// <summary>
        /// Sets the information for the current instance.
        /// </summary>
        /// <param name="isFirstInstance">Indicates whether the current instance is the first instance.</param>
        /// <param name="commandLineArgs">Stores the command line arguments that the current instance was called with.</param>
		public void SetCommandLineArgs(bool isFirstInstance, string[] commandLineArgs)
		{
			// Derives from MarshalByRefObject, so a remoting call from a later instance runs in
			// the first instance's process and sets that process's static values. Each call
			// overwrites both values, so the last caller's arguments win.
			IsFirstInstance = isFirstInstance;
            CommandLineArgs = commandLineArgs;
		}
	}

}
