using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using NorteNix.ViewModel;
using Xunit;

// The tests share the registry, the environment and the DPAdminFVE stand-in's state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SecuritySetupPlugin.Tests
{
    /// <summary>
    /// Keeps the values of a key under HKLM and puts them back when disposed.
    /// </summary>
    sealed class SavedRegistryKey : IDisposable
    {
        readonly string _path;
        readonly Dictionary<string, object> _values;

        public SavedRegistryKey(string path)
        {
            _path = path;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
            {
                _values = key == null ? null : key.GetValueNames().ToDictionary(name => name, name => key.GetValue(name));
            }
        }

        public void Set(string name, object value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(_path))
            {
                key.SetValue(name, value);
            }
        }

        public void Dispose()
        {
            if (_values == null)
            {
                Registry.LocalMachine.DeleteSubKeyTree(_path, false);
                return;
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(_path))
            {
                foreach (string name in key.GetValueNames().Except(_values.Keys))
                {
                    key.DeleteValue(name);
                }
                foreach (KeyValuePair<string, object> value in _values)
                {
                    key.SetValue(value.Key, value.Value);
                }
            }
        }
    }

    /// <summary>
    /// Sets an environment variable that the DPAdminFVE stand-in reads, and clears it when disposed.
    /// </summary>
    sealed class EnvironmentSetting : IDisposable
    {
        readonly string _name;

        public EnvironmentSetting(string name, string value)
        {
            _name = name;
            Environment.SetEnvironmentVariable(name, value);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(_name, null);
        }
    }

    /// <summary>
    /// Runs what is posted to it on the thread that pumps it, as the wizard's dispatcher does.
    /// </summary>
    sealed class PumpedContext : SynchronizationContext
    {
        readonly BlockingCollection<Tuple<SendOrPostCallback, object>> _posts = new BlockingCollection<Tuple<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback d, object state)
        {
            _posts.Add(Tuple.Create(d, state));
        }

        /// <summary>
        /// Runs the page's action as the wizard does, and waits until the page is no longer busy.
        /// </summary>
        public static void RunAction(WelneNiaDriveEncryptionSelectionViewModel viewModel)
        {
            PumpedContext context = new PumpedContext();
            SynchronizationContext previous = Current;
            SetSynchronizationContext(context);
            try
            {
                viewModel.ActionCommand.Execute(null);
                Tuple<SendOrPostCallback, object> post;
                while (viewModel.Model.IsBusy)
                {
                    Assert.True(context._posts.TryTake(out post, TimeSpan.FromSeconds(60)), "the action did not finish");
                    post.Item1(post.Item2);
                }
                while (context._posts.TryTake(out post))
                {
                    post.Item1(post.Item2);
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}
