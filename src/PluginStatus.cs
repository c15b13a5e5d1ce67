/*
 * Status object the host reads after setup: Type, RestartRequired and Description raise change
 * notifications through BindableBase, and only this assembly can set them. ApplyCommand rewrites
 * Description into a final message chosen by Type, so code that records a failure should put the
 * error text in Description before the command runs.
 */
using System;
using DigitalPersona.Application.SDK.Plugin.SecuritySetup;
using NorteNix.Common;
using DigitalPersona.Application.SDK.Site;

namespace NorteNix
{
    public class PluginStatus : BindableBase, IPluginStatus
    {
        /// <summary>
        /// Holds the most recently constructed instance, because the constructor assigns it; first
        /// access with no instance creates one.
        /// </summary>
        static private PluginStatus singleton;
        static public PluginStatus Singleton
        {
            get
            {
                if (singleton == null)
                {
                    return singleton = new PluginStatus();
                }
                return singleton;
            }
        }

        private PluginStatusType _type;
        private RestartType _restartRequired;
        private RelayCommand _applyCommand;

        public PluginStatus()
        {
            singleton = this;
            // Every status starts as Success, so a failure has to be set explicitly.
            Type = PluginStatusType.Success;
        }

        #region IPluginStatus

        public PluginStatusType Type
        {
            get
            {
                return _type;
            }
            internal set
            {
                SetProperty(ref _type, value);
            }
        }
        public RestartType RestartRequired 
        {
            get
            {
                return _restartRequired;
            }
            internal set
            {
                SetProperty(ref _restartRequired, value);
            }
        }

        string _description = "";
        public string Description 
        {
            get
            {
                return _description;
            }
            internal set
            {
                SetProperty(ref _description, value);
            }
        }

        public System.Windows.Input.ICommand ApplyCommand 
        {
            get
            {
                // The command is built once, on first read, and the same instance is returned
                // afterwards.
                if (_applyCommand == null)
                {
                    _applyCommand = new RelayCommand((parameter) =>
                    {
                        if(Type == PluginStatusType.Success)
                        {
                            Description = Properties.WelneNiaResources.Plugin_StatusSuccess;
                        }
                        else if(Type == PluginStatusType.Failure)
                        {
                            // On Failure, text already in Description is formatted into the
                            // failure-with-exception message; an empty Description gives the plain
                            // failure text instead.
                            if(!string.IsNullOrEmpty(Description))
                            {
                                Description = string.Format(Properties.WelneNiaResources.Plugin_StatusFailureWithException, Description);
                            }
                            else
                            {
                                Description = Properties.WelneNiaResources.Plugin_StatusFailure;
                            }
                        }
                        else
                        {
                            // Any Type other than Success or Failure gets the skipped text.
                            Description = Properties.WelneNiaResources.Plugin_StatusSkipped;
                        }
                    });
                }

                return _applyCommand;
            }
        }

        #endregion
    }

}
