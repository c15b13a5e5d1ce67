/*
 * Entry point of a security-setup plugin: Plugin gives the host an identifier, display name, site
 * slot, status object and the pages to show, and on construction sends Trace output to a log file
 * whose folder is read from the registry. RegistryUtility reads a local machine value from the
 * 32-bit registry view first, then the 64-bit view. PluginInstaller registers the Plugin type with
 * the host on install and removes that registration on uninstall or rollback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows;
using DigitalPersona.Application.SDK.Plugin.SecuritySetup;
using DigitalPersona.Application.SDK.Site.SecuritySetup;
using NorteNix.View;

namespace NorteNix
{
    public class Plugin : IPlugin
    {
        private const string REGISTRY_WELNENIA = @"Software\WelneNia";
        private const string REGISTRY_SECUREDOCDIR = @"SecureDocDirectory";

        /// <summary>
        /// Singleton returns the most recently constructed Plugin, or builds one on first access;
        /// the constructor also assigns this field, so an instance created by the host becomes the
        /// one Singleton returns.
        /// </summary>
        static private Plugin singleton;
        static public Plugin Singleton
        {
            get
            {
                if (singleton == null)
                {
                    return singleton = new Plugin();
                }
                return singleton;
            }
        }
        Guid _id = new Guid("{82EA0817-DB55-4292-A7D2-662BEE3895C7}");

        /// <summary>
        /// Creating PluginStatus also makes it PluginStatus.Singleton, so code that updates the
        /// singleton changes the object the host reads through Status.
        /// </summary>
        IPluginStatus _pluginStatus = new PluginStatus();

        public Plugin()
        {
            singleton = this;

            // The directory value is joined to the relative log path by plain concatenation, so it
            // has to end with a path separator.
            var securedocDir = RegistryUtility.ReadRegistryValueFor32_or_64Bit<string>(REGISTRY_WELNENIA, REGISTRY_SECUREDOCDIR, "");
            var logFile = securedocDir + "UserData\\HPDE Logs\\HPDE_QSWLog.txt";

            // Errors while creating or opening the log, such as a missing folder, are written to
            // the console and swallowed, so construction still succeeds and Trace just has no file
            // listener.
            try
            {
				Stream logStream;
				// A missing file is created and an existing one is opened for append, so messages
				// from earlier runs are kept.
				if(!File.Exists(logFile))
				{
					logStream = File.Create(logFile);
				}
				else
				{
					logStream = File.Open(logFile, FileMode.Append, FileAccess.Write);
				}
                TextWriterTraceListener writer = new TextWriterTraceListener(logStream);

                System.Diagnostics.Trace.Listeners.Add(writer);
                // AutoFlush sends each Trace write to the file at once, since the stream is not
                // flushed or closed here.
                System.Diagnostics.Trace.AutoFlush = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            System.Diagnostics.Trace.WriteLine("QSW Initialized"); 
        }

        #region IPlugin

        public Guid Id
        {
            get { return _id; }
        }

        public string DisplayName
        {
            get { return Properties.WelneNiaResources.Plugin_DisplayName; }
        }

        ISecuritySetupSite _securitySetupSite;
        public ISecuritySetupSite Site
        {
            get
            {
                return _securitySetupSite;
            }
            set
            {
                _securitySetupSite = value;
            }
        }

        /// <summary>
        /// Built anew on each read: the encryption selection page is offered only while disk
        /// encryption is not already active; otherwise the host gets an empty array.
        /// </summary>
        public IPage[] Pages
        {
            get 
            {
                List<IPage> pages = new List<IPage>();
                if (!Model.NativeMethods.DoIsFveActive())
                {
                    pages.Add(new View.WelneNiaDriveEncryptionSelectionView());
                }
                return pages.ToArray(); 
            }
        }

        public IPluginStatus Status 
        {
            get { return _pluginStatus; }
        }

        #endregion
    }

    /// <summary>
    /// This class allow to read a register as 32-bit value on a 64-bit machine
    /// </summary>
    public class RegistryUtility
    {
        /// <summary>
        /// This method allows to read a key even if the project is running in 64 bits or 32 bit
        /// In 64 bits machines, the infomation can be stored in the 64 bit register or in the Wow64 node
        /// </summary>
        public static T ReadRegistryValueFor32_or_64Bit<T>(string key, string valueName, params T[] defaultValue)
        {
            // 1st try 32 bit registry (software)
            Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            // OpenSubKey returns null when the key does not exist; DoReadRegistryValue then yields
            // null and the search moves on to the next view.
            Microsoft.Win32.RegistryKey localKey = localMachine.OpenSubKey(key);
            localMachine.Dispose();
            object value = DoReadRegistryValue(localKey, valueName, null);
            if (value != null)
            {
                // The cast is not checked against T, so a stored value of another type, such as a
                // DWORD read as string, throws InvalidCastException.
                return (T)value;
            }

            // 2nd try 64 bit registry (software and WOW64 node)
            localMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            localKey = localMachine.OpenSubKey(key);
            localMachine.Dispose();
            value = DoReadRegistryValue(localKey, valueName, null);
            if (value != null)
            {
                return (T)value;
            }

            // Default if no values are found
            if (defaultValue == null || defaultValue.Length != 1)
            {
                return default(T);
            }
            else
            {
                return defaultValue[0];
            }
        }

        /// <summary>
        /// Reads one value and disposes the key it was given, so each opened subkey is released
        /// after a single read; a null key returns the supplied default.
        /// </summary>
        private static object DoReadRegistryValue(Microsoft.Win32.RegistryKey registryKey, string valueName, object defaultValue)
        {
            if (registryKey != null)
            {
                object value = registryKey.GetValue(valueName, null);
                registryKey.Dispose();
                return value;
            }
            return defaultValue;
        }
    }

    /// <summary>
    /// RunInstaller(true) lets installer tooling such as InstallUtil find and run this class when
    /// the assembly is installed.
    /// </summary>
    [RunInstaller(true)]
    public class PluginInstaller : System.Configuration.Install.Installer
    {
        const string _registryKeyName = "NorteNix";

        private System.ComponentModel.IContainer components;

        public PluginInstaller()
        {
            InitializeComponent();
        }

        #region Installer Members

        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);
            Register();
        }

        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);
            Unregister();
        }

        /// <summary>
        /// Uninstall and Rollback both unregister by the same key name, so the host no longer lists
        /// the plugin after either.
        /// </summary>
        public override void Rollback(System.Collections.IDictionary savedState)
        {
            base.Rollback(savedState);
            Unregister();
        }

        void Register()
        {
            // Registers typeof(Plugin) in the Security status category under the key name that
            // Unregister removes.
            DigitalPersona.Application.SDK.Install.Registrar.RegisterSecuritySetup(
                _registryKeyName, typeof(Plugin),
                DigitalPersona.Application.SDK.Install.SecuritySetup.PluginStatusCategory.Security,
                2000); 
        }

        void Unregister()
        {
            DigitalPersona.Application.SDK.Install.Registrar.UnregisterSecuritySetup(_registryKeyName);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion Component Designer generated code
    }
}
