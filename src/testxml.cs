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
	/// Writes the asset's level to the file pp as level nn: its size and pack, then its objects in
	/// order until there are no more.
	/// </summary>
	public void rewritelevel(string pp, TextAsset asd , int nn)
	{
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(asd.text);
		int pack = Convert.ToInt32(doc.DocumentElement.FirstChild.Attributes.GetNamedItem("pack").Value);
		XXML1.CreateXml(pp);
		XXML1.WriteLevel(pp, XXML1.LoadLevelAsset(asd), nn, pack);
		int i = 0;
		PlayObject play;
		while ((play = XXML1.LoadPlayObjectAsset(asd, i)) != null) {
			XXML1.WritePlayobject(pp, play, i);
			i++;
		}
	}
}
