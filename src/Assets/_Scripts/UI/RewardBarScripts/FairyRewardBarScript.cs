/*
 * Holds the icon sprite and the reward text that ShowRewardBar fills in for each bar.
 */
using UnityEngine;
using TMPro;

public class FairyRewardBarScript : MonoBehaviour
{
    public tk2dSprite iconSprite;
    public TextMeshPro rewardText;
}
