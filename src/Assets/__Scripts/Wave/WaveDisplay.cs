/*
 * Shows the current stage's kill count as kills/total and animates it upward as monsters die.
 * Awake hooks monster deaths to the animated Refresh. It hooks stage changes to Refresh2, which
 * sets the font for the stage's background theme and writes the count at once. previousKillCount
 * carries the last animated value from one animation to the next.
 */
using UnityEngine;
using System.Collections;

public class WaveDisplay : Singleton<WaveDisplay> {
    public tk2dTextMesh waveText;

    private int previousKillCount;

    private void Awake() {
        Singleton<StageLogicController>.instance.MonsterDeathDelegate += (MonsterInfo monster) => {
            Refresh();
        };
        Singleton<StageLogicController>.instance.StageChangedDelegate += (StageType stageType) => {
            Refresh2();
        };

        float scale = GHTool.ConvertBaseOnAspect(1f, 0.8f);
        transform.localScale = new Vector3(scale, scale, scale);
    }

    void Start() {
        previousKillCount = Singleton<StageLogicController>.instance.enemyKillCount;
    }

    public void EnableDisplay() {
        Refresh();
        gameObject.SetActive(true);
    }

    public void DisableDisplay() {
        gameObject.SetActive(false);
    }

    public void Refresh() {
        // Inactive objects cannot start coroutines, so a hidden display skips the update.
        if (gameObject.activeInHierarchy) {
            StartCoroutine(RefreshAnimation());
        }
    }

    private IEnumerator RefreshAnimation() {
        // Once the last shown count has reached the monster total, counting restarts at 0. For
        // example, with 10 shown and a new total of 1, it starts from 0 instead of 10.
        int currMonsterCount = (previousKillCount >= Singleton<StageLogicController>.instance.GetMonsterCount()) ? 0 : previousKillCount; //  this deals with boss monster count descreasing
        int finalMonsterCount = Singleton<StageLogicController>.instance.enemyKillCount;

        // Counts up one step every 0.05 s: going from 3 to 6 shows 3, 4 and 5, then 6. When there
        // is nothing to count up, the loop is skipped and the final value is written directly.
        while (currMonsterCount < finalMonsterCount) {
            waveText.text = currMonsterCount + "/" + Singleton<StageLogicController>.instance.GetMonsterCount();
            currMonsterCount++;
            yield return new WaitForSeconds(0.05f);
        }

        waveText.text = finalMonsterCount + "/" + Singleton<StageLogicController>.instance.GetMonsterCount();
        // Stored so the next death animates from this value.
        previousKillCount = finalMonsterCount;
    }

    public void Refresh2() {
        // The font follows the background theme for the current stage, and the count is written
        // without animation.
        BackgroundType bgType = Singleton<BackgroundModel>.instance.GetBackgroundThemeByLevel((int)Singleton<StageLogicController>.instance.currentStage, CharacterType.SwordMaster);
        tk2dFontData font = BackgroundModel.GetFontForBackground(bgType);
        waveText.font = font;
        waveText.text = Singleton<StageLogicController>.instance.enemyKillCount + "/" + Singleton<StageLogicController>.instance.GetMonsterCount();
    }
}
