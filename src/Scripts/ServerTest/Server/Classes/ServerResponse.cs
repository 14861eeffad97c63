using BestHTTP;
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

	/// <summary>
	/// Receives either a fresh response or a cached one; a cached one is the same instance with
	/// only Sender replaced.
	/// </summary>
	public delegate void RequestFinishedDelegate(ServerResponse response);

	public class ServerResponse
	{
		/// <summary>
		/// The data returned by the server
		/// </summary>
		private Dictionary<string, System.Object> data;

		/// <summary>
		/// Initializes a new instance of the <see cref="ServerResponse"/> class.
		/// </summary>
		/// <param name="dataParam">Data param.</param>
		public ServerResponse (Dictionary<string, System.Object> dataParam, System.Object sender = null)
		{
			this.data = dataParam;
			this.Sender = sender;
			this.IsSuccess = true;

			// A server-side error comes as an "_error" object holding "http_code" and "message".
			// Both are read with ToString, so a missing field or a non-object "_error" throws.
			// dataParam must not be null.
			if (this.data.ContainsKey ("_error"))
			{
				Dictionary<string, object> error = dataParam["_error"] as Dictionary<string, object>;
				this.ErrorCode = error["http_code"].ToString();
				this.ErrorMessage = error["message"].ToString();
				this.IsSuccess = false;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ServerResponse"/> class
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="dataParam">Data param.</param>
		public ServerResponse (string url, Dictionary<string, System.Object> dataParam, System.Object sender = null) 
			: this(dataParam, sender)
		{
			this.Url = url;
		}

		/// <summary>
		/// Gets the URL for the response (url that made the request)
		/// </summary>
		/// <value>The URL.</value>
		public string Url { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="ServerResponse"/> is success.
		/// </summary>
		/// <value><c>true</c> if is success; otherwise, <c>false</c>.</value>
		public bool IsSuccess { get; private set; }

		/// <summary>
		/// Gets the error code (if there was an error)
		/// </summary>
		public string ErrorCode { get; private set; }

		/// <summary>
		/// Gets the error message (if there was an error)
		/// </summary>
		public string ErrorMessage { get; private set; }

		/// <summary>
		/// Gets or sets the sender of the response (usually used when multiple gameobjects are using the same callback);
		/// </summary>
		/// <value>The sender.</value>
		public System.Object Sender { get; set; }

		public bool HasServerError()
		{
			// Only failed responses whose code starts with "5" count, e.g. "503". "Unknown" does
			// not.
			return !this.IsSuccess && ServerErrorCode.IsServerError (this.ErrorCode);
		}		

		/// <summary>
		/// Gets the string for a key. If it doesn't exist returns empty.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="key">Key.</param>
		public string GetString (string key, string defaultVal = "")
		{
			return GetValueOrDefault<string> (key, defaultVal);
		}

		/// <summary>
		/// Returns the value for the key. Returns valueIfNotFound if not found
		/// </summary>
		/// <returns>The value or default.</returns>
		/// <param name="key">Key.</param>
		/// <param name="valueIfNotFound">Value if not found.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public T GetValueOrDefault<T>(string key, T valueIfNotFound = default(T))
		{
			T t; 
			object oValue;
			// Falls back to valueIfNotFound both when the key is missing and when
			// GHTool.TryConvert rejects the value.
			if (this.data.TryGetValue (key, out oValue) && GHTool.TryConvert(oValue, out t))
			{
				return t;
			}

			return valueIfNotFound;
		}

		/// <summary>
		/// Retrieves an empty value for a type if not found
		/// </summary>
		/// <returns>The value or empty.</returns>
		/// <param name="key">Key.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public T GetValueOrEmpty<T>(string key) where T : new()
		{
			T t; 
			object oValue;
			// Unlike GetValueOrDefault, a stored null also yields new T() instead of the converted
			// value.
			if ((this.data.TryGetValue (key, out oValue) && GHTool.TryConvert(oValue, out t))
				&&
				oValue != null )
			{
				return t;
			}

			return new T ();
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <returns>The data.</returns>
		public Dictionary<string, System.Object> GetData()
		{
			return data;
		}

		/// <summary>
		/// The List at the key, if not found will return null
		/// </summary>
		public List<System.Object> GetList( string key )
		{
			List<System.Object> listAtKey = null;
			if (this.data != null && this.data.ContainsKey( key ))
			{
				listAtKey = this.data[key] as List<System.Object>;
			}
				
			return listAtKey;
		}

		/// <summary>
		/// Gets the int list.
		/// </summary>
		/// <returns>The int list.</returns>
		/// <param name="key">Key.</param>
		public List<int> GetIntList( string key )
		{
			// A missing or non-list key logs an error and returns an empty list, never null.
			List<int> list = new List<int> ();
			List<System.Object> tempList = this.GetList (key);
			if (tempList == null) {
				UnityEngine.Debug.LogError ("can't parse key:" + key);
			} else {
				for (int i = 0; i < tempList.Count; i++) {
					int intValue = 0;
					// Each entry is parsed from its string form, and anything unparsable becomes
					// 0. For example, 7 gives 7, "7" gives 7, 3.5 gives 0 and null gives 0.
					int.TryParse (tempList [i] + string.Empty, out intValue);
					list.Add (intValue);
				}
			}
			return list;
		}

		/// <summary>
		/// Gets the server response at the key. Returns null if nothing found
		/// </summary>
		/// <returns>The server response.</returns>
		/// <param name="key">Key.</param>
		public ServerResponse GetServerResponse( string key )
		{
			ServerResponse response = null;
			if (this.data != null && this.data.ContainsKey( key ))
			{
				// A value that is not a JSON object is swallowed and yields null. The nested
				// response has no Url or Sender.
				try {
					response = new ServerResponse ((Dictionary<string, object>)this.data [ key ]);
				} catch { }
			}

			return response;
		}

		/// <summary>
		/// Gets the list of server response at key
		/// </summary>
		/// <returns>The server response list.</returns>
		/// <param name="key">Key.</param>
		public List<ServerResponse> GetServerResponseList( string key )
		{
			List<ServerResponse> list = null;
			if (this.data != null && this.data.ContainsKey( key ))
			{
				// If the value is not a list the result is null. If one element is not an object,
				// the list keeps only the elements before it.
				try {
					List<object> listAtKey = (List<object>)this.data [ key ];
					list = new List<ServerResponse>();
					foreach (object obj in listAtKey)
					{
						ServerResponse response = new ServerResponse ((Dictionary<string, object>)obj);
						list.Add (response);
					}
				} catch { }
			}

			return list;
		}

		public Texture2D GetTexture2D (string key)
		{
			Texture2D texture = null;
			if (this.data != null && this.data.ContainsKey( key ))
			{
				// This is a direct cast, so a value of another type throws InvalidCastException.
				texture = (Texture2D)this.data[key];
			}
				
			return texture;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="ServerResponse"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="ServerResponse"/>.</returns>
		public override string ToString ()
		{
			return string.Format ("[ServerResponse: url={0}, data={1}, success={2}, error_code={3}, error_msg={4}]",
				                      this.Url,
				                      Json.Serialize (data),
				                      this.IsSuccess,
				                      ErrorCode,
				                      ErrorMessage);
		}

		/// <summary>
		/// Determines if the response contains the specified key.
		/// </summary>
		/// <returns><c>true</c> if this instance contains the specified key; otherwise, <c>false</c>.</returns>
		/// <param name="key">Key.</param>
		public bool ContainsKey (string key)
		{
			return this.data.ContainsKey (key);
		}

		/// <summary>
		/// Returns a ServerResponse object from an HTTP Response from the server.
		/// </summary>
		/// <returns>The parse.</returns>
		/// <param name="response">Response.</param>
		public static ServerResponse Parse(string url, HTTPResponse response, System.Object sender = null)
		{
			Dictionary<string, System.Object> dic = new Dictionary<string, System.Object>();
			// The body is read only on an HTTP success. Invalid JSON or a non-object root leaves
			// an empty dictionary, so "_error" can only come from a successful status.
			if (response != null && response.IsSuccess)
			{
				if (!string.IsNullOrEmpty(response.DataAsText))
				{
					try {
						dic = (Json.Deserialize(response.DataAsText) as Dictionary<string, System.Object>) ?? dic;
					} catch {}
				}
			}
			ServerResponse serverResponse = new ServerResponse (url, dic, sender);
			// A failed or missing HTTP response overrides success. Its status code becomes
			// ErrorCode, e.g. 404 gives "404". With no response at all the code is "Unknown".
			if (response == null || !response.IsSuccess)
			{
				serverResponse.IsSuccess = false;

				if (response == null)
				{
					serverResponse.ErrorCode = "Unknown";
					serverResponse.ErrorMessage = "Couldn't connect to server";
				}
				else
				{
					serverResponse.ErrorCode = response.StatusCode.ToString();
					serverResponse.ErrorMessage = response.Message;
				}
			}

			return serverResponse;
		}
	}
