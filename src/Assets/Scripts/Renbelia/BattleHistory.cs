/*
 * Plain record of a battle's unlocked flag and best score, both set by the constructor.
 */
using UnityEngine;

public class BattleHistory
{
    public bool unlocked;
    public int bestScore;

    public BattleHistory(bool unlocked, int bestScore)
    {
        this.unlocked = unlocked;
        this.bestScore = bestScore;
    }
}
