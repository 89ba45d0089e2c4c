/*
 * Pulses a sprite's RGB around the colour read at Start, each channel by its own sine wave scaled
 * by Range and random noise; alpha stays.
 */
using JetBrains.Annotations;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Flicker : MonoBehaviour
{
  [NotNull]
  public SpriteRenderer _sprite;

  private float _r;
  private float _g;
  private float _b;

  public float Range       = 0.1f;
  public float Rate        = 1.0f;
  public float Noise       = 0.1f;
  public float PhaseOffset = 12f;

  // Use this for initialization
  void Start()
  {
    _sprite = GetComponent<SpriteRenderer>();
    _r      = _sprite.color.r;
    _g      = _sprite.color.g;
    _b      = _sprite.color.b;
  }

  // Update is called once per frame
  void Update()
  {
    // At Rate 1 red turns 360 degrees (one cycle) a second; PhaseOffset 12 gives green 372 and
    // blue 384, so the channels drift apart. Noise 0.1 scales each swing by 0.9 to 1.
    var c = new Color(_r + Mathf.Sin(Time.time          * Rate * 360f * Mathf.Deg2Rad)                 * Range * Random.Range(1f - Noise, 1f),
                      _g + Mathf.Sin(Time.time          * Rate * (360f + PhaseOffset) * Mathf.Deg2Rad) * Range * Random.Range(1f - Noise, 1f),
                      _b + Mathf.Sin(Time.time          * Rate * (360f + (PhaseOffset * 2f)) * Mathf.Deg2Rad)          * Range * Random.Range(1f - Noise, 1f),
                      _sprite.color.a);

    _sprite.color = c;
  }
}
