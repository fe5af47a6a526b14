using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Round
{
    public string round; // title
    public List<Level.MonsterStates> monsterParam; // on le renomme round
}
