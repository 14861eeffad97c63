using System.Text;
using TMPro;

/// <summary>
/// Shows each helper's weapon level and the weapon set bonus
/// </summary>
public class HelperWeaponPanelScript : PanelScript
{
    public TextMeshPro weaponListText;
    public TextMeshPro setBonusText;

    public void Init()
    {
        SetTitle("HELPER_WEAPONS");
        UpdateWeapons();
        Singleton<HelperModel>.instance.HelperWeaponSetChangedDelegate += UpdateWeapons;
        Singleton<HelperModel>.instance.HelperWeaponLevelChangedDelegate += HelperWeaponLevelChanged;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Singleton<HelperModel>.instance.HelperWeaponSetChangedDelegate -= UpdateWeapons;
        Singleton<HelperModel>.instance.HelperWeaponLevelChangedDelegate -= HelperWeaponLevelChanged;
    }

    void HelperWeaponLevelChanged(HelperID helperID)
    {
        UpdateWeapons();
    }

    void UpdateWeapons()
    {
        HelperModel helperModel = Singleton<HelperModel>.instance;
        StringBuilder weaponList = new StringBuilder();
        foreach (HelperInfo helperInfo in helperModel.GetAllHelperInfosSorted())
        {
            weaponList.AppendLine(LocalizationModel.GetLocalizedString("HELPERNAME_" + helperInfo.ID) + "  " + helperModel.GetHelperWeaponLevel(helperInfo.ID));
        }
        weaponListText.text = weaponList.ToString();

        setBonusText.text = helperModel.weaponSetCount + " (" + helperModel.GetWeaponSetProgress() + "/" + helperModel.GetTotalHelperCount() + ")  +" + helperModel.GetDamageBonusFromWeaponSetCount() + "%";
    }
}
