/*
 * Tracks hit points for an object: damage lowers them and adds score, regeneration raises them
 * each frame up to MaxHp, and reaching zero counts a kill, spawns death effects and possibly loot,
 * and removes the object. It also drives an optional bar, a text readout and a short hit flash.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class Health : MonoBehaviour
{
  private       Rigidbody2D _rigid;
  private       Collider2D  _collider;

  public        GameObject  DeathFxPrefab;

  public        Image       Healthbar;
  public        Text        HealthText;

  public        GameObject  ReceiveDamageFX;
  public        float       CollisionDamage             = 1f;
  private       float       ReceiveDamageFXTimeout      = 0.1f;
  private       float       ReceiveDamageFXDeactivateAt = 0f;

  public        GameObject[] Loot;
  public        float LootProbability;

  public        float       CurrentHp;
  public        float       MaxHp;
  public        float       HpRegen                     = 1f;

  private       SpriteRenderer _sprite;

  // Use this for initialization
  void Start()
  {
    _collider = GetComponent<Collider2D>();
    _rigid    = GetComponent<Rigidbody2D>();
    _sprite = GetComponentInChildren<SpriteRenderer>();
  }

  void OnTriggerEnter2D(Collider2D other)
  {
    var projectile = other.GetComponent(typeof(Projectile));
    if (projectile != null)
    {

    }
  }

  /// <summary>
  /// Deals CollisionDamage to any overlapping Health on every physics step of the overlap, not once
  /// per contact.
  /// </summary>
  private void OnTriggerStay2D(Collider2D other)
  {
    Debug.Log("Collision!!");

    var otherHealth = other.GetComponent(typeof(Health)) as Health;
    if (otherHealth != null)
    {
      otherHealth.ReceiveDamage(CollisionDamage);
      Debug.Log("Damage!!");
    }
  }

  public void ReceiveDamage(float amount)
  {
    if (ReceiveDamageFX != null)
    {
      ReceiveDamageFXDeactivateAt = Time.time + ReceiveDamageFXTimeout;
      ReceiveDamageFX.SetActive(true);
    }

    CurrentHp -= amount;
    // Score is the amount truncated to int, so 0.9 damage scores nothing; a kill adds MaxHp on
    // top.
    RoomManager.Singleton.AddScore((int)amount);

    // Death comes when HP reaches zero.
    if (CurrentHp <= 0)
    {
      RoomManager.Singleton.EnemiesKilled += 1;
      RoomManager.Singleton.AddScore((int)MaxHp);
      Die();
    }
  }

  void Die()
  {
    if (DeathFxPrefab != null)
    {
      var go = Instantiate(DeathFxPrefab);
      go.transform.position = transform.position;
      go.transform.rotation = transform.rotation;

      // Loot is only rolled when a death effect prefab is set; the int Range upper bound is
      // excluded, so any element can be picked.
      if (Loot != null && UnityEngine.Random.Range(0f, 1f) < LootProbability)
      {
        var l = Instantiate(Loot[UnityEngine.Random.Range(0,Loot.Length)]);
        l.transform.position = transform.position;
        l.transform.rotation = Quaternion.identity;
      }
    }


    // Destruction is delayed 0.2 s, so collider and sprite are switched off at once to stop
    // further hits and hide the object meanwhile.
    Destroy(gameObject, 0.2f);

    _collider.enabled = false;
    _sprite.enabled = false;
  }


  // Update is called once per frame
  void Update()
  {
    // Bar width is the HP fraction: 5 of 10 HP scales x to 0.5.
    if (Healthbar != null)
      Healthbar.rectTransform.localScale = new Vector3(CurrentHp/MaxHp,
          Healthbar.rectTransform.localScale.y,
          Healthbar.rectTransform.localScale.z);

    if (HealthText != null)
      HealthText.text = string.Format("{0}", (int)(CurrentHp));

    if (ReceiveDamageFX != null && Time.time > ReceiveDamageFXDeactivateAt)
    {
      ReceiveDamageFX.SetActive(false);
    }

    CurrentHp += HpRegen * Time.deltaTime;
    CurrentHp = Math.Min(CurrentHp, MaxHp);

  }
}
