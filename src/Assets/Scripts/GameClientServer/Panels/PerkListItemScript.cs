/*
 * Drives one row of the perks list for the perk set in perkID. Refresh fills the icon, title and
 * description, then shows either the remaining credits with a use label or the cost with a buy
 * label, and sets the button's enabled state. Awake subscribes to game load, perk credits, active
 * skill status, clan, language and stage changes, each of which ends in Refresh, and OnDestroy
 * removes the same subscriptions. Clicking uses a credit, asking first when the owning perk tab
 * wants confirmation, or opens a confirmation panel showing the cost. PowerOfSwipe and
 * DoubleDamage mirror their active skills with a live countdown, Doom runs a fixed local countdown
 * after use, and ClanMakeItRain needs a clan.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MovementEffects;
using TMPro;

public class PerkListItemScript : MonoBehaviour
{
    public PerkID perkID;
    public tk2dSprite perkIcon;
    public tk2dUIItem perkButton;
    public tk2dSprite perkButtonSprite;
    public TextMeshPro perkTitleText;
    public TextMeshPro perkDescriptionText;
    public TextMeshPro perkButtonText;
    public TextMeshPro perkCostText;

    public PerkTabScript perkTab;
    /// <summary>
    /// Length in seconds of the countdown shown after Doom is used; this timer is kept only here
    /// and does not consult the skill models.
    /// </summary>
    private float doomDuration = 10; //for tracking perk duration

	void Awake ()
	{
        // Every subscription here has a matching removal in OnDestroy, so the singletons never
        // call into a destroyed row.
        GameController.instance.GameLoadedDelegate += GameLoadedHandler;
        PerkModel.instance.PerkCreditsChangedDelegate += PerkCreditsChangedHandler;
        ActiveSkillModel.instance.skillStatusChangedDelegate += SkillStatusChangedHandler;

        perkButton.OnClick += PerkButtonHandler;
        
        ClanModel.instance.ClanChangedDelegate += Refresh;
        
        LocalizationModel.instance.LanguageChangedDelegate += LanguageChanged;
        StageLogicController.instance.StageChangedDelegate += StageChangedHandler;
    }
    
    /// <summary>
    /// Adapter with the Clan parameter that ClanChangedDelegate expects; the clan itself is unused
    /// because Refresh reads ClanModel directly.
    /// </summary>
    void Refresh(Clan c)
    {
        Refresh();
    }
    
	void OnDestroy ()
	{
		GameController.instance.GameLoadedDelegate -= GameLoadedHandler;
        PerkModel.instance.PerkCreditsChangedDelegate -= PerkCreditsChangedHandler;
        ActiveSkillModel.instance.skillStatusChangedDelegate -= SkillStatusChangedHandler;

        perkButton.OnClick -= PerkButtonHandler;
        
        ClanModel.instance.ClanChangedDelegate -= Refresh;
        
        LocalizationModel.instance.LanguageChangedDelegate -= LanguageChanged;
        StageLogicController.instance.StageChangedDelegate -= StageChangedHandler;
	}
    
    void GameLoadedHandler()
    {
        // Applies fonts once the game has loaded and, if GameController.isGameLoaded already
        // reports true, performs the first Refresh.
        LanguageChanged(LocalizationModel.currentLanguage);
    }
    
    void LanguageChanged(Language l)
    {
        // Fonts are applied in any state, but Refresh reads perk, clan and skill models and so
        // waits until the game is loaded.
        LocalizationModel.instance.SetFont(perkTitleText);
        LocalizationModel.instance.SetFont(perkDescriptionText);
        LocalizationModel.instance.SetFont(perkButtonText);
        LocalizationModel.instance.SetFont(perkCostText);

        // need this for gamecontroller check.
        if (GameController.isGameLoaded) Refresh();
    }


	void PerkCreditsChangedHandler (PerkID perkID, int newAmount)
	{
        // Credit changes for other perks are ignored; the parameter shadows the field, hence
        // this.perkID.
        if (perkID == this.perkID)
        {
            Refresh();
        }
	}

    void SkillStatusChangedHandler(ActiveSkillID skillID, SkillStatus skillStatus)
    {
        // && binds tighter than ||, so only the matching perk and skill pairs trigger a Refresh.
        if (perkID == PerkID.PowerOfSwipe && skillID == ActiveSkillID.PowerOfSwipe || perkID == PerkID.DoubleDamage && skillID == ActiveSkillID.DoubleDamage)
        {
            Refresh();
        }
    }
    
    /// <summary>
    /// Rebuilds the whole row from the models on each call, so it can be invoked from any handler
    /// in any order.
    /// </summary>
    protected virtual void Refresh()
    {
        perkIcon.SetSprite(GHTool.GetEnumString(perkID));
        LocalizationModel.instance.SetFontAndText(perkTitleText, LocalizationModel.currentLanguage, "PERK_TITLE_" + perkID);

        string str = LocalizationModel.GetLocalizedString("PERK_DESC_" + perkID);
        // Only the two rain perks fill the {0} placeholder, with their total amount in short form.
        if(perkID == PerkID.MakeItRain)
            str = GHTool.ReplaceStringInString(str, "{0}", GHTool.ShowDoubleInShortString(PerkModel.instance.GetTotalMakeItRainAmount(), true));
        else if (perkID == PerkID.ClanMakeItRain)
            str = GHTool.ReplaceStringInString(str, "{0}", GHTool.ShowDoubleInShortString(PerkModel.instance.GetTotalClanMakeItRainAmount(), true));
        LocalizationModel.instance.SetFontAndText(perkDescriptionText, LocalizationModel.currentLanguage, str);

        int perkCredits = PerkModel.instance.GetPerkCredits(perkID);
		// Owned credits switch the row to a use state showing how many remain; with none, the row
		// shows the cost prefixed by an inline TextMeshPro sprite tag and offers to buy.
		if (perkCredits > 0)
		{
            LocalizationModel.instance.SetFontAndText(perkCostText, LocalizationModel.currentLanguage, GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("AMOUNT_LEFT"), "{0}", perkCredits.ToString()));
            LocalizationModel.instance.SetFontAndText(perkButtonText, LocalizationModel.currentLanguage, "USE");
		}
		else
		{
            LocalizationModel.instance.SetFontAndText(perkCostText, LocalizationModel.currentLanguage, "<sprite=\"textSprites\" index=0>" + PerkModel.instance.GetPerkCost(perkID));
            LocalizationModel.instance.SetFontAndText(perkButtonText, LocalizationModel.currentLanguage, "BUY");
		}
        
        // ClanMakeItRain is usable only while the player belongs to a clan.
        if (perkID == PerkID.ClanMakeItRain)
        {
            if(ClanModel.instance.myClan == null)
            {
                perkButton.enabled = false;
                perkButtonSprite.SetSprite("grayButtonBig");
            }
            else
            {
                perkButton.enabled = true;
                perkButtonSprite.SetSprite("buttonGreenBig");
            }
        }
        else if(perkID == PerkID.PowerOfSwipe || perkID == PerkID.DoubleDamage)
        {
            ActiveSkillInfo skillInfo = null;
            if (perkID == PerkID.PowerOfSwipe)
            {
                skillInfo = ActiveSkillModel.instance.GetSkillInfo(ActiveSkillID.PowerOfSwipe);
            }
            else if (perkID == PerkID.DoubleDamage)
            {
                skillInfo = ActiveSkillModel.instance.GetSkillInfo(ActiveSkillID.DoubleDamage);
            }

            // While the skill is active, the button is grayed and a countdown runs; killing by tag
            // first keeps a single timer per perk when Refresh runs repeatedly. Once the skill
            // leaves the Active state, the status event triggers another Refresh that reaches the
            // else branch, which re-enables the button and stops any leftover timer.
            if(skillInfo != null && skillInfo.status == SkillStatus.Active)
            {
                perkButton.enabled = false;
                perkButtonSprite.SetSprite("grayButtonBig");
                Timing.KillCoroutines("perk_timer_" + GHTool.GetEnumString(perkID));
                Timing.RunCoroutine(RefreshPerkTimer(skillInfo), "perk_timer_" + GHTool.GetEnumString(perkID));
            }
            else
            {
                perkButton.enabled = true;
                perkButtonSprite.SetSprite("buttonGreenBig");
                Timing.KillCoroutines("perk_timer_" + GHTool.GetEnumString(perkID));
            }
        }
    }
    
    /// <summary>
    /// The use and buy paths both end in PerkModel.UsePerk; they differ only in whether
    /// confirmation is optional and in the text shown. ResetCoolDown on the tab runs whether or not
    /// UsePerk succeeded, while the local cooldown starts only on success.
    /// </summary>
    void PerkButtonHandler()
    {
        AudioController.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        int perkCredits = PerkModel.instance.GetPerkCredits(perkID);
        if (perkCredits > 0)
        {
            if(perkTab.ShouldDisplayConfirmationPanel())
            {
                // The format fills the localized perk title and a pair of color open and close
                // tags into the PERK_USE_CONFIRMATION text.
                PanelModel.instance.CreateSmallConfirmationPanel("PERKS", 
                                                                 string.Format(LocalizationModel.GetLocalizedString("PERK_USE_CONFIRMATION"),
                                                                               LocalizationModel.GetLocalizedString("PERK_TITLE_" + GHTool.GetEnumString(perkID)), 
                                                                               "<#acff30>", "</color>"), 
                                                                 (PanelScript panelScript) => { 
                                                                        if(PerkModel.instance.UsePerk(perkID))
                                                                        {
                                                                            PerkCooldown();
                                                                        }
                                                                        perkTab.ResetCoolDown();
                                                                 },
                                                                 null, false);
            }
            else
            {
                if(PerkModel.instance.UsePerk(perkID))
                {
                    PerkCooldown();
                }
                perkTab.ResetCoolDown();
            }
        }
        else
        {
            // Without credits, confirmation is always requested; the text also carries the cost,
            // the same inline sprite tag and an empty trailing argument.
            PanelModel.instance.CreateSmallConfirmationPanel("PERKS", 
                                                             string.Format(LocalizationModel.GetLocalizedString("PERK_BUY_CONFIRMATION_DIAMOND"),
                                                                           LocalizationModel.GetLocalizedString("PERK_TITLE_" + GHTool.GetEnumString(perkID)), PerkModel.instance.GetPerkCost(perkID), 
                                                                           "<#acff30>", "</color>", "<sprite=\"textSprites\" index=0>", string.Empty), 
                                                                 (PanelScript panelScript) =>
                                                                        { 
                                                                        if(PerkModel.instance.UsePerk(perkID))
                                                                        {
                                                                            PerkCooldown();
                                                                        }
                                                                        perkTab.ResetCoolDown();
                                                                        },
                                                                 null, false);
        }
    }

    /// <summary>
    /// Only Doom has a locally timed cooldown; for other perks this does nothing, leaving their
    /// state to Refresh and the skill events.
    /// </summary>
    private void PerkCooldown()
    {
        if (perkID == PerkID.Doom)
        {
            perkButton.enabled = false;
            perkButtonSprite.SetSprite("grayButtonBig");
            Timing.KillCoroutines("perk_timer_" + GHTool.GetEnumString(perkID));
            Timing.RunCoroutine(RefreshDoomTimer(), "perk_timer_" + GHTool.GetEnumString(perkID));
        }
    }
    /// <summary>
    /// Polls every half second until the skill leaves the Active state, rewriting the button as a
    /// smaller ACTIVE line above the remaining time. Example: an activeTimer of 75 becomes a time
    /// span of one minute fifteen seconds. The loop does not re-enable the button itself.
    /// </summary>
    private IEnumerator<float> RefreshPerkTimer(ActiveSkillInfo skillInfo)
    {
        LocalizationModel.instance.SetFont(perkButtonText, LocalizationModel.currentLanguage);

        string activeString = "<size=3.2>" + LocalizationModel.GetLocalizedString("ACTIVE") + "\n";
        while (skillInfo.status == SkillStatus.Active)
        {
            perkButtonText.text = activeString + GHTool.ShowTimeSpanHoursMinutesSeconds(TimeSpan.FromSeconds(skillInfo.activeTimer));
            yield return Timing.WaitForSeconds(0.5f);
        }
    }
    /// <summary>
    /// Counts doomDuration down by each frame's deltaTime, so at 60 frames per second the 10
    /// seconds take about 600 passes. It then restores the green enabled button and calls Refresh
    /// to put back the normal texts. Because Refresh never touches Doom's button state, the
    /// re-enabling here is what ends the cooldown.
    /// </summary>
    private IEnumerator<float> RefreshDoomTimer()
    {
        LocalizationModel.instance.SetFont(perkButtonText, LocalizationModel.currentLanguage);

        float timer = doomDuration;
        string activeString = "<size=3.2>" + LocalizationModel.GetLocalizedString("ACTIVE") + "\n";
        while (timer > 0)
        {
            float timeChunk = Time.deltaTime;

            timer -= timeChunk;
            perkButtonText.text = activeString + GHTool.ShowTimeSpanHoursMinutesSeconds(TimeSpan.FromSeconds(timer));
            yield return timeChunk;
        }
        perkButton.enabled = true;
        perkButtonSprite.SetSprite("buttonGreenBig");
        Timing.KillCoroutines("perk_timer_" + GHTool.GetEnumString(perkID));
        Refresh();
    }

    /// <summary>
    /// Stage changes simply re-run Refresh; the stage type itself is unused.
    /// </summary>
    void StageChangedHandler(StageType stageType)
    {
        Refresh();
    }

}
