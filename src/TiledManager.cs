/*
 * Lazily created singleton that holds the current TiledLevel, set by TiledLevel.Create, and
 * forwards tileset lookups to it.
 */
using UnityEngine;

public class TiledManager
{
    //---------- Singleton private attributes
    private static TiledManager instance = null;

    private TiledLevel managedLevel;

    //---------- Singleton accessor
    public static TiledManager Instance
    {
        get
        {
            if (instance == null)
            { 
                instance = new TiledManager();
            }
            return instance;
        }
    }

    public TiledLevel Level
    {
        get { return managedLevel; }
        set { managedLevel = value;  }
    }

    /// <summary>
    /// Throws if no level has been registered yet, or if the name is not a known tileset.
    /// </summary>
    public TiledTileset GetTileset(string name)
    {
        return managedLevel.GetTileset(name);
    }

    /// <summary>
    /// Searches map-level properties from the root map node and returns the first matching value,
    /// or null if none matches.
    /// </summary>
    public string ParseXmlProperty(XMLNode node, string name)
    {
        XMLNodeList propList = node.GetNodeList("map>0>properties>0>property");
        if (propList == null)
        {
            return null;
        }

        foreach (XMLNode propNode in propList)
        {
            string propName = propNode.GetValue("@name");
            if (propName == name)
            {
                return propNode.GetValue("@value");
            }
        }

        return null;
    }

}
