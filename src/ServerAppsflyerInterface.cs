/*
 * Builds a JSON body for an AppsFlyer in-app event from the device ID, IP, event name, currency
 * and optional parameters, then POSTs it to the endpoint chosen by shop type. Shop types other
 * than Apple and GooglePlay return without sending. The upload and the response read both run
 * through TWASHelpers callbacks, and failures from either go to LogAppsFlyerError. The certificate
 * callback accepts a server only when there are no SSL policy errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Debug = UnityEngine.Debug;

// Appsflyer - Single entry point for sending an AF event to the platform's backend.
public static class ServerAppsflyerInterface
{
    public static void SendAppsFlyerEvent( string deviceID, string IP, int userID, string eventName, string currency, Dictionary<string, object> parameters, ShopType shopType )
    {
        const string dateTimeFormatString = "yyyy-MM-dd HH:mm:ss.fff";

		// A null IP falls back to the loopback address; eventTime is UTC with millisecond
		// precision.
		var json = "{\"appsflyer_id\": \"" + deviceID + "\",\n\"ip\": \"" + (IP ?? "127.0.0.1") + "\"" + ",\n\"eventName\": \"" + eventName + "\",\n\"eventCurrency\": \"" + currency + "\",\n\"eventTime\": \"" + DateTime.UtcNow.ToString( dateTimeFormatString ) + "\",\n";
		if( parameters != null )
		{
			String[] eventParams = new String[parameters.Count];
			int i = 0;
			foreach( var param in parameters )
			{
				if( param.Key == "af_revenue" )
				{
					// Revenue is written unquoted using invariant culture, so 1.5 stays "1.5"
					// instead of "1,5" under a comma locale; every other value is quoted via its
					// default string form.
					eventParams[i++] = "\"" + param.Key + "\": " + Convert.ToString( param.Value, CultureInfo.InvariantCulture );
				}
				else
				{
					eventParams[i++] = "\"" + param.Key + "\": \"" + param.Value + "\"";
				}
			}

			// eventValue carries the parameters as a JSON string, not an object: inner quotes are
			// escaped, so {"k": "v"} is sent as "{\"k\": \"v\"}".
			json += "\"eventValue\": \"{" + String.Join(",",eventParams).Replace("\"", "\\\"") + "}\"\n";
		}
		else
		{
			// With no parameters, eventValue is the string "0".
			json += "\"eventValue\": \"0\"\n";
		}
		json += "}";

		byte[] dataByteArray = Encoding.UTF8.GetBytes( json );

		string appsflyerAppID;
		string url = String.Empty;
		switch (shopType)
		{
			case ShopType.Apple:
				appsflyerAppID = "YOUR_IOS_APP_ID";
				url = "https://api2.appsflyer.com/inappevent/" + appsflyerAppID;
				break;
			case ShopType.GooglePlay:
				appsflyerAppID = "YOUR_ANDROID_APP_ID";
				url = "https://api2.appsflyer.com/inappevent/" + appsflyerAppID;
				break;
		}

		if( string.IsNullOrEmpty( url ) )
		{
			return;
		}

		ServicePointManager.ServerCertificateValidationCallback += ServerCertificateValidationCallback;
		WebRequest webRequest = WebRequest.Create( url ); 
		// One-second timeout.
		webRequest.Timeout = 1000; // milliseconds

		webRequest.Headers.Add( "authentication", "YOUR_APPSFLYER_DEV_KEY" );
		webRequest.ContentType = "application/json";

		webRequest.Method = "POST";     
		webRequest.ContentLength = dataByteArray.Length;


		HttpWebRequest httpTypedRequest = (HttpWebRequest)webRequest;

		httpTypedRequest.Accept = "application/json";

		// The body is written and the stream closed before the response is requested, as
		// HttpWebRequest requires; the response itself is ignored.
		TWASHelpers.WithHttpResponseDoUpload(
			webRequest,
			stream =>
			{
				stream.Write( dataByteArray, 0, dataByteArray.Length );
				stream.Close();
				stream.Dispose();

				TWASHelpers.WithHttpResponseDo(
					webRequest,
					response => { },
					LogAppsFlyerError
				);
			},
			LogAppsFlyerError
		);
	}

    /// <summary>
    /// Acts only on a WebException that carries an HTTP response: it opens that response's stream
    /// and closes it without reading. Any other exception is ignored.
    /// </summary>
    private static void LogAppsFlyerError( Exception ex )
    {
	    WebException webEx = ex as WebException;
	    if (webEx == null)
	    {
		    return;
	    }

	    var httpWebResponse = webEx.Response as HttpWebResponse;
	    if (httpWebResponse == null)
	    {
		    return;
	    }
	    using (var stream = httpWebResponse.GetResponseStream())
	    {
		    if (stream == null)
		    {
			    return;
		    }
		    StreamReader streamReader = new StreamReader( stream );
		    streamReader.Close();
	    }
    }


    // Accepts only certificates that pass the standard validation.
    private static bool ServerCertificateValidationCallback(
            System.Object sender,
            X509Certificate certificate,
            X509Chain chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors )
    {
        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
    }

}
