/*
 * Fills one fundraising row with its rank, the player's name and the contribution, which
 * GHTool.ShowDoubleInShortString shortens.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanFundraisingListItem : MonoBehaviour 
{
	public Text numberText;
    public Text nameText;
    public Text contributionText;
    
    public void InitializeListItem(int rank, string name, int contribution)
    {
        this.numberText.text = rank.ToString();
        this.nameText.text = name;
        this.contributionText.text = GHTool.ShowDoubleInShortString(contribution, true);
    }
}
