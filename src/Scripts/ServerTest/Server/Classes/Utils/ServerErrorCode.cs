	/// <summary>
	/// Holds HTTP status codes as strings to compare with ServerResponse.ErrorCode; IsServerError
	/// accepts any non-empty code starting with "5", such as "503".
	/// </summary>
	public static class ServerErrorCode
	{
		public const string BadRequest = "400";
		public const string Unauthorized = "401";
		public const string Forbidden = "403";
		public const string NotFound = "404";
		public const string Conflict = "409";
		public const string InternalServerError = "500";
		public const string ServiceUnavailable = "503";

		public static bool IsServerError(string errorCode)
		{
			return !string.IsNullOrEmpty (errorCode) && errorCode.StartsWith ("5");
		}
	}
