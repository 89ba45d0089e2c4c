/*
 * Checks that a Story types its lines into the StoryPlayer target letter by letter after an
 * initial delay, then clears and hides the text and disables itself. Also checks that only the
 * first StoryPlayer becomes that target.
 */
using UnityEngine;
using Xunit;

public class StoryTests : SceneTest
{
    [Fact]
    public void StoryTypesEachLineThenHides()
    {
        var target = Add<StoryPlayer>("StoryPlayer").GetComponent<UnityEngine.UI.Text>();
        var story = Add<Story>("Story");
        story.Lines = new[] { "Hi", "Yo" };
        story.initialDelay = 1;
        story.speed = 0.1f;
        story.beat = 0.1f;
        // After a brief run the story is disabled, before it has typed anything.
        Run(0.05f);
        Assert.False(story.enabled);

        // RoomManager.Reset enables it.
        story.enabled = true;
        Run(0.9f);
        Assert.False(target.enabled);
        // The total of 0.9 + 0.12 passes the one-second initialDelay and shows "H"; at speed 0.1,
        // the next letter appears a tenth of a second later.
        Run(0.12f);
        Assert.True(target.enabled);
        Assert.Equal("H", target.text);
        Run(0.1f);
        Assert.Equal("Hi", target.text);
        Run(0.4f);
        Assert.Equal("Y", target.text);
        Run(1f);
        Assert.False(target.enabled);
        Assert.Equal("", target.text);
        Assert.False(story.enabled);
    }

    [Fact]
    public void OnlyTheFirstStoryPlayerIsTheTarget()
    {
        var first = Add<StoryPlayer>("First");
        var second = Add<StoryPlayer>("Second");
        Run(0.02f);
        Assert.Equal(first.GetComponent<UnityEngine.UI.Text>(), StoryPlayer.Target);
        // The second StoryPlayer component is destroyed, yet its Text stays on the object.
        Assert.True(second == null);
        Assert.NotNull(second.gameObject.GetComponent<UnityEngine.UI.Text>());
    }
}
