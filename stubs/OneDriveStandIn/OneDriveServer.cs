// Stand-in for the Microsoft account sign-in page and the OneDrive API, which are not to be had
// here: a small working replacement on HttpListener, on loopback only. It signs in any client id.
//   mono OneDriveStandIn.exe <port> <folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

namespace OneDriveStandIn
{
    public class OneDriveServer : IDisposable
    {
        static readonly Regex UploadPath = new Regex("/drive/root:/([^/]+):/content$");

        readonly HttpListener _listener = new HttpListener();
        readonly string _folder;
        readonly HashSet<string> _tokens = new HashSet<string>();

        public OneDriveServer(int port, string folder)
        {
            _folder = folder;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            try
            {
                Answer(context.Request, context.Response);
            }
            finally
            {
                context.Response.Close();
            }
        }

        void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            Match upload = UploadPath.Match(path);
            if (request.HttpMethod == "GET" && path.EndsWith("/oauth20_authorize.srf"))
            {
                string clientId = request.QueryString["client_id"];
                string redirectUri = request.QueryString["redirect_uri"];
                if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(redirectUri))
                {
                    response.StatusCode = 400;
                    return;
                }
                // Issues a token at once, with no sign-in page and no check of the client id or
                // redirect address, unlike the Microsoft account service, which asks the user to
                // sign in and accepts only a registered client and redirect.
                string token = Guid.NewGuid().ToString("N");
                lock (_tokens)
                {
                    _tokens.Add(token);
                }
                response.Redirect(redirectUri + "#access_token=" + token + "&token_type=bearer");
            }
            else if (request.HttpMethod == "GET" && path.EndsWith("/oauth20_desktop.srf"))
            {
                response.StatusCode = 200;
            }
            else if (request.HttpMethod == "PUT" && upload.Success)
            {
                string authorization = request.Headers["Authorization"] ?? "";
                bool issued;
                lock (_tokens)
                {
                    issued = authorization.StartsWith("Bearer ") && _tokens.Contains(authorization.Substring("Bearer ".Length));
                }
                if (!issued)
                {
                    response.StatusCode = 401;
                    return;
                }
                string name = Path.GetFileName(Uri.UnescapeDataString(upload.Groups[1].Value));
                using (FileStream file = File.Create(Path.Combine(_folder, name)))
                {
                    request.InputStream.CopyTo(file);
                }
                // Answers 201 with an empty body even when a file is replaced, whereas OneDrive
                // answers 200 for a replacement and returns the item's metadata.
                response.StatusCode = 201;
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            using (new OneDriveServer(int.Parse(args[0]), args[1]))
            {
                Console.WriteLine("Listening on http://127.0.0.1:" + args[0] + "/, storing files in " + args[1] + "; Ctrl+C stops.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
