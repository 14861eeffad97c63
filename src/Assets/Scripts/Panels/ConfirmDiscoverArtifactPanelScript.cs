/*
 * Confirmation panel for discovering an artifact. It shows the next artifact's cost, rounded up
 * and shortened, in two texts and buys the artifact when the button is tapped. It closes itself
 * only when an artifact unlock is reported, not when the button is tapped, so it stays open if the
 * purchase does not unlock anything.
 */
using TMPro;
using System;

public class ConfirmDiscoverArtifactPanelScript : PanelScript
{
  public tk2dUIItem discoverButton;
  public TextMeshPro discoverPriceText, spendRelicsText;

  public void Start()
  {
    discoverButton.OnClick += DiscoverButtonHandler;
    ArtifactModel.instance.artifactUnlockedDelegate += ClosePanel;

    string spendText = GHTool.ShowDoubleInShortString(Math.Ceiling(ArtifactModel.instance.nextArtifactCost), true);

    // Set the remaining relics spent message
    LocalizationModel.instance.SetFont(discoverPriceText, LocalizationModel.currentLanguage);
    LocalizationModel.instance.SetFont(spendRelicsText, LocalizationModel.currentLanguage);
    discoverPriceText.text = spendText + "<sprite=\"textSprites\" index=3>";
    // The localized message gets the same cost, coloured and followed by the relic sprite.
    spendRelicsText.text = GHTool.Format(LocalizationModel.GetLocalizedString("CONFIRM_SPEND_RELICS"), "<color=#52B8F0FF>" + spendText + "</color><sprite=\"textSprites\" index=3>");
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();

    discoverButton.OnClick -= DiscoverButtonHandler;
    ArtifactModel.instance.artifactUnlockedDelegate -= ClosePanel;
  }

  public void DiscoverButtonHandler()
  {
    AudioController.instance.PlaySound(SoundEnum.TapButton1);
    ArtifactModel.instance.BuyArtifact(null, null);
  }

  private void ClosePanel(ArtifactInfo notUsed)
  {
    DestroyPanel();
  }
}
