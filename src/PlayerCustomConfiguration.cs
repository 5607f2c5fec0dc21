/*
 * Serializable list of named string properties, with a lookup by name.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerCustomConfiguration
{
    public List<PlayerCustomProperty> properties;

    /// <summary>
    /// Returns the first property whose name matches exactly. Returns null when the list is null or
    /// nothing matches.
    /// </summary>
    public PlayerCustomProperty GetProperty(string propertyName)
    {
        if (properties != null)
        {
            for (int i = 0; i < properties.Count; i++)
            {
                if (properties[i].propertyName == propertyName)
                {
                    return properties[i];
                }
            }
        }
        return null;
    }
}

[System.Serializable]
public class PlayerCustomProperty
{
    public string propertyName;
    public string propertyValue;
}
