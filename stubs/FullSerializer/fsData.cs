// Stand-in for FullSerializer's fsData, fsResult, fsJsonParser and fsJsonPrinter.
// fsData holds a JSON tree; parsing and printing are handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
	public sealed class fsData
	{
		internal JToken token;

		internal fsData(JToken iToken)
		{
			token = iToken ?? JValue.CreateNull();
		}

		public static readonly fsData Null = new fsData(JValue.CreateNull());

		public bool IsNull { get { return token.Type == JTokenType.Null; } }

		public override string ToString()
		{
			return fsJsonPrinter.CompressedJson(this);
		}
	}

	public struct fsResult
	{
		private bool failed;
		private List<string> messages;

		public static fsResult Success { get { return new fsResult(); } }

		public static fsResult Fail(string iMessage)
		{
			fsResult result = new fsResult();
			result.failed = true;
			result.AddMessage(iMessage);
			return result;
		}

		public static fsResult Warn(string iMessage)
		{
			fsResult result = new fsResult();
			result.AddMessage(iMessage);
			return result;
		}

		internal void AddMessage(string iMessage)
		{
			if (messages == null)
			{
				messages = new List<string>();
			}
			messages.Add(iMessage);
		}

		internal void Merge(fsResult other)
		{
			failed = failed || other.failed;
			if (other.messages != null)
			{
				foreach (string message in other.messages)
				{
					AddMessage(message);
				}
			}
		}

		public bool Failed { get { return failed; } }

		public bool Succeeded { get { return !failed; } }

		public bool HasWarnings { get { return !failed && messages != null && messages.Count > 0; } }

		public IEnumerable<string> RawMessages { get { return messages ?? new List<string>(); } }

		public string FormattedMessages { get { return messages == null ? string.Empty : string.Join(",\n", messages); } }

		public fsResult AssertSuccess()
		{
			if (failed)
			{
				throw new Exception(FormattedMessages);
			}
			return this;
		}

		public fsResult AssertSuccessWithoutWarnings()
		{
			if (failed || HasWarnings)
			{
				throw new Exception(FormattedMessages);
			}
			return this;
		}
	}

	public static class fsJsonParser
	{
		public static fsResult Parse(string input, out fsData data)
		{
			if (string.IsNullOrEmpty(input))
			{
				data = null;
				return fsResult.Fail("No input");
			}
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(input)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					data = new fsData(JToken.ReadFrom(reader));
					if (reader.Read() && reader.TokenType != JsonToken.Comment)
					{
						data = null;
						return fsResult.Fail("Text after the JSON value");
					}
				}
				return fsResult.Success;
			}
			catch (JsonException e)
			{
				data = null;
				return fsResult.Fail(e.Message);
			}
		}

		public static fsData Parse(string input)
		{
			fsData data;
			Parse(input, out data).AssertSuccess();
			return data;
		}
	}

	public static class fsJsonPrinter
	{
		public static string CompressedJson(fsData data)
		{
			return data.token.ToString(Formatting.None);
		}

		public static string PrettyJson(fsData data)
		{
			return data.token.ToString(Formatting.Indented);
		}
	}
}
