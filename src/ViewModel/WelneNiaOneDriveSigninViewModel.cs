/*
 * Signs in to OneDrive through the OAuth implicit grant, in a browser that the view hosts.
 * ConnectToOneDrive builds the authorize address and hands it to the view through NavigateToUri.
 * The view reports each page it reaches through OnNavigatedToUri, which takes the token from the
 * redirect's fragment and closes the dialog with the result. BackupFileToOneDrive then sends that
 * token with the upload, so both calls must go to the same instance. The addresses and the client
 * id come from the WelneNia registry key.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using NorteNix.Properties;

namespace NorteNix.ViewModel
{
    /// <summary>
    /// Signs the user in to OneDrive in the sign-in window's browser, and uploads the recovery file
    /// with the access token that the sign-in gave.
    /// </summary>
    public class WelneNiaOneDriveSigninViewModel
    {
        private const string REGISTRY_WELNENIA = @"Software\WelneNia";
        private const string REGISTRY_SIGNINURI = @"OneDriveSigninUri";
        private const string REGISTRY_APIURI = @"OneDriveApiUri";
        private const string REGISTRY_CLIENTID = @"OneDriveClientId";
        private const string DEFAULT_SIGNINURI = "https://login.live.com/oauth20_authorize.srf";
        private const string DEFAULT_APIURI = "https://api.onedrive.com/v1.0";
        private const string REDIRECT_PAGE = "oauth20_desktop.srf";
        private const string ACCESS_TOKEN = "access_token=";

        static private WelneNiaOneDriveSigninViewModel singleton;
        static public WelneNiaOneDriveSigninViewModel Singleton
        {
            get
            {
                if (singleton == null)
                {
                    return singleton = new WelneNiaOneDriveSigninViewModel();
                }
                return singleton;
            }
        }

        private string _accessToken;

        public WelneNiaOneDriveSigninViewModel()
        {
            // Each construction makes this instance the one that Singleton returns, so a new
            // instance drops any earlier token for callers that go through Singleton.
            singleton = this;
        }

        public Action<Uri> NavigateToUri { get; set; }

        /// <summary>
        /// The sign-in window; typed as object so that this class loads where WPF does not.
        /// </summary>
        public object View { get; set; }

        private static Uri SigninUri
        {
            get { return new Uri(RegistryUtility.ReadRegistryValueFor32_or_64Bit(REGISTRY_WELNENIA, REGISTRY_SIGNINURI, DEFAULT_SIGNINURI)); }
        }

        private static Uri RedirectUri
        {
            // Resolved against the sign-in address, so only the last path segment is replaced:
            // with the default, oauth20_authorize.srf at the sign-in host becomes
            // oauth20_desktop.srf at the same host.
            get { return new Uri(SigninUri, REDIRECT_PAGE); }
        }

        public void ConnectToOneDrive()
        {
            string clientId = RegistryUtility.ReadRegistryValueFor32_or_64Bit<string>(REGISTRY_WELNENIA, REGISTRY_CLIENTID) ?? "";
            // The redirect address is escaped because it contains ':' and '/'; response_type=token
            // asks for the token in the redirect's fragment instead of a code.
            NavigateToUri(new Uri(SigninUri + "?client_id=" + Uri.EscapeDataString(clientId) +
                "&scope=onedrive.readwrite&response_type=token&redirect_uri=" + Uri.EscapeDataString(RedirectUri.ToString())));
        }

        /// <summary>
        /// On the redirect page, takes the access token from the address and closes the window.
        /// </summary>
        public void OnNavigatedToUri(Uri uri)
        {
            // Only scheme, host, port and path are compared, ignoring case, so the query and
            // fragment that carry the result do not block the match; any other page is ignored.
            if (uri == null || !string.Equals(uri.GetLeftPart(UriPartial.Path), RedirectUri.GetLeftPart(UriPartial.Path), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // An error page carries error=... in place of the token.
            _accessToken = uri.Fragment.TrimStart('#').Split('&')
                .Where(parameter => parameter.StartsWith(ACCESS_TOKEN))
                .Select(parameter => Uri.UnescapeDataString(parameter.Substring(ACCESS_TOKEN.Length)))
                .FirstOrDefault();
            // A redirect without access_token stores null, which drops an earlier token; when
            // there is no view, the token is still kept and no window is closed.
            if (View != null)
            {
                CloseView(_accessToken != null);
            }
        }

        private void CloseView(bool signedIn)
        {
            ((Window)View).DialogResult = signedIn;
        }

        public void BackupFileToOneDrive(byte[] buffer)
        {
            if (_accessToken == null)
            {
                throw new WelneNiaException(WelneNiaResources.WelneNiaException_OneDrv_Upload_Failed, WelneNiaException.ErrorCodes.OneDriveFailed);
            }
            string apiUri = RegistryUtility.ReadRegistryValueFor32_or_64Bit(REGISTRY_WELNENIA, REGISTRY_APIURI, DEFAULT_APIURI);
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.Authorization] = "Bearer " + _accessToken;
                    // With an API address ending in /v1.0/ and a machine named PC1, the request is
                    // a PUT to .../v1.0/drive/root:/PC1:/content, so every upload from one machine
                    // goes to the same file name.
                    client.UploadData(apiUri.TrimEnd('/') + "/drive/root:/" + Uri.EscapeDataString(Environment.MachineName) + ":/content", "PUT", buffer);
                }
            }
            catch (WebException ex)
            {
                throw new WelneNiaException(WelneNiaResources.WelneNiaException_OneDrv_Upload_Failed, WelneNiaException.ErrorCodes.OneDriveFailed, ex);
            }
        }
    }
}
