/*
 * Fetches a Zendesk avatar through the iOS bridge. A lazily created single instance forwards
 * getAvatar with the URL, and the callback receives the returned bytes or an error.
 */
using System;

namespace ZendeskSDK
{
    public class ZDKAvatarProvider : ZDKBaseComponent
    {
        private static ZDKAvatarProvider _instance;

        private static ZDKAvatarProvider instance()
        {
            if (null != _instance)
            { return _instance; }

            _instance = new ZDKAvatarProvider();

            return _instance;
        }

        /// <summary>
        /// Returns null, so no Android class is named for this provider.
        /// </summary>
        protected override string GetAndroidClass()
        {
            return null;
        }

        protected override string GetIOsMethodPrefix()
        {
            return "_zendeskAvatarProvider";
        }

        public static void GetAvatar( string avatarUrl, Action<byte[], ZDKError> callback )
        {
            ZDKAvatarProvider.instance().CallIOS<byte[]>( "getAvatar", callback, avatarUrl );
        }
    }
}
