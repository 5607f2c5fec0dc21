// The content Unity kept in scenes and assets (levels, stunts, outfit, weapons, equipment), read from data/*.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// Holds the game's JSON content in static tables that Load fills. The other methods build the
/// game's own objects from those tables, making new objects on each call.
/// </summary>
public static class Content
{
    /// <summary>
    /// One level as read from levels.json. gameType is the one field that LevelGroups does not copy
    /// into LevelInfo, so LevelScene reads it through Level(sceneName).
    /// </summary>
    public class LevelData
    {
        public int levelID;
        public string levelDisplayName;
        public string sceneName;
        public int price;
        public int[] rewards;
        public int difficutly;
        public LevelType levelType;
        public string[] levelTags;
        public string gameType;
    }

    /// <summary>
    /// A named group of levels. The order of the groups, and of the levels inside each group, fixes
    /// the scene numbers that GameHost gives the levels.
    /// </summary>
    public class GroupData
    {
        public string levelGroupName;
        public string levelGroupID;
        public List<LevelData> levels;
    }

    /// <summary>
    /// The top-level shape of levels.json: an object whose "groups" array Load unwraps.
    /// </summary>
    class LevelsFile
    {
        public List<GroupData> groups;
    }

    /// <summary>
    /// properties is matched to property names by position in OutfitTypes. An entry that is missing
    /// or past the end of the array counts as 0.
    /// </summary>
    public class OutfitItemJson
    {
        public string outfitItemName;
        public int price;
        public ItemPurchaseType purchaseType;
        public int adsAmount;
        public float[] properties;
    }

    public class OutfitTypeJson
    {
        public string typeName;
        public List<OutfitItemJson> items;
    }

    /// <summary>
    /// These tables are null until Load runs, so every accessor below must be called after it.
    /// GameHost.Start calls Load before it registers any scene.
    /// </summary>
    public static List<GroupData> Groups;
    public static List<StuntInfo> StuntData;
    public static List<OutfitTypeJson> OutfitData;
    public static List<WeaponMenuUnit> WeaponData;
    public static List<SpecialEquipmentMenuUnit> EquipmentData;

    /// <summary>
    /// IncludeFields is needed because these classes use public fields, which System.Text.Json
    /// skips by default. The string converter lets enum values be written by name, for example a
    /// LevelType, and numbers are still accepted. Property names here match case-sensitively.
    /// </summary>
    static readonly JsonSerializerOptions options = new JsonSerializerOptions
    {
        IncludeFields = true,
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>
    /// Resolved against the running assembly's folder, not the working directory, so it does not
    /// depend on where the process was started.
    /// </summary>
    public static string DataDir { get { return Path.Combine(AppContext.BaseDirectory, "data"); } }

    static T Read<T>(string file)
    {
        // A missing file throws FileNotFoundException, and malformed JSON throws JsonException.
        // Either exception passes up through Load to its caller.
        return JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(DataDir, file)), options);
    }

    /// <summary>
    /// The files are read one after another. If one throws, the tables read before it keep their
    /// new values and the tables after it keep their old ones.
    /// </summary>
    public static void Load()
    {
        Groups = Read<LevelsFile>("levels.json").groups;
        StuntData = Read<List<StuntInfo>>("stunts.json");
        OutfitData = Read<List<OutfitTypeJson>>("outfit.json");
        WeaponData = Read<List<WeaponMenuUnit>>("weapons.json");
        EquipmentData = Read<List<SpecialEquipmentMenuUnit>>("equipment.json");
    }

    /// <summary>
    /// Yields levels lazily, group by group in file order. GameHost numbers level scenes from 1 in
    /// this same order, and "load N" counts in it too.
    /// </summary>
    public static IEnumerable<LevelData> AllLevels()
    {
        foreach (GroupData g in Groups)
        {
            foreach (LevelData l in g.levels)
            {
                yield return l;
            }
        }
    }

    // Fresh game objects for the level table (buttons, graphics and roots are set by the scene).
    public static LevelsGroup[] LevelGroups()
    {
        // There is one LevelsGroup for each GroupData, at the same index.
        LevelsGroup[] result = new LevelsGroup[Groups.Count];
        for (int i = 0; i < Groups.Count; i++)
        {
            GroupData g = Groups[i];
            LevelsGroup group = new LevelsGroup
            {
                levelGroupName = g.levelGroupName,
                levelGroupID = g.levelGroupID,
                levels = new List<LevelInfo>(),
                graphics = new UnityEngine.UI.Graphic[0]
            };
            foreach (LevelData l in g.levels)
            {
                // A missing rewards array becomes a one-element array holding 0, and missing tags
                // become an empty array. Arrays that are present are passed on as they are.
                group.levels.Add(new LevelInfo
                {
                    levelID = l.levelID,
                    levelDisplayName = l.levelDisplayName,
                    sceneName = l.sceneName,
                    price = l.price,
                    rewards = l.rewards ?? new int[1],
                    difficutly = l.difficutly,
                    levelType = l.levelType,
                    levelTags = l.levelTags ?? new string[0]
                });
            }
            result[i] = group;
        }
        return result;
    }

    /// <summary>
    /// A linear search. On a duplicate scene name the first level in AllLevels order wins, and an
    /// unknown name gives null.
    /// </summary>
    public static LevelData Level(string sceneName)
    {
        foreach (LevelData l in AllLevels())
        {
            if (l.sceneName == sceneName) return l;
        }
        return null;
    }

    public static List<StuntInfo> Stunts()
    {
        List<StuntInfo> list = new List<StuntInfo>();
        foreach (StuntInfo s in StuntData)
        {
            // Only these four fields are copied. Any other StuntInfo fields on the new object keep
            // their defaults.
            list.Add(new StuntInfo { technicalStuntName = s.technicalStuntName, userStuntName = s.userStuntName, description = s.description, price = s.price });
        }
        return list;
    }

    public static List<string> WeaponNames()
    {
        List<string> names = new List<string>();
        foreach (WeaponMenuUnit w in WeaponData)
        {
            // The placeholder entry "none" is left out. All other names keep file order,
            // duplicates included.
            if (w.weaponName != "none") names.Add(w.weaponName);
        }
        return names;
    }

    // Item IDs are type index * 100 + index in the type; index 0 is the free default.
    public static List<OutfitItemTypeData> OutfitTypes()
    {
        List<OutfitItemTypeData> list = new List<OutfitItemTypeData>();
        // Every item gets one property for each of these names, in this order, whatever its JSON
        // supplies.
        string[] names = GameData.instance.outfitItemsPropertiesNames;
        for (int t = 0; t < OutfitData.Count; t++)
        {
            OutfitTypeJson type = OutfitData[t];
            OutfitItemData[] items = new OutfitItemData[type.items.Count];
            for (int i = 0; i < items.Length; i++)
            {
                OutfitItemJson j = type.items[i];
                OutfitItemData item = new OutfitItemData
                {
                    outfitItemID = t * 100 + i,
                    outfitItemName = j.outfitItemName,
                    price = j.price,
                    purchaseType = j.purchaseType,
                    adsAmount = j.adsAmount,
                    state = i == 0 ? OutfitItemPurchaseState.equiped : OutfitItemPurchaseState.locked
                };
                for (int p = 0; p < names.Length; p++)
                {
                    // For example, with three names and properties [0.5], the item gets 0.5, 0 and
                    // 0.
                    item.properties.Add(new OutfitSerializableFloatProperty(names[p], j.properties != null && p < j.properties.Length ? j.properties[p] : 0f));
                }
                items[i] = item;
            }
            // Both the equipped and the selected ID point to item 0 of the type, the one marked
            // equiped above.
            list.Add(new OutfitItemTypeData { typeName = type.typeName, typeID = t, equipedItemID = t * 100, selectedItemID = t * 100, itemsData = items });
        }
        return list;
    }

    public static List<WeaponMenuUnit> WeaponUnits()
    {
        List<WeaponMenuUnit> list = new List<WeaponMenuUnit>();
        foreach (WeaponMenuUnit w in WeaponData)
        {
            // Copies the five menu fields into a new unit, so changes a caller makes do not reach
            // WeaponData.
            list.Add(new WeaponMenuUnit { weaponName = w.weaponName, weaponDisplayName = w.weaponDisplayName, purchaseType = w.purchaseType, price = w.price, adsCount = w.adsCount });
        }
        return list;
    }

    public static List<SpecialEquipmentMenuUnit> EquipmentUnits()
    {
        List<SpecialEquipmentMenuUnit> list = new List<SpecialEquipmentMenuUnit>();
        foreach (SpecialEquipmentMenuUnit e in EquipmentData)
        {
            // Copies the five menu fields, as WeaponUnits does.
            list.Add(new SpecialEquipmentMenuUnit { equipmentName = e.equipmentName, equipmentDisplayName = e.equipmentDisplayName, purchaseType = e.purchaseType, price = e.price, adsCount = e.adsCount });
        }
        return list;
    }
}
