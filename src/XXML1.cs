/*
 * Reads and writes level files: a head root whose first child is a level element with number,
 * size, pack and movescomp attributes, holding Obj0, Obj1 and so on, each with PosX, PosY, Tag and
 * Prototype. Writers reload the file, append and save, so CreateXml runs first and WriteLevel
 * before any WritePlayobject. Positions are stored as rounded cell indexes (x − 0.5) and read back
 * as cell centers (index + 0.5). Asset loaders parse a TextAsset unless Xlevel is set; then they
 * read the file at path.
 */
using System;
using System.Xml;
using UnityEngine;
using System.IO;
using System.Text;

public class XXML1 {
	//создание xml файла
	public static bool Xlevel = false;
	/// <summary>
	/// File that the asset loaders read instead of their asset while Xlevel is true.
	/// </summary>
	public static string path = Application.persistentDataPath+"/LevelX.xml";
    public static void CreateXml(string pathXml)
    {
        // Creates or overwrites the file with an empty head root.
        System.Xml.XmlTextWriter textWritter = new System.Xml.XmlTextWriter(pathXml, System.Text.Encoding.UTF8);
        textWritter.WriteStartDocument();
        textWritter.WriteStartElement("head");
        textWritter.WriteEndElement();
        textWritter.Close();
    }

    //запись элементов уровня
    public static void WriteLevel(string pathXml, int sizeLevel, int numberLevel, int numberPack)
    {
        // Adds a level element after any existing ones. Readers use the root's first child, so
        // only the first level written is ever read back.
        XmlDocument doc = new XmlDocument();
        // A null resolver keeps the parser from fetching external resources such as DTDs.
        doc.XmlResolver = null;
        doc.Load(pathXml);
        XmlNode child = doc.CreateElement("level");
        doc.DocumentElement.AppendChild(child);
        XmlAttribute attribute = doc.CreateAttribute("number");
        attribute.Value = numberLevel.ToString();
        child.Attributes.Append(attribute);
        attribute = doc.CreateAttribute("size");
        attribute.Value = sizeLevel.ToString();
        child.Attributes.Append(attribute);
		attribute = doc.CreateAttribute("pack");
        attribute.Value = numberPack.ToString();
		child.Attributes.Append(attribute);
		attribute = doc.CreateAttribute("movescomp");
        // Moves value is fixed at 50; LoadMinMovesAsset reads it back.
        attribute.Value = "50";
		child.Attributes.Append(attribute);
        doc.Save(pathXml);
    }

    //запись элемента объектов на карте
    public static void WritePlayobject(string pathXml, PlayObject playObject, int numberObject)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(pathXml);
        // Objects go under the root's first child, the level element from WriteLevel.
        XmlNode child = doc.DocumentElement.FirstChild;
        XmlNode child1 = doc.CreateElement("Obj" + numberObject);
        child.AppendChild(child1);

        XmlNode child2 = doc.CreateElement("PosX");
		// Example: Pos.x 3.5 gives Round(3.0) = 3, and 3.9 gives Round(3.4) = 3; LoadPlayObject
		// reads 3 back as 3.5.
		child2.InnerText = Mathf.Round(playObject.Pos.x - 0.5f).ToString();
        child1.AppendChild(child2);

        XmlNode child3 = doc.CreateElement("PosY");
		child3.InnerText = Mathf.Round(playObject.Pos.y - 0.5f).ToString();
        child1.AppendChild(child3);

        XmlNode child4 = doc.CreateElement("Tag");
        child4.InnerText = playObject.Tag;
        child1.AppendChild(child4);

        XmlNode child5 = doc.CreateElement("Prototype");
        child5.InnerText = playObject.Prototype;
        child1.AppendChild(child5);

        doc.Save(pathXml);
    }

    //загрузить данные об уровне (max size)
    public static int LoadLevel(string pathXml)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(pathXml);
        // Level size is the size attribute of the root's first child.
        return Convert.ToInt32(doc.DocumentElement.FirstChild.Attributes.GetNamedItem("size").Value);
    }

    //загрузить данные об объектах
    public static PlayObject LoadPlayObject(string pathXml, int number)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(pathXml);
        PlayObject playObject = new PlayObject();
        // Searches the whole document and uses only the first match. Returning null when none
        // exists is how testxml's loop knows the objects have run out.
        XmlNodeList proto = doc.GetElementsByTagName("Obj" + number);
        if (proto.Count > 0)
        {
            XmlNode obj = proto[0];
            for (int i = 0; i < obj.ChildNodes.Count; i++)
            {
                // Unknown children are ignored, and missing fields keep the values a new
                // PlayObject has.
                switch (obj.ChildNodes[i].Name)
                {
                    case "PosX":
                        playObject.Pos.x = Convert.ToInt32(obj.ChildNodes[i].InnerText) + 0.5f;
                        break;
                    case "PosY":
                        playObject.Pos.y = Convert.ToInt32(obj.ChildNodes[i].InnerText) + 0.5f;
                        break;
                    case "Tag":
                        playObject.Tag = obj.ChildNodes[i].InnerText;
                        break;
                    case "Prototype":
                        playObject.Prototype = obj.ChildNodes[i].InnerText;
                        break;
                }
            }
            return playObject;
        }
        return null;
    }


    /// <summary>
    /// When Xlevel is set the asset is ignored and the file at path is read.
    /// </summary>
    public static int LoadLevelAsset(TextAsset asset)
    {
		if (Xlevel)
			return LoadLevel (path);
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(new StringReader (asset.text));
        return Convert.ToInt32(doc.DocumentElement.FirstChild.Attributes.GetNamedItem("size").Value);
    }

	public static int LoadMinMovesAsset(TextAsset asset)
	{
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		if (Xlevel)
			doc.Load(path);
		else
			doc.Load(new StringReader (asset.text));
		// Reads movescomp from the first level element, from the path file or the asset as Xlevel
		// selects.
		return Convert.ToInt32(doc.DocumentElement.FirstChild.Attributes.GetNamedItem("movescomp").Value);
	}

    /// <summary>
    /// Same parsing as LoadPlayObject, but from the asset's text unless Xlevel redirects to path.
    /// </summary>
    public static PlayObject LoadPlayObjectAsset(TextAsset asset, int number)
    {
		if (Xlevel)
			return LoadPlayObject (path, number);
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(new StringReader (asset.text));
        PlayObject playObject = new PlayObject();
        XmlNodeList proto = doc.GetElementsByTagName("Obj" + number);
        if (proto.Count > 0)
        {
            XmlNode obj = proto[0];
            for (int i = 0; i < obj.ChildNodes.Count; i++)
            {
                switch (obj.ChildNodes[i].Name)
                {
                    case "PosX":
                        playObject.Pos.x = Convert.ToInt32(obj.ChildNodes[i].InnerText) + 0.5f;
                        break;
                    case "PosY":
                        playObject.Pos.y = Convert.ToInt32(obj.ChildNodes[i].InnerText) + 0.5f;
                        break;
                    case "Tag":
                        playObject.Tag = obj.ChildNodes[i].InnerText;
                        break;
                    case "Prototype":
                        playObject.Prototype = obj.ChildNodes[i].InnerText;
                        break;
                }
            }
            return playObject;
        }
        return null;
    }
}
