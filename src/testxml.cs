using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// Writes three level assets to fixed drive paths on Start. The paths only exist on a Windows
/// editor machine.
/// </summary>
public class testxml : MonoBehaviour {

	public TextAsset aaa1;
	public int number1;
	public TextAsset aaa2;
	public int number2;
	public TextAsset aaa3;
	public int number3;
	string path1 = @"D:/zLevel1.xml"; // файл в который записываем уровни
	string path2 = @"D:/zLevel2.xml";
	string path3 = @"D:/zLevel3.xml";
	// Use this for initialization
	void Start () {
		rewritelevel (path1,aaa1,number1);
		rewritelevel (path2,aaa2,number2);
		rewritelevel (path3,aaa3,number3);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Writes the asset's level to the file pathXml as level numberLevel: its size and pack, then
	/// its objects in order until there are no more.
	/// </summary>
	public void rewritelevel(string pathXml, TextAsset asset, int numberLevel)
	{
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(asset.text);
		int pack = Convert.ToInt32(doc.DocumentElement.FirstChild.Attributes.GetNamedItem("pack").Value);
		XXML1.CreateXml(pathXml);
		XXML1.WriteLevel(pathXml, XXML1.LoadLevelAsset(asset), numberLevel, pack);
		int i = 0;
		PlayObject play;
		while ((play = XXML1.LoadPlayObjectAsset(asset, i)) != null) {
			XXML1.WritePlayobject(pathXml, play, i);
			i++;
		}
	}
}
