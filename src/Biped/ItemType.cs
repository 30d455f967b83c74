using UnityEngine;

namespace Biped
{
    public enum ItemType
    {
        /// <summary>
        /// Item_Type_Num (5) counts None as well, so the real item types are 1 to 4.
        /// </summary>
        Item_Type_None,                     // 0: None type
        Item_Type_Star,                     // 1: Star
        Item_Type_Moon,                     // 2: Moon
        Item_Type_Note,                     // 3: Note
        Item_Type_Coin,                     // 4: Coin
        Item_Type_Num,                      // 5: Item Total Number
    }
}
