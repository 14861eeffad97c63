using System;
using System.Collections.Generic;
using UnityEngine;

	/// <summary>
	/// Process-wide, in-memory store keyed by endpoint path plus body signature.
	/// </summary>
	public class ServerCache
	{
		private static Dictionary<string,CacheWrapper> cachedResponses = new Dictionary<string, CacheWrapper>();

		/// <summary>
		/// Cache a response for a specific method
		/// </summary>
		/// <param name="method">Method.</param>
		/// <param name="expiry">Expiry in seconds</param>
		/// <param name="response">Response.</param>
		public static void Save (string method, double expiry, ServerResponse response)
		{
			CacheWrapper cw = new CacheWrapper ();
			cw.response = response;
			// Expiry uses GHTime.currentTimeUTC, the same clock Retrieve compares against.
			cw.expiryTime = GHTime.currentTimeUTC.AddSeconds(expiry);

			if(cachedResponses.ContainsKey(method)) {
				cachedResponses [method] = cw;
			} else {
				cachedResponses.Add(method, cw);
			}
		}

		/// <summary>
		/// Retrieve a response for a certain method, or null if no valid response was found
		/// </summary>
		/// <returns>The retrieve.</returns>
		/// <param name="method">Method.</param>
		public static ServerResponse Retrieve (string method)
		{
			if (!cachedResponses.ContainsKey (method)) {
				return null;
			}

			CacheWrapper cw = cachedResponses [method];
			ServerResponse sr = cw.response;

			/// If the cached response expired, delete it
			if (GHTime.currentTimeUTC > cw.expiryTime)
			{
				sr = null;
				cachedResponses.Remove (method);

				Debug.Log ("Server response expired!");
			}

			return sr;
		}

		/// <summary>
		/// Clear a cached method. Call this before a new request to be sure you're getting the latest response
		/// </summary>
		/// <param name="method">Method.</param>
		public static void Clear (string method)
		{
			if (cachedResponses.ContainsKey (method)) {
				cachedResponses.Remove (method);
			}
		}

		private class CacheWrapper
		{
			public ServerResponse response;
			public DateTime expiryTime;
		}
	}
