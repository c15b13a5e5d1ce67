/*
 * Runs the OneDrive backup path end to end against a OneDriveServer on a free loopback port. The
 * constructor points the WelneNia sign-in and API addresses at that server through
 * SavedRegistryKey, which Dispose uses to restore the key. It also prepares a page that backs up
 * to OneDrive only. One test signs in and compares the uploaded file with the recovery record; the
 * other skips the sign-in and expects a failure.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DigitalPersona.Application.SDK.Site;
using NorteNix;
using NorteNix.Model;
using NorteNix.Properties;
using NorteNix.ViewModel;
using OneDriveStandIn;
using SecuritySetupPlugin.Model;
using Xunit;

namespace SecuritySetupPlugin.Tests
{
    public class OneDriveTests : IDisposable
    {
        readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly SavedRegistryKey _settings = new SavedRegistryKey(@"Software\WelneNia");
        readonly OneDriveServer _server;
        readonly PluginStatus _status = new PluginStatus();
        readonly WelneNiaDriveEncryptionSelectionViewModel _page;

        public OneDriveTests()
        {
            // Port 0 lets the system choose a free port, which is released again so the server can
            // bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Directory.CreateDirectory(_folder);
            _server = new OneDriveServer(port, _folder);
            _settings.Set("OneDriveSigninUri", "http://127.0.0.1:" + port + "/oauth20_authorize.srf");
            _settings.Set("OneDriveApiUri", "http://127.0.0.1:" + port + "/v1.0");
            _settings.Set("OneDriveClientId", "test-client");

            NativeMethods.DoDeactivateDiskEncryption();
            _page = new WelneNiaDriveEncryptionSelectionViewModel(new WelneNiaDriveEncryptionSelectionModel());
            _page.Model.BackupToRemovableDrive = false;
            _page.Model.BackupToOneDrive = true;
        }

        public void Dispose()
        {
            _server.Dispose();
            _settings.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SignedInBackupUploadsTheRecoveryRecord()
        {
            Uri signinPage = null;
            // NavigateToUri only records the authorize address, so the test plays the part of the
            // browser itself.
            WelneNiaOneDriveSigninViewModel signin = new WelneNiaOneDriveSigninViewModel() { NavigateToUri = uri => signinPage = uri };
            signin.ConnectToOneDrive();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(signinPage);
            // Redirects are not followed, so the Location header, whose fragment holds the token,
            // can be passed on as the browser would report it.
            request.AllowAutoRedirect = false;
            using (WebResponse response = request.GetResponse())
            {
                signin.OnNavigatedToUri(new Uri(response.Headers[HttpResponseHeader.Location]));
            }

            // signin is not handed to the page; its constructor made it the instance that
            // Singleton returns.
            PumpedContext.RunAction(_page);

            Assert.Equal(PluginStatusType.Success, _status.Type);
            byte[] record;
            Assert.Equal(0, NativeMethods.DoCreateBackupFile(out record));
            Assert.Equal(record, File.ReadAllBytes(Assert.Single(Directory.GetFiles(_folder))));
        }

        [Fact]
        public void BackupWithoutSignInFailsAndTurnsEncryptionOff()
        {
            // A new instance replaces the singleton and with it any earlier token, so the upload
            // has no token.
            new WelneNiaOneDriveSigninViewModel();

            PumpedContext.RunAction(_page);

            Assert.Equal(PluginStatusType.Failure, _status.Type);
            Assert.Contains(WelneNiaResources.WelneNiaException_OneDrv_Upload_Failed, _status.Description);
            Assert.False(NativeMethods.DoIsFveActive());
        }
    }
}
