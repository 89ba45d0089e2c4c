/*
 * Types the intro Lines one character at a time into the shared StoryPlayer text. After each line
 * it waits in proportion to the line's length, and after the last line it hides the text and
 * disables itself. Start switches the component off, so the story plays only when something
 * enables it again. Each enable runs OnEnable, which restarts from the first line after
 * initialDelay seconds.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Story : MonoBehaviour
{
    public Text Target;

    public string[] Lines = new string[] {
        "Captain!",
        "They have us trapped",
        "Destory their ship to weaken them.",
        "Build your power by focusing on small ships first.",
        "[Space] or [LMB] to shot. [Mouse] to aim.",
        "Here they come"
    };

    public float initialDelay = 5;

    /// <summary>
    /// Seconds between characters.
    /// </summary>
    public float speed = 0.1f;
    /// <summary>
    /// Seconds of pause per character once a line is complete.
    /// </summary>
    public float beat = 0.1f;

    /// <summary>
    /// Time.time before which Update does nothing.
    /// </summary>
    public float _timeout;

    private StringBuilder s;

    private int _line;
    private int _char;

    void Start()
    {
        Target = StoryPlayer.Target;
        
        s = new StringBuilder();

        _timeout = Time.time + initialDelay;        
        
        Target.enabled = false;
        // Start runs after the first OnEnable, so the story begins switched off and waits to be
        // enabled.
        enabled = false;
    }

    private void OnEnable()
    {
        Target = StoryPlayer.Target;
        if (Target == null){ Debug.LogError($"Story player is null"); }

        s = new StringBuilder();
        _timeout = Time.time + initialDelay;
        _line = 0;
        _char = 0;
        Target.enabled = false;
    }

    

    // Update is called once per frame
    void Update()
    {
        // At most one step per speed seconds; each step either adds a character or ends a line.
        if (Time.time > _timeout)
        {
            _timeout = Time.time + speed;
        }
        else
        {
            return;
        }
        
        // _line only reaches Lines.Length after the pause that follows the last line, so the final
        // line stays on screen for its full beat.
        if (_line == Lines.Length)
        {
            s.Clear();
            Target.text = $"{s}";
            Target.enabled = false;
            enabled = false;
            return;
        }

        if (_char < Lines[_line].Length)
        {
            s.Append(Lines[_line][_char]);
            Target.text = $"{s}";

            Target.enabled = true;
            _char++;
        }
        else
        {
            // s still holds the whole line here, so the pause is beat × its length: an 8-character
            // line with beat 0.1 stays up for 0.8 s.
            _timeout = Time.time + (beat * s.Length);            
            s.Clear();
            if (_line < Lines.Length)
            {
                _line++;
            }
            _char = 0;
        }
    }
}
