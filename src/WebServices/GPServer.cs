using System;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;

namespace WebServices
{
    /// <summary>
    /// WebSerice client for the ESRI Geoprocessing Server (GPServer)
    /// </summary>
    public class GPServer
    {
        private WebRef.GPServer.GalsaRa_GP_GPServer _gpServer;
        private string _url;

        /// <summary>
        /// Constructor for the library: sets the URL for the web service.
        /// </summary>
        /// <param name="url">The URL for the geoprocessing web service.</param>
        public
            GPServer(string url)
        {
            _url = url;
        }

        /// <summary>
        /// Instantiates the web service client if needed.
        /// </summary>
        private void Initialize()
        {
            // The client is created once and reused, so the completion handler is attached only
            // once; re-creating it per call would drop or duplicate handler subscriptions.
            if (_gpServer == null)
            {
                _gpServer = new WebRef.GPServer.GalsaRa_GP_GPServer();
                // The URL is read only here, at first use, so the constructor value is what every
                // later request goes to.
                _gpServer.Url = _url;
                _gpServer.GetToolNamesCompleted += new WebRef.GPServer.GetToolNamesCompletedEventHandler(_gpServer_GetToolNamesCompleted);
            }
        }

        /// <summary>
        /// Event raised when the web service request to get tools is complete.
        /// </summary>
        public event EventHandler<GetToolNamesEventArgs> GetToolsCompleted;

        /// <summary>
        /// Performs a web service request to get a list of tools that are exposed as web 
        /// services by a geoprocessing server.
        /// </summary>
        /// <param name="userState">User state object in case event handler needs any state passed to it.</param>
        public void GetToolsAsync(object userState)
        {
            Initialize();
            // The request runs in the background and this call returns at once; results arrive
            // only through GetToolsCompleted.
            _gpServer.GetToolNamesAsync(userState);
        }

        /// <summary>
        /// This method executes when the query to get tool names is complete
        /// </summary>
        /// <param name="sender">The object that raised the completion event</param>
        /// <param name="e">Arguments containing results and error (if any) of the get tools web service request</param>
        private void _gpServer_GetToolNamesCompleted(object sender, WebRef.GPServer.GetToolNamesCompletedEventArgs e)
        {
            // With no subscriber the completed result is discarded rather than raising a null
            // event.
            if(GetToolsCompleted != null) {
                // The wrapper is raised with this GPServer as sender, not the inner web service
                // client.
                GetToolsCompleted(this, new GetToolNamesEventArgs(e));
            }
        }
    }

    /// <summary>
    /// Holds the results of the get tools query.
    /// </summary>
    public class GetToolNamesEventArgs : EventArgs
    {
        /// <summary>
        /// Constuctor for GetToolNamesEventArgs: transfers properties from the WebRef.GPServer.GetToolNamesCompletedEventArgs.
        /// </summary>
        /// <param name="args"></param>
        public GetToolNamesEventArgs(WebRef.GPServer.GetToolNamesCompletedEventArgs args)
        {
            Error = args.Error;
            UserState = args.UserState;
            // Result rethrows a stored error, so it is read only without one; with an error Names
            // stays null and handlers find the error in Error.
            if (args.Error == null)
                Names = args.Result;
        }

        /// <summary>
        /// The names of the tools provided by the GP server.
        /// </summary>
        public string[] Names;
        /// <summary>
        /// The error (if any) passed back by the GP server.
        /// </summary>
        public Exception Error;
        /// <summary>
        /// A user object passed in with the call for properties to be passed back to the callback function.
        /// </summary>
        public object UserState { get; set; }
    }
}
