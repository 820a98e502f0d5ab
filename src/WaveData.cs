/*
 * Asset describing one wave: its duration, its enemies, two choice texts, and node ids for
 * cutscenes and riddles. GetCutsceneId returns the node of the first cutscene entry for a
 * character. GetRiddleId returns the node of the first riddle entry matching the current pair of
 * player characters.
 */
using System.Linq;
using UnityEngine;


[CreateAssetMenu(menuName = "Jam/Wave")]
public class WaveData : ScriptableObject
{
    [SerializeField] private float _duration;
    [SerializeField] private WaveEnemyData[] _enemies;
    [SerializeField] private CutsceneData[] _cutscenes;
    [SerializeField] private CutsceneRiddleData[] _riddles;

    [SerializeField] public string option1;
    [SerializeField] public string option2;

    public float Duration => _duration;
    public WaveEnemyData[] Enemies => _enemies;

    public string GetCutsceneId(CharacterType character)
    {
        return _cutscenes.FirstOrDefault(a => a.CharacterType == character).NodeId;
    }
    
    public string GetRiddleId()
    {
        // Matching ignores order: an entry (A, B) matches both Player1 = A with Player2 = B and
        // the swapped pair.
        var data = _riddles.FirstOrDefault(a => 
            (a.CharacterType1 == Character.Player1 && a.CharacterType2 == Character.Player2) || 
            (a.CharacterType1 == Character.Player2 && a.CharacterType2 == Character.Player1));
        
        return data.NodeId;
    }
}
