/*
 * Runs the story flow. Intro plays a shared cutscene, then each player's intro picked by the
 * character types chosen at selection, and then starts the waves. Each wave spawns its enemies as
 * its duration passes, waits for the field to clear, plays two character cutscenes and a riddle,
 * and opens a choice. After the choice, both players are repaired and the next wave or the boss
 * begins. Each dialogue step waits on DialogueComplete and clears it right after, and movement is
 * disabled while dialogue plays.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Yarn.Unity;

public class WaveController : MonoBehaviour
{
	/// <summary>
	/// OnDialogueComplete sets this flag, and every wait clears it, so one completion releases
	/// exactly one wait.
	/// </summary>
	[HideInInspector]
	public bool DialogueComplete;
	/// <summary>
	/// Public flag the choice step waits on; this class only clears it.
	/// </summary>
	[HideInInspector]
	public bool ChoiceComplete;
	public WaveData[] Waves;
	public DialogueRunner DialogueRunner;
	public CameraZoom CameraZoom;
	public LineAdvancer LineAdvancer1;
	public LineAdvancer LineAdvancer2;
	public ChoiceController ChoiceController;
	public SphereMovement Move1;
	public SphereMovement Move2;
	/// <summary>
	/// Index of the next wave, advanced at the end of each WaveProgress.
	/// </summary>
	private int waveIndex;
	
	[SerializeField]
	private CutsceneData[] _introCutscenes;

	public string introCutscene;
	public string outroCutscene;
	
	public UniversalValueChanger Dimmer;
	public SphereBoss Boss;
	public PlayerLife Playerlife1;
	public PlayerLife Playerlife2;
	public UnityEvent OnBossStarted;
	public UnityEvent OnIntroEnded;
	
	public void Intro()
	{
		StartCoroutine(Introing());
	}

	public void StartBoss()
	{
		Singleton<MusicController>.Instance.Play(MusicType.Boss);
		Move1.AllowSwap = true;
		Move2.AllowSwap = true;
		OnBossStarted?.Invoke();
		Boss.ActivateBoss();
	}
	
	private IEnumerator Introing()
	{
		Move1.AllowControl = false;
		Move2.AllowControl = false;
		DialogueRunner.StartDialogue(introCutscene);
		LineAdvancer1.enabled = true;
		LineAdvancer2.enabled = true;
		yield return null;
		
		yield return new WaitUntil(() => DialogueComplete);
		DialogueComplete = false;
		Dimmer.Lerp3S(0);
		yield return new WaitForSeconds(2);
		// Matches on the character type that the player-one selector stored on confirmation.
		DialogueRunner.StartDialogue(_introCutscenes.FirstOrDefault(a => a.CharacterType == Character.Player1).NodeId);
		CameraZoom.FocusPlayer1();
		// Only the advancer of the player whose cutscene is playing stays enabled.
		LineAdvancer2.enabled = false;
		yield return null;
		yield return new WaitUntil(() => DialogueComplete);
		DialogueComplete = false;
		DialogueRunner.StartDialogue(_introCutscenes.FirstOrDefault(a => a.CharacterType == Character.Player2).NodeId);
		CameraZoom.FocusPlayer2();
		LineAdvancer1.enabled = false;
		LineAdvancer2.enabled = true;
		yield return null;
		yield return new WaitUntil(() => DialogueComplete);
		DialogueComplete = false;
		CameraZoom.FocusCenter();
		
		LineAdvancer1.enabled = false;
		LineAdvancer2.enabled = false;
		
		Move1.AllowControl = true;
		Move2.AllowControl = true;
		OnIntroEnded?.Invoke();
		StartWave();
	}

	public void StartWave()
	{
		StartCoroutine(WaveProgress(Waves[waveIndex]));
	}
	
	public void OnDialogueComplete()
	{
		DialogueComplete = true;
	}

	private IEnumerator WaveProgress(WaveData wave)
	{
		Singleton<MusicController>.Instance.Play(MusicType.Fight);
		// Sorting by ProgressToSpawn lets a single forward index track which enemies are still
		// due.
		var enemies = wave.Enemies.OrderBy(a => a.ProgressToSpawn).ToArray();
		int enemyIndex = 0;
		// i adds up frame time, so progress runs from 0 up to just under 1. With Duration 60, at i
		// = 30 every remaining enemy with ProgressToSpawn at or below 0.5 spawns in that frame. An
		// entry at 1 or above never spawns.
		for (float i=0;i<wave.Duration;i+=Time.deltaTime)
		{
			if (enemyIndex < enemies.Length)
			{
				var progress = i / wave.Duration;
				// Several enemies can spawn in one frame. The break stops the index from running
				// past the array.
				while (enemies[enemyIndex].ProgressToSpawn <= progress)
				{
					Singleton<EnemyController>.Instance.SpawnEnemy(enemies[enemyIndex].EnemyType, enemies[enemyIndex].Enemy);
					enemyIndex++;
					if (enemyIndex >= enemies.Length)
						break;
				}
			}
			yield return null;
		}
		// After the timer ends, the wave waits for the controller to report no enemies.
		yield return new WaitUntil(() => Singleton<EnemyController>.Instance.NoEnemies);
		
		Singleton<MusicController>.Instance.Play(MusicType.Dialogue);
		Move1.AllowControl = false;
		Move2.AllowControl = false;
		DialogueRunner.StartDialogue(wave.GetCutsceneId(Character.Player1));
		CameraZoom.FocusPlayer1();
		LineAdvancer1.enabled = true;
		yield return null;
		yield return new WaitUntil(() => DialogueComplete);
		DialogueComplete = false;
		DialogueRunner.StartDialogue(wave.GetCutsceneId(Character.Player2));
		CameraZoom.FocusPlayer2();
		LineAdvancer1.enabled = false;
		LineAdvancer2.enabled = true;
		yield return null;
		yield return new WaitUntil(() => DialogueComplete);
		DialogueComplete = false;
		DialogueRunner.StartDialogue(wave.GetRiddleId());
		CameraZoom.FocusCenter();
		LineAdvancer1.enabled = true;
		yield return null;
		yield return new WaitUntil(() => DialogueComplete);
		DialogueComplete = false;
		LineAdvancer1.enabled = false;
		LineAdvancer2.enabled = false;
		// Control returns before the choice opens, so players can move while choosing.
		Move1.AllowControl = true;
		Move2.AllowControl = true;
		ChoiceController.Open(wave.option1, wave.option2);
		yield return new WaitUntil(() => ChoiceComplete);
		ChoiceComplete = false;
		Playerlife1.Repair();
		Playerlife2.Repair();
		waveIndex++;
		// After the last wave, the boss fight starts instead of another wave.
		if (waveIndex >= Waves.Length)
		{
			StartBoss();
		}
		else
		{
			StartWave();
		}
	}
}
