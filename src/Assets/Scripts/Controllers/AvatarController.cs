public class AvatarController : Singleton<AvatarController>
{
    public void ChangeAvatar(AvatarID iAvatarID, RequestFinishedDelegate iCallback)
    {
        ServerAPI.ChangeAvatar(GHTool.GetEnumString(iAvatarID), delegate (ServerResponse response)
        {
            if (!response.IsSuccess)
            {
                GHDebug.LogError("ChangeAvatar failed: " + response.ErrorMessage);
            }
            if (iCallback != null)
            {
                iCallback(response);
            }
        });
    }
}
