using System.Collections.Generic;

namespace Facebook.Unity
{
    public enum ShareDialogMode
    {
        /// <summary>
        /// AUTOMATIC is 0, so an unset mode reads as AUTOMATIC.
        /// </summary>
        AUTOMATIC,
        NATIVE,
        WEB,
        FEED
    }
    /// <summary>
    /// Facebook delegate.
    /// </summary>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Init delegate.
    /// </summary>
    public delegate void InitDelegate();

    /// <summary>
    /// Hide unity delegate.
    /// </summary>
    public delegate void HideUnityDelegate(bool isUnityShown);

    internal enum FacebookUnityPlatform
    {
        /// <summary>
        /// Unknown is 0, so an unset platform reads as Unknown.
        /// </summary>
        Unknown,
        Android,
        IOS,
        WebGL,
        WebPlayer
    }

    public enum HttpMethod
    {
        /// <summary>
        /// GET is 0, so an unset method reads as GET.
        /// </summary>
        GET,
        POST,
        DELETE
    }

    public enum OGActionType
    {
        SEND,
        ASKFOR,
        TURN
    }

    /// <summary>
    /// Result containing the new AccessToken after it has been refreshed.
    /// </summary>
    public interface IAccessTokenRefreshResult : IResult
    {
        /// <summary>
        /// Same member as ILoginResult, so both result kinds expose an AccessToken the same way.
        /// </summary>
        AccessToken AccessToken { get; }
    }

    /// <summary>
    /// Result for App links.
    /// </summary>
    public interface IAppLinkResult : IResult
    {
        string Url { get; }

        string TargetUrl { get; }

        string Ref { get; }

        IDictionary<string, object> Extras { get; }
    }

    /// <summary>
    /// Result for App requests.
    /// </summary>
    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }

        IEnumerable<string> To { get; }
    }

    /// <summary>
    /// Result for Graph API calls.
    /// </summary>
    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }

        UnityEngine.Texture2D Texture { get; }
    }

    /// <summary>
    /// Result for group creation.
    /// </summary>
    public interface IGroupCreateResult : IResult
    {
        string GroupId { get; }
    }

    /// <summary>
    /// Result.
    /// </summary>
    internal interface IInternalResult : IResult
    {
        /// <summary>
        /// Internal, so CallbackId is visible only inside this assembly.
        /// </summary>
        string CallbackId { get; }
    }

    /// <summary>
    /// Result for login.
    /// </summary>
    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    /// <summary>
    /// Result for payments.
    /// </summary>
    public interface IPayResult : IResult
    {
        /// <summary>
        /// ErrorCode is a long here, alongside the string Error inherited from IResult.
        /// </summary>
        long ErrorCode { get; }
    }

    /// <summary>
    /// Base result.
    /// </summary>
    public interface IResult
    {
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    /// <summary>
    /// Result for share dialog.
    /// </summary>
    public interface IShareResult : IResult
    {
        string PostId { get; }
    }
}
