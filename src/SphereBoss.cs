/*
 * Runs a boss fight as two coroutines started by ActivateBoss. One cycles shuffled attack groups
 * for the current difficulty and opens a damage window after every second attack. The other spawns
 * an enemy after a random delay whenever the field is empty. During a window, a dash that lands
 * close enough to a random spot on the sphere deals damage that grows with the dash's starting
 * height. Damage lowers HP, moves the bar, raises the difficulty at thresholds, and at zero clears
 * _activated, which ends both loops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SphereBoss : MonoBehaviour
{
	public BossAttackData[] BossAttacks;
	public float HP = 1000f;
	
	private bool _activated;
	private Difficulty CurrentDifficulty;
	private BossAttackData[] CurrentAttacks;

	/// <summary>
	/// Per-difficulty ranges in seconds, with x as the minimum and y as the maximum, for the pause
	/// after an attack that is not followed by a damage window.
	/// </summary>
	[MinMaxSlider(0, 10)] 
	public Vector2 _easyDelayRandom;
	[MinMaxSlider(0, 10)]
	public Vector2 _mediumDelayRandom;
	[MinMaxSlider(0, 10)] 
	public Vector2 _hardDelayRandom;
	
	/// <summary>
	/// Per-difficulty ranges in seconds for how long the enemy loop waits before each check of the
	/// field.
	/// </summary>
	[MinMaxSlider(0, 10)] 
	public Vector2 _easyEnemyRandom;
	[MinMaxSlider(0, 10)]
	public Vector2 _mediumEnemyRandom;
	[MinMaxSlider(0, 10)] 
	public Vector2 _hardEnemyRandom;
	public float AttackFrameTime;
	public UnityEvent OnBeginAttackFrame;
	public UnityEvent OnCloseAttackFrame;

	public UnityEvent OnBegin;
	public UnityEvent OnKilled;

	public Image HpImage;

	/// <summary>
	/// Angle in degrees of the current damage spot, in the same units as SphereMovement.Position.
	/// </summary>
	private float AttackPosition;
	/// <summary>
	/// Compared with the dot product of two unit vectors. A value of 0.9 accepts dashes within
	/// about 25.8 degrees of the spot.
	/// </summary>
	public float RadiusAllowedInDot = .9f;
	public float BaseDamage;
	public float HeightDamageMultiplier;

	public Material sphereMaterial;
	public void ActivateBoss()
	{
		_activated = true;
		StartCoroutine(BossFlow());
		StartCoroutine(BossEnemiesFlow());
		HpImage.fillAmount = 1;
		OnBegin?.Invoke();
	}
	
	private IEnumerator BossEnemiesFlow()
	{
		while (_activated)
		{
			// Any difficulty outside the three cases waits 1 second.
			var randomDelay = CurrentDifficulty switch
			{
				Difficulty.Easy => UnityEngine.Random.Range(_easyEnemyRandom.x, _easyEnemyRandom.y),
				Difficulty.Medium => UnityEngine.Random.Range(_mediumEnemyRandom.x, _mediumEnemyRandom.y),
				Difficulty.Hard => UnityEngine.Random.Range(_hardEnemyRandom.x, _hardEnemyRandom.y),
				_ => 1f
			};
			yield return new WaitForSeconds(randomDelay);
			// A spawn happens only when the controller reports no enemies. Easy spawns a simple
			// enemy, and the other difficulties spawn an armored one.
			if (Singleton<EnemyController>.Instance.NoEnemies)
			{
				if (CurrentDifficulty == Difficulty.Easy)
					Singleton<EnemyController>.Instance.SpawnRandomSimple();
				else
					Singleton<EnemyController>.Instance.SpawnRandomArmored();
			}
		}
	}
	private IEnumerator BossFlow()
	{
		yield return new WaitForSeconds(3);
		// Sorting on random keys shuffles the Easy attack groups, which the loop then walks in
		// order.
		CurrentAttacks = BossAttacks.Where(a => a.Difficulty == Difficulty.Easy).OrderBy(_ => UnityEngine.Random.Range(0, 100)).ToArray();
		int attackCount = 0;
		int attackIndex = 0;
		while (_activated)
		{
			var attack = CurrentAttacks[attackIndex];
			// Every attack in the group is prepared with the group's Time and Speed, and all of
			// them are deactivated together once Duration has passed.
			attack.Attacks.Loop(a => a.Prepare(attack.Time, attack.Speed));
			yield return new WaitForSeconds(attack.Duration);
			attack.Attacks.Loop(a => a.Deactivate());
			attackCount++;
			// After every second attack, the loop waits 1 s, runs the damage window, and waits
			// another 1 s. The random delay is used only between the two attacks of a pair.
			if (attackCount >= 2)
			{
				yield return new WaitForSeconds(1);
				yield return AttackFrame();
				attackCount = 0;
				yield return new WaitForSeconds(1);
			}
			else
			{
				var randomDelay = CurrentDifficulty switch
				{
					Difficulty.Easy => UnityEngine.Random.Range(_easyDelayRandom.x, _easyDelayRandom.y),
					Difficulty.Medium => UnityEngine.Random.Range(_mediumDelayRandom.x, _mediumDelayRandom.y),
					Difficulty.Hard => UnityEngine.Random.Range(_hardDelayRandom.x, _hardDelayRandom.y),
					_ => 1f
				};
				yield return new WaitForSeconds(randomDelay);
			}

			attackIndex++;
			// Once the list is used up, it is reshuffled and the walk restarts from 0.
			if (attackIndex >= CurrentAttacks.Length)
			{
				CurrentAttacks = CurrentAttacks.OrderBy(_ => UnityEngine.Random.Range(0, 100)).ToArray();
				attackIndex = 0;
			}
		}
	}

	private IEnumerator AttackFrame()
	{
		// The random angle is also sent to the material, so the spot can be shown. Dashes count
		// only while the listener is registered, which lasts AttackFrameTime seconds.
		AttackPosition = UnityEngine.Random.Range(0, 360f);
		sphereMaterial.SetFloat("_DamageSpotPos", AttackPosition);
		OnBeginAttackFrame?.Invoke();
		EventBus<DashEventType, DashEventData>.AddListener(DashEventType.Dash, OnDash);
		yield return new WaitForSeconds(AttackFrameTime);
		OnCloseAttackFrame?.Invoke();
		EventBus<DashEventType, DashEventData>.RemoveListener(DashEventType.Dash, OnDash);
	}

	private void OnDash(DashEventData data)
	{
		var positionInWorld =   SphereMovement.PositionToVector(AttackPosition);
		var dashPositionInWorld =  SphereMovement.PositionToVector(data.Position);
		// With the spot at 0 degrees, a dash landing at 20 degrees gives a dot of about 0.94 and
		// hits, while one at 30 degrees gives about 0.87 and misses. Damage adds Height, the
		// height at which the dash began, times the multiplier.
		if (Vector3.Dot(positionInWorld, dashPositionInWorld) >= RadiusAllowedInDot)
		{
			Damage(BaseDamage + data.Height * HeightDamageMultiplier);
		}
	}
	
	public void Damage(float damage)
	{
		HP-=damage;
		// The bar always divides by 1000, whatever HP was set to in the inspector.
		HpImage.fillAmount = HP / 1000f;
		
		// Both checks run in order on the same hit. Dropping from 800 to 300 in one hit sets
		// Medium and then, right after, Hard.
		if (CurrentDifficulty == Difficulty.Easy && HP < 750)
		{
			CurrentDifficulty = Difficulty.Medium;
			CurrentAttacks = BossAttacks.Where(a => a.Difficulty == Difficulty.Medium).OrderBy(_ => UnityEngine.Random.Range(0, 100)).ToArray();
		}
		if (CurrentDifficulty == Difficulty.Medium && HP < 330)
		{
			CurrentDifficulty = Difficulty.Hard;
			CurrentAttacks = BossAttacks.Where(a => a.Difficulty == Difficulty.Hard).OrderBy(_ => UnityEngine.Random.Range(0, 100)).ToArray();
		}
		// Only the first hit to reach zero kills; later dashes in the same window find it inactive.
		if (HP <= 0 && _activated)
		{
			Die();
		}
	}

	/// <summary>
	/// Clearing _activated lets both coroutines leave their loops at their next check. Every attack
	/// in every group is deactivated, not just the current group.
	/// </summary>
	public void Die()
	{
		_activated = false;
		BossAttacks.Loop(a => a.Attacks.Loop(x => x.Deactivate()));
		OnKilled?.Invoke();
	}
	
	/// <summary>
	/// Inspector button that applies 100 damage.
	/// </summary>
	[Button]
	public void Damage100() => Damage(100);
}
