using System;

namespace Ralbevel.InstanceManager
{
    /// <summary>
    /// Provides data for the instance callback event.
    /// </summary>
	public class InstanceCallbackEventArgs : EventArgs
	{
        /// <summary>
        /// Initializes a new instance of the InstanceCallbackEventArgs class.
        /// </summary>
		internal InstanceCallbackEventArgs(bool isFirstInstance, string[] commandLineArgs)
		{
			// The constructor is internal, so only this assembly creates these arguments. The
			// array is stored as passed, so later changes to it by the caller show through.
			IsFirstInstance = isFirstInstance;
			CommandLineArgs = commandLineArgs;
		}
		
		
        /// <summary>
        /// Indicates whether the current instance is the first instance.
        /// </summary>
		public bool IsFirstInstance
		{
			get;
			private set;
		}


        /// <summary>
        /// Stores the command line arguments that the current instance was called with.
        /// </summary>
        public string[] CommandLineArgs
        {
            get;
            private set;
        }
	}

}
