/*
 * Data for one shop item: ID, Priority, SKU and Name.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour
{
    public int ID;
    public int Priority;
    public string SKU;
    public string Name;
}
