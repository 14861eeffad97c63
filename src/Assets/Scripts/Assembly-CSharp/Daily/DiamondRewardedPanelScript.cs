/// <summary>
/// Sets a localized title and OK button, with the rewarded amount and an inline sprite tag
/// formatted into the DIAMOND_REWARDED text.
/// </summary>
public class DiamondRewardedPanelScript : PanelScript {

    public void Initialize(int rewardedamount) {
        SetTitle(LocalizationModel.GetLocalizedString("DIAMOND_REWARDED_TITLE"));
        SetDescription(LocalizationModel.GetLocalizedString(string.Format(LocalizationModel.GetLocalizedString("DIAMOND_REWARDED"), (rewardedamount + " <sprite=\"textSprites\" index=0>"))));
        SetYesButtonText(LocalizationModel.GetLocalizedString("OKAY"));
    }
}
