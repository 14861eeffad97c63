// Stand-in for the Zendesk SDK for Unity (ZendeskSDK): ZDKConfig, ZDKHelpCenter, ZDKRequests, ZDKRequestProvider,
// ZDKCreateRequest, ZDKError, ZDKBaseComponent, IOSAppearance and ZenColor.
// There is no native Zendesk view and no Zendesk service: the screens do not open, the identity given is kept, and
// a created request is kept in a list that can be read (ZDKRequestProvider.CreatedRequests, stand-in only) and
// answered as created.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZendeskSDK
{
	public class ZenColor
	{
	}

	public class ZDKError
	{
		public ZDKError(int code, string description)
		{
			Code = code;
			Description = description;
		}

		public int Code { get; private set; }

		public string Description { get; private set; }
	}

	public static class ZDKConfig
	{
		private static GameObject callbackObject;
		private static string identityName;
		private static string identityEmail;
		private static string identityExternalId;

		public static void Initialize(GameObject gameObject)
		{
			callbackObject = gameObject;
		}

		public static void AuthenticateAnonymousIdentity(string name, string email, string externalId)
		{
			identityName = name;
			identityEmail = email;
			identityExternalId = externalId;
		}

		// Native replies come back through here; the stand-in makes no native calls that await one.
		public static void CallbackResponse(string results)
		{
		}
	}

	public static class ZDKHelpCenter
	{
		// Opens the native help centre view, which the stand-in does not have.
		public static void ShowHelpCenter()
		{
		}
	}

	public static class ZDKRequests
	{
		// Opens the native request list view, which the stand-in does not have.
		public static void ShowRequestList()
		{
		}
	}

	public class ZDKCreateRequest
	{
		public ZDKCreateRequest(string email, string subject, string description, string[] tags)
		{
			Email = email;
			Subject = subject;
			Description = description;
			Tags = tags;
		}

		public string Email { get; private set; }

		public string Subject { get; private set; }

		public string Description { get; private set; }

		public string[] Tags { get; private set; }
	}

	public static class ZDKRequestProvider
	{
		private static readonly List<ZDKCreateRequest> createdRequests = new List<ZDKCreateRequest>();

		// Stand-in only: the requests created so far, oldest first.
		public static List<ZDKCreateRequest> CreatedRequests
		{
			get { return createdRequests; }
		}

		public static void CreateRequest(ZDKCreateRequest request, Action<Hashtable, ZDKError> callback)
		{
			createdRequests.Add(request);
			if (callback != null)
			{
				Hashtable result = new Hashtable();
				result["email"] = request.Email;
				result["subject"] = request.Subject;
				result["description"] = request.Description;
				callback(result, null);
			}
		}
	}

	// Base of the SDK's components that call the native iOS or Android side.
	public abstract class ZDKBaseComponent
	{
		protected abstract string GetAndroidClass();

		protected abstract string GetIOsMethodPrefix();

		// Calls the native iOS method; the stand-in runs on neither iOS nor Android, so nothing is called.
		protected void CallIOS<T>(string method, Action<T, ZDKError> callback, params object[] args)
		{
		}
	}

	public class IOSAppearance
	{
		private readonly string className;
		private readonly Dictionary<string, ZenColor> colors = new Dictionary<string, ZenColor>();

		public IOSAppearance(string className)
		{
			this.className = className;
		}

		public void SetColor(string property, ZenColor color)
		{
			colors[property] = color;
		}
	}
}
