/*
 * Immutable record of a cosmetic collection's id, name and description with bonus tickets and XP,
 * all set once by the constructor.
 */
namespace Zenmeren.REPOArcade
{
    internal sealed class CosmeticCollectionInfo
    {
        public readonly string Id;
        public readonly string Name;
        public readonly string Description;
        public readonly int BonusTickets;
        public readonly int BonusXp;

        public CosmeticCollectionInfo(
            string id,
            string name,
            string description,
            int bonusTickets,
            int bonusXp)
        {
            Id = id;
            Name = name;
            Description = description;
            BonusTickets = bonusTickets;
            BonusXp = bonusXp;
        }
    }
}
