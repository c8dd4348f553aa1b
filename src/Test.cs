/*
 * Builds a two-element HttpBattle array whose slots both reference the same instance, so a change
 * made through one slot also appears in the other.
 */
using UnityEngine;

public class Test : MonoBehaviour
{

   void Start()
    {
        var battles = new HttpBattle[2];
        var battle = new HttpBattle()
        {
            characterId = "56b391f933189a9812f8d3c9",
            kills = 0,
            deaths = 0,
            exp = 0,
            credits = 0,
            win = false
        };

        battles[0] = battle;
        battles[1] = battle;
    }
}
