/*
 * A pooled bullet that flies along its up vector, damages any Health it touches and deactivates
 * when its lifetime runs out or it falls below y -14.
 */
using JetBrains.Annotations;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Projectile : MonoBehaviour
{
  public float Damage = 1f;
  public float Speed = 1f;
  public float Lifetime = 2f;
  public float MultiplierResponse = 1f;
  public GameObject DeathFxPrefab;

  float _endOfLife;

  [NotNull]
  Rigidbody2D _rigid;

  // Use this for initialization
  void Start()
  {
    _rigid = GetComponent<Rigidbody2D>();
  }

  void OnEnable()
  {
    // Set on every activation, so a reused projectile gets a full Lifetime again.
    _endOfLife = Time.time + Lifetime;
  }

  // Update is called once per frame
  void Update()
  {
    if (_endOfLife < Time.time)
    {
      transform.position = new Vector3(-1000f, -1000f, 0f);
      gameObject.SetActive(false);
    }

    if (transform.position.y < -14f)
    {
      _endOfLife = Time.time;
    }

    {
      var direction = transform.up*Speed*Time.deltaTime;
      transform.position += direction;
    }
  }

  private void OnTriggerEnter2D(Collider2D other)
  {
    var otherHealth = other.GetComponent(typeof (Health)) as Health;
    if (otherHealth != null)
    {
      // Damage grows with the room multiplier: Damage 1, Multiplier 2 and MultiplierResponse 1
      // deal 1 + 1×2×1 = 3.
      otherHealth.ReceiveDamage(Damage +  Damage *RoomManager.Singleton.Multiplier * MultiplierResponse);

      if (DeathFxPrefab != null)
      {
        var go = Instantiate(DeathFxPrefab);
        go.transform.position = transform.position;
        go.transform.rotation = transform.rotation;

        _endOfLife = Time.time;
      }
    }
  }
}
