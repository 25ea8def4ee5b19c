// Plain stand-in for Microsoft.WindowsAzure.ServiceRuntime, the cloud host's runtime: settings are
// environment variables of the same name, a recycle request is only counted, and
// ChangeConfigurationSetting plays the host changing a setting.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsAzure.ServiceRuntime
{
    public abstract class RoleEnvironmentChange { }

    public class RoleEnvironmentConfigurationSettingChange : RoleEnvironmentChange
    {
        public RoleEnvironmentConfigurationSettingChange(string configurationSettingName) { ConfigurationSettingName = configurationSettingName; }
        public string ConfigurationSettingName { get; }
    }

    public class RoleEnvironmentChangedEventArgs : EventArgs
    {
        public RoleEnvironmentChangedEventArgs(IReadOnlyList<RoleEnvironmentChange> changes) { Changes = changes; }
        public IReadOnlyList<RoleEnvironmentChange> Changes { get; }
    }

    public static class RoleEnvironment
    {
        public static event EventHandler<RoleEnvironmentChangedEventArgs> Changed;

        public static int RecycleRequests { get; private set; }

        public static string GetConfigurationSettingValue(string configurationSettingName)
        {
            // A missing setting throws InvalidOperationException here; the real RoleEnvironment
            // throws a RoleEnvironmentException.
            return Environment.GetEnvironmentVariable(configurationSettingName)
                ?? throw new InvalidOperationException("Setting " + configurationSettingName + " is not set.");
        }

        public static void RequestRecycle() { RecycleRequests++; }

        public static void ChangeConfigurationSetting(string configurationSettingName, string value)
        {
            Environment.SetEnvironmentVariable(configurationSettingName, value);
            Changed?.Invoke(null, new RoleEnvironmentChangedEventArgs(new[] { new RoleEnvironmentConfigurationSettingChange(configurationSettingName) }));
        }
    }
}
