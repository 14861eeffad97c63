/*
 * Tags a pooled diamond with the transaction type credited on collection.
 */
using UnityEngine;

public class DiamondType : MonoBehaviour {

    public DiamondTransactionType diamondTransactionType;

}
