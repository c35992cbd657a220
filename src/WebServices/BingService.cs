using ESRI.ArcGISExplorer.Internal;
using System;
using System.Windows.Forms;
using Environment = ESRI.ArcGISExplorer.Internal.Environment;

namespace WebServices
{
    /// <summary>
    /// Represents an instance of the Bing service methods
    /// </summary>
    public class BingService
    {
        /// <summary>
        /// Represents the Bing Token.
        /// </summary>
        protected static string _bingToken;

        /// <summary>
        /// Stores the date and time that the token was obtained.
        /// </summary>
        protected static DateTime _dateTime;
        /// <summary>
        /// Returns early while a cached token is under 470 minutes old; otherwise asks the
        /// environment for a new one. Year 1 means the timestamp is the default value, so no token
        /// has been obtained yet.
        /// </summary>
        protected void GetToken()
        {
            //this validation prevents us from fetch a new token every single time.
            if(_dateTime.Year!= 1)
            {
                TimeSpan result = DateTime.Now - _dateTime;
                if (_bingToken!=null)
                {
                    //in case we have results on the token field - we check if the token was obtained more than 8 hrs. ago.
                    if (result.TotalMinutes < 470)
                    {
                        return;
                    }
                }
            }
            // The timestamp is set before the fetch, so a successful token is aged from the start
            // of the request.
            _dateTime = DateTime.Now;
            try
            {
                _bingToken = Environment.GetBingMapsToken();
            }
            catch (Exception ex)
            {
                // Resetting the timestamp makes the next call try again instead of reusing the
                // error text for hours.
                _dateTime = new DateTime();
                MessageBox.Show(ex.Message);
                // Callers detect failure by looking for "ERROR" in the token, so this prefix must
                // stay.
                _bingToken = "ERROR: " + ex.Message;
            }
        }
		
		/// <summary>
		/// Gets the Bing Token
		/// </summary>
		public string Token
		{
			get
			{
				// Reading the token may refresh it, so every read goes through the cache check.
				GetToken();
				return _bingToken;
			}
		}
        
        public BingService()
        {
            
        }
    }
}
