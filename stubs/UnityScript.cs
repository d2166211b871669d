// Stands in for UnityScript's runtime array (UnityScript.Lang.Array) and the XMLParser/XMLNode pair
// written in UnityScript that LocalizationScript reads its strings with. The parsing is real and is
// handed on to System.Xml. new XMLParser().Parse(text) gives a node for the document in which, for every
// element, the element's name maps to an Array of the child element nodes with that name, "@name" maps
// to the value of the attribute "name", and "_text" to the element's own text ("" when it has none).
// A missing key gives null. Text that is not well-formed XML logs an error and gives an empty node.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;

namespace UnityScript.Lang
{
    /// <summary> UnityScript's growable array of objects. </summary>
    public class Array
    {
        private readonly List<object> items = new List<object>();

        public object this[int index]
        {
            get { return items[index]; }
        }

        internal void Add(object item)
        {
            items.Add(item);
        }

        /// <summary> The items copied into a built-in array of the given element type. </summary>
        public System.Array ToBuiltin(Type type)
        {
            System.Array result = System.Array.CreateInstance(type, items.Count);
            for (int i = 0; i < items.Count; i++)
                result.SetValue(items[i], i);
            return result;
        }
    }
}

/// <summary> A parsed element: child element names, "@attribute" names and "_text" to their values. </summary>
public class XMLNode
{
    private readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public object this[string key]
    {
        get
        {
            object value;
            return key != null && values.TryGetValue(key, out value) ? value : null;
        }
    }

    internal void Set(string key, object value)
    {
        values[key] = value;
    }

    internal void AddChild(string name, XMLNode child)
    {
        UnityScript.Lang.Array children = this[name] as UnityScript.Lang.Array;
        if (children == null)
        {
            children = new UnityScript.Lang.Array();
            values[name] = children;
        }
        children.Add(child);
    }
}

public class XMLParser
{
    public XMLNode Parse(string content)
    {
        XMLNode root = new XMLNode();
        XmlDocument document = new XmlDocument();
        try
        {
            document.LoadXml(content ?? "");
        }
        catch (XmlException e)
        {
            Debug.LogError("XMLParser: " + e.Message);
            return root;
        }

        AddChildren(root, document);
        return root;
    }

    private static void AddChildren(XMLNode node, XmlNode source)
    {
        foreach (XmlNode child in source.ChildNodes)
        {
            if (child.NodeType == XmlNodeType.Element)
                node.AddChild(child.Name, ToNode((XmlElement)child));
        }
    }

    private static XMLNode ToNode(XmlElement element)
    {
        XMLNode node = new XMLNode();
        foreach (XmlAttribute attribute in element.Attributes)
            node.Set("@" + attribute.Name, attribute.Value);

        StringBuilder text = new StringBuilder();
        foreach (XmlNode child in element.ChildNodes)
        {
            if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA)
                text.Append(child.Value);
        }
        node.Set("_text", text.ToString());

        AddChildren(node, element);
        return node;
    }
}
