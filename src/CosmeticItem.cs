/*
 * Immutable record of one cosmetic: id, name, category, description and cost, plus an unlock
 * requirement and collection id that default to null and a creator-only flag that defaults to
 * false, all set once by the constructor.
 */
namespace Zenmeren.REPOArcade
{
    internal sealed class CosmeticItem
    {
        public readonly string Id;
        public readonly string Name;
        public readonly string Category;
        public readonly string Description;
        public readonly int Cost;
        public readonly string UnlockRequirement;
        public readonly string CollectionId;
        public readonly bool CreatorOnly;

        public CosmeticItem(
            string id,
            string name,
            string category,
            string description,
            int cost,
            string unlockRequirement = null,
            string collectionId = null,
            bool creatorOnly = false)
        {
            Id = id;
            Name = name;
            Category = category;
            Description = description;
            Cost = cost;
            UnlockRequirement = unlockRequirement;
            CollectionId = collectionId;
            CreatorOnly = creatorOnly;
        }
    }
}
