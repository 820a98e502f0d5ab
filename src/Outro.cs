/*
 * On start, runs the outro wave's riddle dialogue on the assigned runner.
 */
using UnityEngine;
using Yarn.Unity;

public class Outro : MonoBehaviour
{
    public DialogueRunner runner;
    public WaveData outroWave;

    void Start()
    {
        runner.StartDialogue(outroWave.GetRiddleId());
    }
}
