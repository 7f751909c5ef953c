/// <summary>
/// Declares a story panel sequence that adds nothing to StoryPanelSequence.
/// </summary>
public class StoryPanelIntroSequence : StoryPanelSequence
{
}
