/*
 * Editor-creatable asset storing a last group ID, a foldout flag and per-group level selections.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "LevelsHandlerConfiguration", menuName = "LevelsHandler/Create configuration")]
public class LevelsHandlerConfiguration : ScriptableObject
{
    public int lastGroupID;

    public bool foldOut;
    public List<LevelGroupConfiguration> groupConfigurations;
}
