/*
 * Tournament play. Activation resumes the current stage without resetting progress and registers
 * one bonus chosen by tournament type under a fixed ID, which deactivation removes. Stage
 * advancement is gated on the score reported to the server. At every fifth stage, if the player is
 * tournamentOfflineStageCap or more stages ahead of that score, advancing waits on a blocking
 * progress update. If that update fails, the player stays on the stage and a reconnect button
 * appears.
 */
using UnityEngine;

public class TournamentStageLogic : StageLogic
{
	/// <summary>
	/// A single ID lets Deactivate remove exactly the bonus added in Activate.
	/// </summary>
	private const string BONUS_ID = "TOURNAMENT_BONUS"; 
	/// <summary>
	/// Stage at which the last blocking update failed; it starts at 0.
	/// </summary>
	private int lastStageBlocked = 0;

    public override void Activate()
    {
        // base.Activate is not called; while the tournament is active it would switch to
        // Tournament logic again.
        SetStage(currentStage, false);

        TournamentType tourType = TournamentModel.instance.currentTournament.tournamentType;
        // A tournament type not listed here adds no bonus.
        if (tourType == TournamentType.Helper)
            BonusModel.instance.ModifyBonus(BonusType.AllHelperDamage, ServerVarsModel.tournamentBonusHelper, BONUS_ID );
        else if (tourType == TournamentType.MeleeHelper)
            BonusModel.instance.ModifyBonus(BonusType.MeleeHelperDamage, ServerVarsModel.tournamentBonusMeleeHelper, BONUS_ID );
        else if (tourType == TournamentType.RangeHelper)
            BonusModel.instance.ModifyBonus(BonusType.RangedHelperDamage, ServerVarsModel.tournamentBonusRangeHelper, BONUS_ID );
        else if (tourType == TournamentType.SpellHelper)
            BonusModel.instance.ModifyBonus(BonusType.SpellHelperDamage, ServerVarsModel.tournamentBonusSpellHelper, BONUS_ID );
        else if (tourType == TournamentType.TapDamage)
            BonusModel.instance.ModifyBonus(BonusType.TapDamage, ServerVarsModel.tournamentBonusTapDamage, BONUS_ID );
        else if (tourType == TournamentType.ManaRegen)
            BonusModel.instance.ModifyBonus(BonusType.ManaRegen, ServerVarsModel.tournamentBonusManaRegen, BONUS_ID );
        else if (tourType == TournamentType.ManaPool)
            BonusModel.instance.ModifyBonus(BonusType.ManaPoolCap, ServerVarsModel.tournamentBonusManaPool, BONUS_ID );
        else if (tourType == TournamentType.DoubleFairy)
            BonusModel.instance.ModifyBonus(BonusType.DoubleFairyChance, ServerVarsModel.tournamentBonusDoubleFairy, BONUS_ID );
        else if (tourType == TournamentType.CritChance)
            BonusModel.instance.ModifyBonus(BonusType.CritChance, ServerVarsModel.tournamentBonusCritChance, BONUS_ID );
    }

	public override void Deactivate()
	{
		base.Deactivate ();

		BonusModel.instance.RemoveBonus (BONUS_ID);
		HUD.instance.HideReconnectButton ();
	}

	public override void AdvanceStage()
	{
		// we must go verify through with either the server or the client
		if (lastStageBlocked > TournamentModel.instance.GetReportedScore())
		{
			// While the reported score is below the failed stage, the player stays there on fresh
			// monsters. For example, blocked at 40 with a reported score of 35 means no
			// advancement until 40 is reported.
			SpawnMonster ();
			return;
		}

		bool blocked = false;
		if (currentStage % 5 == 0)
		{
			// At stage 45, with a reported score of 30 and a cap of 15, the gap of 15 blocks.
			// Stage 44 is never blocked.
			if ((currentStage - TournamentModel.instance.GetReportedScore()) >= ServerVarsModel.tournamentOfflineStageCap)
			{
				blocked = true;
			}
		}

		if (blocked)
		{
			int blockerID = ScreenBlocker.Add(30, true);
			// On success the screen blocker is removed and the stage advances. On failure the
			// stage is remembered for the check above, a monster respawns, and reconnect and an
			// alert are shown.
			TournamentModel.instance.UpdateProgress(true, false, () =>
			{
				ScreenBlocker.Remove(blockerID);
				base.AdvanceStage();
			}, () =>
			{
				ScreenBlocker.Remove(blockerID);
				lastStageBlocked = currentStage;
				SpawnMonster ();
				HUD.instance.ShowReconnectButton();
				PanelModel.instance.CreateAlertPanel("ERROR", "INTERNET_REQUIRED");
			});
		}
		else
		{
			// An unblocked stage advances first and reports progress afterwards, without
			// callbacks.
			base.AdvanceStage();
			TournamentModel.instance.UpdateProgress(false, false, null, null);
		}
	}
}
