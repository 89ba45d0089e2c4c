/*
 * Publishes the first instance's Text as the static Target that Story writes into.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class StoryPlayer : MonoBehaviour
{
    public static Text Target;    
   
    private void Awake()
    {
        if (Target == null)
        {
            Target = base.GetComponent<Text>();
        }
        else
        {
            // Later instances remove only this component; their GameObject and Text stay.
            Destroy(this);
        }
    }

    void Update()
    {
        
    }
}
