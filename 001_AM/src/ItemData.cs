/*
 * Pairs an item ID with a count, serializable for saving.
 */
using DIFF;
using ITEM;
using UnityEngine;

[System.Serializable]
public class ItemData
{
    public EITEMID eITEMID;
    
    public int Number; 
}
