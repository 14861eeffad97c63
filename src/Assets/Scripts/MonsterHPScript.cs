/*
 * Keeps the monster health bar and its labels in step with the current monster. Awake subscribes
 * to the game-load, damage, spawn and language events, and OnDestroy unsubscribes the same four.
 * Each spawn and each damage event redraws the bar from the HP held in MonsterModel, so the
 * handlers never use the event arguments themselves.
 */
using UnityEngine;

public class MonsterHPScript : Singleton<MonsterHPScript> {
	public tk2dSlicedSprite barBGSprite;
    public tk2dSlicedSprite fillSprite;
    public TMPro.TextMeshPro   monsterNameText;
    public TMPro.TextMeshPro   monsterHPText;

    private float BAR_PIXEL_WIDTH;
    private float BAR_PIXEL_HEIGHT;

	void Awake() {
        GameController.instance.GameLoadedDelegate += GameLoadedHandler;
        StageLogicController.instance.DamageDealtToMonsterDelegate += DamageDealtToMonsterHandler;
        StageLogicController.instance.MonsterSpawnDelegate += MonsterSpawnHandler;
        LocalizationModel.instance.LanguageChangedDelegate += LanguageChanged;
        // The full bar size is read once here, before any redraw shrinks fillSprite. The width
        // comes from the background, so the untouched fill matches it.
        this.BAR_PIXEL_WIDTH = this.barBGSprite.dimensions.x;
        this.BAR_PIXEL_HEIGHT = this.fillSprite.dimensions.y;
	}

    void Start() {
        LanguageChanged(LocalizationModel.currentLanguage);
    }
	
	void OnDestroy() {
		LocalizationModel.instance.LanguageChangedDelegate -= LanguageChanged;
        StageLogicController.instance.DamageDealtToMonsterDelegate -= DamageDealtToMonsterHandler;
        GameController.instance.GameLoadedDelegate -= GameLoadedHandler;
        StageLogicController.instance.MonsterSpawnDelegate -= MonsterSpawnHandler;
	}

    private void GameLoadedHandler() {
        float newXScale = GHTool.ConvertBaseOnAspect(1f, 0.8f);
        transform.localScale = new Vector3(newXScale, newXScale, newXScale);

        float newY = GHTool.ConvertBaseOnAspect(transform.localPosition.y, -1.63f);
        transform.localPosition = new Vector3(transform.localPosition.x, newY, transform.localPosition.z);
    }

    private void MonsterSpawnHandler(MonsterInfo monsterInfo) {
        monsterNameText.text = MonsterModel.instance.GetMonsterCurrentName();
        // Calls the damage handler with zero damage only to redraw the bar at full HP for the new
        // monster.
        DamageDealtToMonsterHandler(0, DamageType.Tap);
    }

    void DamageDealtToMonsterHandler(double damage, DamageType damageType) {
        // Ceiling keeps a sliver of HP visible: 0.3 HP left shows as 1 HP, not 0.
        double monsterCurHP = System.Math.Ceiling(MonsterModel.instance.GetMonsterCurrentHP());
        double monsterTotalHP = MonsterModel.instance.GetMonsterTotalHP();
        if(monsterCurHP <= 0) { monsterCurHP = 0; }
       	
		// Example: 50 of 200 HP gives a factor of 0.25, so the fill is a quarter of the cached
		// width.
		float newWidthFactor = (float)(monsterCurHP / monsterTotalHP);
        fillSprite.dimensions = new Vector2(this.BAR_PIXEL_WIDTH * newWidthFactor, this.BAR_PIXEL_HEIGHT);

		monsterHPText.text = GHTool.ShowDoubleInShortString(monsterCurHP, false) + " HP";
    }

    private void LanguageChanged(Language l) {
        // Start also calls this handler, so before the game has loaded the first language pass
        // changes nothing.
        if(GameController.isGameLoaded) {
            LocalizationModel.instance.SetFont(this.monsterNameText);
            monsterNameText.text = MonsterModel.instance.GetMonsterCurrentName();
        }
    }
}
