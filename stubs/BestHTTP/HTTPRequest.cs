// Stand-in for Best HTTP (BestHTTP): HTTPMethods, HTTPRequest and HTTPResponse. A request is sent for real through
// HttpClient; its callback is queued and run on the game's frame loop, from the Unity stand-in's frame hook, not on
// a pool thread. When no answer comes (no connection, time-out) the callback gets a null response.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		Post
	}

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public class HTTPResponse
	{
		private readonly int statusCode;
		private readonly string message;
		private readonly byte[] data;

		internal HTTPResponse(int statusCode, string message, byte[] data)
		{
			this.statusCode = statusCode;
			this.message = message;
			this.data = data;
		}

		public int StatusCode
		{
			get { return statusCode; }
		}

		public string Message
		{
			get { return message; }
		}

		public bool IsSuccess
		{
			get { return (statusCode >= 200 && statusCode < 300) || statusCode == 304; }
		}

		public string DataAsText
		{
			get { return data == null ? null : Encoding.UTF8.GetString(data); }
		}
	}

	public class HTTPRequest
	{
		static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(60) };

		private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

		// the program's run it was sent in: its answer reaches no one after the program was reset
		internal readonly int run = Engine.run;

		public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null)
		{
		}

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback)
		{
		}

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = methodType;
			Callback = callback;
		}

		internal Uri Uri { get; private set; }

		public HTTPMethods MethodType { get; set; }

		internal OnRequestFinishedDelegate Callback { get; set; }

		public byte[] RawData { get; set; }

		public void SetHeader(string name, string value)
		{
			headers.RemoveAll(header => string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase));
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public HTTPRequest Send()
		{
			HTTPUpdateDelegator.Ensure();
			HttpRequestMessage message = new HttpRequestMessage(MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Uri);
			if (RawData != null)
			{
				message.Content = new ByteArrayContent(RawData);
			}
			foreach (KeyValuePair<string, string> header in headers)
			{
				if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
				{
					if (message.Content == null)
					{
						message.Content = new ByteArrayContent(new byte[0]);
					}
					message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
				}
				else
				{
					message.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			Task.Run(() => Run(message));
			return this;
		}

		async Task Run(HttpRequestMessage message)
		{
			HTTPResponse response = null;
			try
			{
				using (HttpResponseMessage answer = await client.SendAsync(message))
				{
					byte[] data = await answer.Content.ReadAsByteArrayAsync();
					response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, data);
				}
			}
			catch (Exception)
			{
				response = null;
			}
			finally
			{
				message.Dispose();
			}
			HTTPUpdateDelegator.Queue(this, response);
		}
	}

	// Runs finished requests' callbacks on the frame loop.
	static class HTTPUpdateDelegator
	{
		static bool hooked;
		static readonly ConcurrentQueue<KeyValuePair<HTTPRequest, HTTPResponse>> finished = new ConcurrentQueue<KeyValuePair<HTTPRequest, HTTPResponse>>();

		internal static void Ensure()
		{
			if (!hooked)
			{
				hooked = true;
				Engine.frameUpdate += Update;
			}
		}

		internal static void Queue(HTTPRequest request, HTTPResponse response)
		{
			finished.Enqueue(new KeyValuePair<HTTPRequest, HTTPResponse>(request, response));
		}

		static void Update()
		{
			KeyValuePair<HTTPRequest, HTTPResponse> done;
			while (finished.TryDequeue(out done))
			{
				if (done.Key.Callback == null || done.Key.run != Engine.run)
				{
					continue;
				}
				try
				{
					done.Key.Callback(done.Key, done.Value);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
