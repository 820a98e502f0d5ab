/*
 * Tracks a player's life from 100, shows it as an Image fill and loads the GameOver scene when it
 * reaches zero or below. Hits from enemies or a boss attack arrive through the trigger and deal
 * damage, then give three seconds of invulnerability during which further trigger hits are
 * ignored. DamageInside and DamageOutside apply damage only when the player is on the matching
 * side of the sphere, and Repair restores full life.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerLife : MonoBehaviour
{
    public Image _lifeImage;

    public SphereMovement SphereMovement;
    public SoundPlayer DamageSound;

    private float life = 100f;
    
    public bool Invulnerability { get; private set; }

    private void OnTriggerEnter(Collider other)
    {
        OnEnemyEnter(other);
    }

    public void OnEnemyEnter(Collider other)
    {
        if (Invulnerability)
        {
            return;
        }
        
        var enemy = other.GetComponentInParent<Enemy>();
        // A missing or stunned enemy deals no damage, but the collider may still belong to a boss
        // attack, which costs a fixed 5.
        if (enemy == null || enemy.Stunned)
        {
            if (other.GetComponentInParent<SphereBossAttack>())
            {
                Damage(5);
                MakeInvulnerable(3f);
            }
            
            return;
        }
        Damage(enemy.Damage);
        MakeInvulnerable(3f);
    }

    private void Damage(float value)
    {
        life -= value;
        // The fill is life as a fraction of 100; for example, 65 life gives 0.65.
        _lifeImage.fillAmount = life/100;
        DamageSound?.Play();

        if (life <= 0f)
        {
            SceneManager.LoadScene("GameOver");
        }
    }

    public void Repair()
    {
        life = 100f;
        _lifeImage.fillAmount = life / 100;
    }

    public void DamageInside(float damage)
    {
        if (SphereMovement.Inside)
        {
            Damage(damage);
        }
    }
    
    public void DamageOutside(float damage)
    {
        if (!SphereMovement.Inside)
        {
            Damage(damage);
        }
    }

    /// <summary>
    /// A call while already invulnerable is ignored, so the window is not extended or restarted.
    /// </summary>
    public void MakeInvulnerable(float time)
    {
        if (Invulnerability)
        {
            return;
        }
        
        StartCoroutine(MakingInvulnerable(time));
    }
    
    private IEnumerator MakingInvulnerable(float duration)
    {
        Invulnerability = true;
        yield return new WaitForSeconds(duration);
        Invulnerability = false;
    }
}
