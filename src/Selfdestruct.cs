/*
 * Destroys its GameObject DestroyAfter seconds after each enable, two by default.
 */
using UnityEngine;

public class Selfdestruct : MonoBehaviour
{
    public float DestroyAfter = 2;

    void OnEnable()
    {
        Destroy(gameObject, DestroyAfter);
    }
}
