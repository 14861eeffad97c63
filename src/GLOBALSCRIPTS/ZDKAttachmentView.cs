/*
 * Sets iOS appearance colours for the Zendesk attachment view. Each setter writes to one shared
 * appearance object created under the class name, and Log writes tagged messages only in debug
 * builds.
 */
using System;

namespace ZendeskSDK
{
    public class ZDKAttachmentView
    {
        public static IOSAppearance _appearance = new IOSAppearance("ZDKAttachmentView");

        private static string _logTag = "ZDKAttachmentView";
        public static void Log(String message)
        {
            if (UnityEngine.Debug.isDebugBuild)
            { UnityEngine.Debug.Log(_logTag + "/" + message); }
        }

        /// <summary>
        /// Each setter stores the colour under its own appearance key.
        /// </summary>
        public static void SetBackgroundColor(ZenColor color)
        {
            ZDKAttachmentView._appearance.SetColor("backgroundColor", color);
        }
        public static void SetCloseButtonBackgroundColor(ZenColor color)
        {
            ZDKAttachmentView._appearance.SetColor("closeButtonBackgroundColor", color);
        }
    }
}
