/*
 * Immutable record of an achievement's id, title and description, set once by the constructor.
 */
namespace Zenmeren.REPOArcade
{
    internal sealed class AchievementInfo
    {
        public readonly string Id;
        public readonly string Title;
        public readonly string Description;

        public AchievementInfo(string id, string title, string description)
        {
            Id = id;
            Title = title;
            Description = description;
        }
    }
}
