/*
 * In play and edit mode, fills the attached Text with its font's name, a sample passage and the
 * printable ASCII characters, and renames the GameObject after the font, so fonts can be compared
 * by eye.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[ExecuteInEditMode]
public class FontTest : MonoBehaviour
{
  public Text Text;

  // Use this for initialization
  void Start()
  {
    Text = GetComponent<Text>();
  }

  // Update is called once per frame
  void Update()
  {
    // Fetched each frame as well, so the field points at the attached Text even if it was
    // reassigned.
    Text = GetComponent<Text>();
    Text.text = string.Format("{0}/", Text.font.name) +
"Call me Ishmael. Some years ago- never mind how long precisely- having little or no money in my purse, and nothing particular to interest me on shore, I thought I would sail about a little and see the watery part of the world. It is a way I have of driving off the spleen and regulating the circulation. Whenever I find myself growing grim about the mouth; whenever it is a damp, drizzly November in my soul; whenever I find myself involuntarily pausing before coffin warehouses, and bringing up the rear of every funeral I meet; !\"#$%&'()*+,-./0123456789:;<=>?\n@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_\n`abcdefghijklmnopqrstuvwxyz{|}~\n";

    gameObject.name = string.Format("#{0}", Text.font.name);
  }
}
