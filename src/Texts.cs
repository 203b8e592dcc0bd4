/*
 * Loads a table of text ids to localised strings from a binary TextAsset and answers lookups by
 * id. The format is a 16-bit big-endian entry count, followed for each entry by a length-prefixed
 * id and a length-prefixed UTF-8 text. Other code reaches the instance through GetTexts, which
 * finds the GameObject named "Texts", so Create must have run and Load must have filled the map
 * before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;

public class Texts : MonoBehaviour
{
    private Dictionary<string, string> m_idToTextMap = new Dictionary<string, string>();

    public Texts()
    {
    }

    public static Texts Create()
    {
        GameObject go = new GameObject("Texts");

        return (Texts)go.AddComponent(typeof(Texts));
    }

   
    public static Texts GetTexts()
    {
        // The lookup is by name, so it finds the object that Create made and named "Texts".
        return (Texts)GameObject.Find("Texts").GetComponent("Texts");
    }
    public void Load(string filename)
    {
        TextAsset textAsset = Resources.Load(filename) as TextAsset;

        Stream stream = new MemoryStream(textAsset.bytes) ;
        BinaryReader oReader = new BinaryReader(stream);

        int count = ReadShort(oReader);

        // Reads exactly count entries. A file with fewer entries makes the reader run past the end
        // of the stream.
        while(count > 0)
        {
            int idLength = ReadShort(oReader);

            // idLength counts characters decoded by the reader's default UTF-8 encoding, not
            // bytes.
            char[] idChars = oReader.ReadChars ( idLength );

            string id = new String(idChars);

            int textBytesLength = ReadShort(oReader);

            // The text length is in bytes, and the bytes are decoded as UTF-8 below.
            byte[] textBytes = oReader.ReadBytes(textBytesLength);

            string text = Encoding.UTF8.GetString(textBytes);

            // A repeated id replaces the earlier text.
            m_idToTextMap[id] = text;
            
            count--;
        }

		oReader.Close();
		stream.Close(); 
    }

    int ReadShort(BinaryReader oReader)
    {
        // Reads big-endian. The bytes 0x01 and 0x2C give 256 + 44 = 300, and the maximum is 65535.
        return oReader.ReadByte() * 256  + oReader.ReadByte();
    }

    public string Get(int nId)
    {
        // Numeric ids are offset by two before the prefix is added, so Get(72) looks up "GS_74".
        nId += 2;
		string id = "GS_" + nId.ToString();
		return Get(id);        
    }

    public string Get(string id)
    {
        if (m_idToTextMap.ContainsKey(id))
        {
            return m_idToTextMap[id];
        }

        // A missing id is logged and returns an empty string instead of throwing.
        Debug.Log("ERROR: cant find text id: " + id);

        return string.Empty;
    }
}
