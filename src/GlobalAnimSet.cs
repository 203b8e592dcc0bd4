/*
 * Maps alias names to animation names, filled in Awake from an optional XML asset. GetAnimName
 * returns the alias unchanged when no entry matches, and SetAnimName only rewrites existing
 * entries, changing every entry with that alias.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GlobalAnimData
{
	public string m_globalName;
	public string m_animName;
}

public class GlobalAnimSet : MonoBehaviour
{
	public string GetAnimName(string globalName)
	{
		// When an alias appears more than once, the first matching entry wins.
		foreach(GlobalAnimData data in m_animDataList)
		{
			if(data.m_globalName == globalName)
				return data.m_animName;
		}

		return globalName;
	}

	public void SetAnimName(string globalName, string animName)
	{
		foreach(GlobalAnimData data in m_animDataList)
		{
			if(data.m_globalName == globalName)
				data.m_animName = animName;
		}
	}

	void Awake()
	{
		if(m_xmlFile != null)
		{
			XMLNode xmlNode = XMLParser.Parse(m_xmlFile.text);
			
			XMLNodeList animations = xmlNode.GetNodeList("globalanims>0>animation");
			foreach(XMLNode animation in animations)
			{
				GlobalAnimData data = new GlobalAnimData();
				data.m_globalName = animation.GetValue("@alias");
				data.m_animName = animation.GetValue("@name");
				m_animDataList.Add(data);
			}
		}
	}

	public TextAsset m_xmlFile;

	private List<GlobalAnimData> m_animDataList = new List<GlobalAnimData>();
}
