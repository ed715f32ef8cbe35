using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;

namespace Ralbevel.InstanceManager
{
    /// <summary>
    /// Keeps one instance of the program running: a later instance hands its command line to the
    /// first one, which raises the callback with it.
    /// </summary>
    public static class SingleInstance
    {
        /// <summary>
        /// Kept for the life of the first instance, so that the named event stays open.
        /// </summary>
        private static EventWaitHandle eventWaitHandle;

        /// <summary>
        /// Returns true in the first instance, which then raises callback for each later start.
        /// A later instance hands its command line to the first one and gets false.
        /// </summary>
        public static bool CreateSingleInstance(string name, EventHandler<InstanceCallbackEventArgs> callback)
        {
            string eventName = Environment.MachineName + "-" + name;
            string channelName = Environment.MachineName + name;

            InstanceProxy.IsFirstInstance = false;
            InstanceProxy.CommandLineArgs = Environment.GetCommandLineArgs();

            EventWaitHandle existing;
            if (EventWaitHandle.TryOpenExisting(eventName, out existing))
            {
                // Later instance: hand the command line over, then wake the first instance.
                IpcClientChannel clientChannel = new IpcClientChannel();
                ChannelServices.RegisterChannel(clientChannel, true);
                InstanceProxy proxy = (InstanceProxy)Activator.GetObject(typeof(InstanceProxy), "ipc://" + channelName + "/" + name);
                proxy.SetCommandLineArgs(false, InstanceProxy.CommandLineArgs);
                ChannelServices.UnregisterChannel(clientChannel);

                existing.Set();
                existing.Close();
                return false;
            }

            // First instance: own the event and publish the proxy.
            InstanceProxy.IsFirstInstance = true;
            eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, eventName);
            ThreadPool.RegisterWaitForSingleObject(eventWaitHandle, (state, timedOut) =>
            {
                callback(null, new InstanceCallbackEventArgs(InstanceProxy.IsFirstInstance, InstanceProxy.CommandLineArgs));
            }, null, Timeout.Infinite, false);

            IpcServerChannel serverChannel = new IpcServerChannel(channelName);
            ChannelServices.RegisterChannel(serverChannel, true);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(InstanceProxy), name, WellKnownObjectMode.Singleton);
            return true;
        }
    }
}
