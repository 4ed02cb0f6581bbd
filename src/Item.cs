/*
 * Maps an XML item list onto objects with XmlSerializer. An ItemCollection root holds an Items
 * element whose Item children carry an id attribute and Attack, Defense and Mana elements.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

public class Item {
    [XmlAttribute("id")]
    public int id;
    [XmlElement("Attack")]
    public int attack;
    [XmlElement("Defense")]
    public int defense;
    [XmlElement("Mana")]
    public int mana;
}

[XmlRoot("ItemCollection")]
public class ItemContainer {
    [XmlArray("Items"), XmlArrayItem("Item")]
    public List<Item> items = new List<Item>();

    //Loads the item collection from an xml file
    public static ItemContainer Load(string path) {
        XmlSerializer serializer = new XmlSerializer(typeof(ItemContainer));
        Debug.Log("path" + path);
        ItemContainer container;
        XmlReaderSettings settings = new XmlReaderSettings();
        // The reader rejects any DTD and has no resolver, so no external resource is fetched while
        // parsing.
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        // FileMode.Open throws if the file does not exist. Both the stream and the reader are
        // closed when the block ends.
        using (FileStream stream = new FileStream(path, FileMode.Open))
        using (XmlReader reader = XmlReader.Create(stream, settings)) {
            container = serializer.Deserialize(reader) as ItemContainer;
        }
        return container;
    }
}
