/*
 * Holds a required keeper rank and a list of trade item objects, with no logic.
 */
using UnityEngine;
using System.Collections.Generic;

public class TradeInventory : MonoBehaviour
{
    public EKeeperRank RequiredRank;    
    public List<GameObject> TradeItems;    
}
