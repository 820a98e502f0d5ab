/*
 * Drives a spawned enemy. Initialize places it on the sphere from EnemyData and enables its
 * trigger. Update then moves it one step in its direction each frame unless it is stunned, and
 * Stun pauses it for _stunTime with matching animator triggers. Kill removes it from
 * EnemyController and destroys it, but an enemy with _requireStunToKill ignores Kill unless
 * stunned.
 */
using System.Collections;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public float Damage;
    
    public SphereMovement _movement;
    public float _stunTime;
    public bool _requireStunToKill;
    
    private Direction direction;
    public Character _character;
    public bool Stunned { get; private set; }
    public GameObject Trigger;

    public void Initialize(EnemyData data)
    {
        _movement.Position = data.StartPosition;
        _movement.Inside = data.Inside;
        direction = data.MoveDirection;
        _movement.ForceUpdate();
        Trigger.SetActive(true);
    }

    public void Stun()
    {
        // A stun while already stunned is ignored, so the timer is neither restarted nor stacked.
        if (Stunned)
        {
            return;
        }
        _character.Animator.SetTrigger("Stun");
        Stunned = true;
        StartCoroutine(StunnedCoroutine());
    }

    public void Kill()
    {
        if (_requireStunToKill && !Stunned)
        {
            return;
        }
        // Removal from the controller's list keeps NoEnemies in step with destroyed enemies.
        Singleton<EnemyController>.Instance.KillEnemy(this);
        Destroy(gameObject);
    }

    private IEnumerator StunnedCoroutine()
    {
        // Stunned stays true for the whole wait, and Update skips movement during that time.
        yield return new WaitForSeconds(_stunTime);
        _character.Animator.SetTrigger("GetUp");
        Stunned = false;
    }

    private void Update()
    {
        if (Stunned)
        {
            return;
        }

        _movement.Move(direction);
    }
}
