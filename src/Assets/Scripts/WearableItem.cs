/*
 * Holds what a wearable item grants: its own skills and, when it belongs to a set, the set's name
 * and set skills. The three-argument constructor makes an item outside any set, with a null set
 * name and an empty set-skill list. ItemSkill carries two strengths that Merge adds field by
 * field. AddIfNotExist appends to a list only when Contains finds no equal item already in it.
 */
using System.Collections.Generic;

// A sword or helmet the climber can buy and wear, with the skills it grants.
public class WearableItem
{
    public string Id { get; private set; }
    public string SlotName { get; private set; }
    public string SetName { get; private set; }
    public List<ISkill> Skills { get; private set; }
    public List<ISkill> SetSkills { get; private set; }

    public WearableItem(string id, string slotName, List<ISkill> skills)
        : this(id, slotName, skills, null, new List<ISkill>())
    {
    }

    public WearableItem(string id, string slotName, List<ISkill> skills, string setName, List<ISkill> setSkills)
    {
        Id = id;
        SlotName = slotName;
        Skills = skills;
        SetName = setName;
        SetSkills = setSkills;
    }
}

public interface ISkill
{
    string Id { get; }
}

// A skill of a wearable item; its degrees are the skill's strength (multiplier, amount or percent).
public class ItemSkill : ISkill
{
    public string Id { get; private set; }
    public int DegreeOfInfluence { get; private set; }
    public int DegreeOfInfluence1 { get; private set; }

    public ItemSkill(string id, int degreeOfInfluence, int degreeOfInfluence1)
    {
        Id = id;
        DegreeOfInfluence = degreeOfInfluence;
        DegreeOfInfluence1 = degreeOfInfluence1;
    }

    public ItemSkill Merge(ItemSkill other)
    {
        // Keeps this skill's Id and ignores other's, so merging strengths (2, 5) with (1, 3) gives
        // a skill with the same Id and strengths (3, 8).
        return new ItemSkill(Id, DegreeOfInfluence + other.DegreeOfInfluence, DegreeOfInfluence1 + other.DegreeOfInfluence1);
    }
}

public static class ListExtensions
{
    public static void AddIfNotExist<T>(this List<T> list, T item)
    {
        if (!list.Contains(item))
        {
            list.Add(item);
        }
    }
}
