// Stand-in for the security-setup wizard's SDK, which is not to be had: only the types and members
// that the plug-in and the wizard stand-in use.
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace DigitalPersona.Application.SDK.Site
{
    public enum PluginStatusType
    {
        Success,
        Failure,
        Skipped
    }

    public enum RestartType
    {
        None
    }
}

namespace DigitalPersona.Application.SDK.Site.SecuritySetup
{
    /// <summary>
    /// The wizard that hosts the plug-ins.
    /// </summary>
    public interface ISecuritySetupSite
    {
    }
}

namespace DigitalPersona.Application.SDK.Plugin.SecuritySetup
{
    using DigitalPersona.Application.SDK.Site;
    using DigitalPersona.Application.SDK.Site.SecuritySetup;

    public interface IPlugin
    {
        Guid Id { get; }
        string DisplayName { get; }
        ISecuritySetupSite Site { get; set; }
        IPage[] Pages { get; }
        IPluginStatus Status { get; }
    }

    public interface IPage
    {
        IPageHeader Header { get; }
        Page Page { get; }
        IPageCommands Commands { get; }
    }

    public interface IPageHeader
    {
        string StepTitle { get; }
        string Title { get; }
        string Description { get; }
        string SubDescription { get; }
    }

    public interface IPageCommands
    {
        string ActionName { get; }
        ICommand ActionCommand { get; }
    }

    public interface IPluginStatus
    {
        PluginStatusType Type { get; }
        RestartType RestartRequired { get; }
        string Description { get; }
        ICommand ApplyCommand { get; }
    }
}

namespace DigitalPersona.Application.SDK.Install.SecuritySetup
{
    public enum PluginStatusCategory
    {
        Security
    }
}

namespace DigitalPersona.Application.SDK.Install
{
    using DigitalPersona.Application.SDK.Install.SecuritySetup;

    /// <summary>
    /// Records the plug-ins that the wizard loads, under HKLM\Software\SecuritySetup\Plugins.
    /// </summary>
    public static class Registrar
    {
        const string PluginsKey = @"Software\SecuritySetup\Plugins\";

        public static void RegisterSecuritySetup(string name, Type pluginType, PluginStatusCategory category, int order)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(PluginsKey + name))
            {
                key.SetValue("Type", pluginType.AssemblyQualifiedName);
                key.SetValue("Path", pluginType.Assembly.Location);
                key.SetValue("Category", category.ToString());
                key.SetValue("Order", order);
            }
        }

        public static void UnregisterSecuritySetup(string name)
        {
            Registry.LocalMachine.DeleteSubKeyTree(PluginsKey + name, false);
        }
    }
}
