// Stand-in for the security-setup wizard, which is not to be had: it loads the plug-ins that the
// Registrar recorded, shows each of their pages with its action button, then applies and shows
// each plug-in's status. It is the plug-ins' ISecuritySetupSite. WPF: it runs on Windows only.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using DigitalPersona.Application.SDK.Plugin.SecuritySetup;
using DigitalPersona.Application.SDK.Site.SecuritySetup;
using Microsoft.Win32;

namespace SecuritySetupHost
{
    public class Wizard : ISecuritySetupSite
    {
        [STAThread]
        public static void Main()
        {
            Wizard site = new Wizard();
            using (RegistryKey plugins = Registry.LocalMachine.OpenSubKey(@"Software\SecuritySetup\Plugins"))
            {
                var registrations = plugins.GetSubKeyNames().Select(name => plugins.OpenSubKey(name)).OrderBy(key => (int)key.GetValue("Order"));
                foreach (RegistryKey registration in registrations)
                {
                    string typeName = ((string)registration.GetValue("Type")).Split(',')[0];
                    Type type = Assembly.LoadFrom((string)registration.GetValue("Path")).GetType(typeName, true);
                    IPlugin plugin = (IPlugin)Activator.CreateInstance(type);
                    plugin.Site = site;
                    foreach (IPage page in plugin.Pages)
                    {
                        ShowPage(page);
                    }
                    plugin.Status.ApplyCommand.Execute(null);
                    MessageBox.Show(plugin.Status.Type + ": " + plugin.Status.Description, plugin.DisplayName);
                }
            }
        }

        static void ShowPage(IPage page)
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            foreach (string text in new[] { page.Header.StepTitle, page.Header.Title, page.Header.Description, page.Header.SubDescription })
            {
                panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap });
            }
            panel.Children.Add(new Frame { Content = page.Page });
            panel.Children.Add(new Button { Content = page.Commands.ActionName, Command = page.Commands.ActionCommand, HorizontalAlignment = HorizontalAlignment.Right });
            new Window { Title = page.Header.Title, Content = panel, Width = 600, SizeToContent = SizeToContent.Height }.ShowDialog();
        }
    }
}
