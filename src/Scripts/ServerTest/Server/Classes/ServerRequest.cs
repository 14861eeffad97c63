using BestHTTP;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public delegate void OnNeedToLoginDelegate();
public delegate void OnEndpointUnavailableDelegate(string message);

	public class ServerRequest
	{
		/// <summary>
		/// Occurs when any request fail in the server with an 401 error code - Unauthorized - This means the token needs to be renewed
		/// </summary>
		public static event OnNeedToLoginDelegate OnNeedToLogin;

		public static event OnEndpointUnavailableDelegate OnEndpointUnavailable;

		/// <summary>
		/// Raw data, in JSON byte array format, to be downloaded
		/// </summary>
		/// <value>The raw data.</value>
		public byte[] rawData { get; private set; }

		/// <summary>
		/// The authentication token, needs to be updated preferrably at login
		/// </summary>
		private static string authToken;
		private static HMACMD5 hmac = null;

		private string url;
		private string endpointPath;		// Needed for the cache
		private HTTPMethods requestMethod;
		private Dictionary<string, System.Object> data;
		private double cacheTime = 0;
		private bool forced = false;

		/// <summary>
		/// Init the ServerAPI with an ad id and an optional authentication token (if there is)
		/// </summary>
		/// <param name="adId">The advertising id</param>
		/// <param name="authToken">Auth token</param>
		public static void Init(string adId, string authToken = "")
		{
			char[] adIdArray = adId.ToCharArray ();
			string hmac_secret = string.Empty;
			if ( adIdArray.Length >= 3 )
	        {
				hmac_secret = string.Empty + adIdArray[1] + adIdArray[0] + adIdArray[3];
	        }
			hmac = new HMACMD5(Encoding.UTF8.GetBytes(hmac_secret));

			ServerRequest.authToken = authToken;
		}

		public ServerRequest (string endpointPath)
		{
			if (hmac == null)
			{
				throw new Exception("Server API needs to be initialized");
			}

			this.url = string.Format ("{0}{1}", Environment.GetEnvironmentVariable ("GAME_SERVER_URL") ?? "https://game-server.example", endpointPath);
			this.endpointPath = endpointPath;
			this.data = new Dictionary<string, System.Object> ();
			this.requestMethod = HTTPMethods.Post;
		}

		public ServerRequest (string endointPath, HTTPMethods httpMethod)
			: this (endointPath)
		{
			this.requestMethod = httpMethod;
		}

		/// <summary>
		/// Add data to the request
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void AddData (string key, System.Object value)
		{
			data [key] = value;
		}

		/// <summary>
		/// Send the specified callback.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void Send (RequestFinishedDelegate requestCallback, object sender, bool onlySendIfSynced = true)
		{
			// Once any response has carried the teapot error code, every later Send stops here and
			// the callback is never invoked.
			if( ServerAPI.isTeaPot == true )
			{
				//Teapot message
				Singleton<NotificationModel>.instance.ShowNotification("Teapot", 5);
				return;
			}

			// rawData must be set before GetSignature runs, because the signature hashes it. The
			// cache key is the path plus the body signature, so equal bodies sent to the same
			// endpoint share one cache entry.
			rawData = Encoding.UTF8.GetBytes (MiniJSON.Json.Serialize (data));
			string cacheKey = endpointPath + GetSignature();

			// If force is set, clear cached response for this call
			if (forced) {
				ServerCache.Clear (cacheKey);
			}

			//Check if response is not expired
			ServerResponse cachedResponse = ServerCache.Retrieve (cacheKey);
			// With a null callback a cache hit does not return early; the request is still sent
			// over the network.
			if (cachedResponse != null)
			{
				cachedResponse.Sender = sender;

				if (requestCallback != null)
				{
					requestCallback (cachedResponse);
					return;
				}
			}

			bool shouldCache = cacheTime > 0;
			// The query string carries a fresh tick count on every call, but the cache key does
			// not include it, so cache hits are unaffected by it.
			url = string.Format ("{0}{1}", url, GetUrlParams());

			GHDebug.Log(string.Format("[Server Request: {0}{1}]", url, GetUrlParams()));
			HTTPRequest request = new HTTPRequest (new Uri(url),
			                                       requestMethod,
			                                       (origRequest, response) =>
			{
					// Parse the response retrieving from the server
					ServerResponse serverResponse = ServerResponse.Parse(url, response, sender);

					LogResponse(response, serverResponse);

					// If there's an error with a 401 status code, notify login listeners
					if (OnNeedToLogin != null && serverResponse.ErrorCode == ServerErrorCode.Unauthorized)
					{
						OnNeedToLogin();
					}
					else if(serverResponse.ErrorCode == ServerVarsModel.TeapotErrorCode)
					{
						//teapotword
						ServerAPI.isTeaPot = true;
					}
					else if(serverResponse.ErrorCode == ServerVarsModel.maintenanceErrorCode)
					{
						//Server is downs
						Singleton<PanelModel>.instance.CreateServerMaintenancePanel();
					}
					else if(serverResponse.ErrorCode == ServerVarsModel.gameUpdatedErrorCode)
					{
						string message = serverResponse.ErrorMessage;
						Singleton<ServerVarsModel>.instance.CreateUpdateGamePanel(message);
					}

				// This check sits outside the chain above, so a 503 notifies this event whatever
				// else was handled.
				if (OnEndpointUnavailable != null && serverResponse.ErrorCode == ServerErrorCode.ServiceUnavailable)
				{
					OnEndpointUnavailable(serverResponse.ErrorMessage);
				}

				// The caller's callback runs before the response is cached.
				if (requestCallback != null)
				{
					requestCallback(serverResponse);
				}

				// Any parsed response, including an error response, is cached when cacheTime > 0.
				if (shouldCache)
				{
					ServerCache.Save(cacheKey, cacheTime, serverResponse);
				}
			});

			request.MethodType = requestMethod;
			// The override header carries the upper-cased method name, e.g. Post gives "POST".
			request.SetHeader("X-HTTP-Method-Override", requestMethod.ToString().ToUpper() );
			request.SetHeader ("Accept", "application/vnd.evtazo.btb4-v1.0+json");
			request.SetHeader ("Authorization", string.Format("token {0}", authToken));

			// Only POST sends the JSON body. For other methods the data still shapes the signature
			// and cache key but is not transmitted.
			if(requestMethod == HTTPMethods.Post)
			{
				request.SetHeader ("Content-Type", "application/json; charset=UTF-8");
				request.RawData = rawData;
			}

			request.Send ();
		}

		/// <summary>
		/// Same as Send with another arguments, just to be used in requests without a sender
		/// </summary>
		/// <param name="requestCallback">Request callback.</param>
		public void Send (RequestFinishedDelegate requestCallback, bool forceSend = false)
		{
			// forceSend is inverted into onlySendIfSynced: true becomes false.
			Send (requestCallback, null, !forceSend);
		}

		/// <summary>
		/// Use cache for this request. No new connections will be made until cacheTime is reached.
		/// Use this method when it's not important if the data is always up-to-date
		/// </summary>
		/// <param name="cacheTime">Time to cache request (in seconds)</param>
		/// <param name="forced">Forced (based on event time)</param>
		public void UseCache(double cacheExpiresIn, bool forced = false)
		{
			// The value is in seconds and counts from when the response arrives. forced makes Send
			// drop any cached entry for the same key before looking it up.
			this.cacheTime = cacheExpiresIn;
			this.forced = forced;
		}
			
 		/// <summary>
		/// Builds the url parameters, including the message signature, to be used in each request
		/// </summary>
		/// <returns>The url parameters.</returns>
	   private string GetUrlParams()
		{
			// This is local time, not UTC, unlike the cache expiry.
			DateTime now = DateTime.Now;

			// s is the same body signature used in the cache key; the query values themselves are
			// not signed.
			string urlParams =  string.Format ("?d={0}&v={1}&time={2}&dummy={3}&s={4}",
			                        GameModel.deviceType.ToString().ToLower(),
			                        GameModel.appVersion,
			                        now.Ticks.ToString(),
									Time.time,
									GetSignature () );

			return urlParams;
    	}

		public override string ToString()
		{
			return string.Format("[ServerRequest: url={0}, method={1}, data={2}]", url, requestMethod.ToString(), MiniJSON.Json.Serialize(data));
		}

		/// <summary>
		/// Produces the HMAC-MD5 of rawData as lowercase hex: 16 bytes give 32 characters.
		/// </summary>
		private string GetSignature()
		{
			/// Get signature of the data
			byte[] hashBytes = hmac.ComputeHash(rawData);
	        StringBuilder hmacString = new StringBuilder();

	        foreach (byte hashByte in hashBytes)
	        {
	            hmacString.Append(hashByte.ToString("x2"));
	        }

			return hmacString.ToString();
		}

		private void LogResponse(HTTPResponse response, ServerResponse serverResponse)
		{
			// Parse never returns null, so serverResponse is always set here.
			if ((response != null && response.IsSuccess && serverResponse.IsSuccess))
			{
				GHDebug.Log (serverResponse.ToString());
			}
			else if ((response == null && serverResponse != null && serverResponse.IsSuccess))
			{
				GHDebug.Log (serverResponse);
			}
			else
			{
				GHDebug.LogError (serverResponse);
			}
		}
	}
