using UnityEngine;
using TMPro;

/// <summary>
/// Shows the details of one active skill
/// </summary>
public class ActiveSkillPanelScript : PanelScript
{
    public TextMeshPro levelText;
    public TextMeshPro manaCostText;
    public TextMeshPro cooldownText;

    ActiveSkillID skillID = ActiveSkillID.None;

    public void Initialize(ActiveSkillID iSkillID)
    {
        skillID = iSkillID;
        UpdateLanguage(LocalizationModel.currentLanguage);
    }

    public override void UpdateLanguage(Language language)
    {
        base.UpdateLanguage(language);

        if (skillID == ActiveSkillID.None)
        {
            return;
        }

        ActiveSkillInfo info = Singleton<ActiveSkillModel>.instance.GetSkillInfo(skillID);
        SetTitle("ACTIVE_SKILL_NAME_" + skillID);
        description.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_QUICK_DESC_" + skillID), "{0}", GHTool.ShowDoubleInShortString(skillID == ActiveSkillID.CritBoost ? info.amount * 100.0 : info.amount, true));
        levelText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "{0}", info.level.ToString());
        manaCostText.text = GHTool.ShowDoubleInShortString(info.manaCost, true) + " " + LocalizationModel.GetLocalizedString("MANA");
        cooldownText.text = GHTool.ShowTimeSpan(System.TimeSpan.FromSeconds(info.cooldown));
    }
}
