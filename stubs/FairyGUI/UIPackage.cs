// Stand-in for the FairyGUI UI framework (FairyGUI): a package is read from "<path>.xml", a plain
// description written for this stand-in:
//   <package id="k5vyqumw" name="Common">
//     <component id="125l36" name="ButtonDefault" extension="Button">
//       <graph name="bg"/>
//       <text name="name" text="..."/>
//       <component name="icon" src="ui://<packageId><itemId>"/>
//     </component>
//   </package>
// Children are kept in order. A component child with a src is built from that item (in any added
// package), one without is an empty component.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
    public class UIPackage
    {
        private static readonly Dictionary<string, UIPackage> _packageInstById = new Dictionary<string, UIPackage>();
        private static readonly Dictionary<string, UIPackage> _packageInstByName = new Dictionary<string, UIPackage>();

        private readonly Dictionary<string, PackageItem> _itemsById = new Dictionary<string, PackageItem>();
        private readonly Dictionary<string, PackageItem> _itemsByName = new Dictionary<string, PackageItem>();

        public string id { get; private set; }
        public string name { get; private set; }

        public static UIPackage AddPackage(string assetPath)
        {
            // Reads a plain XML description here; FairyGUI loads the package's binary "_fui" asset
            // instead.
            string file = assetPath + ".xml";
            if (!File.Exists(file))
                throw new FileNotFoundException("FairyGUI: Cannot load ui package in '" + assetPath + "'", file);

            XElement root = XDocument.Load(file).Root;
            var pkg = new UIPackage
            {
                id = Required(root, "id", file),
                name = Required(root, "name", file)
            };
            foreach (XElement element in root.Elements("component"))
            {
                var item = new PackageItem
                {
                    owner = pkg,
                    id = Required(element, "id", file),
                    name = Required(element, "name", file),
                    extension = (string)element.Attribute("extension"),
                    xml = new XML(element)
                };
                pkg._itemsById[item.id] = item;
                pkg._itemsByName[item.name] = item;
            }

            lock (_packageInstById)
            {
                UIPackage added;
                if (_packageInstById.TryGetValue(pkg.id, out added))
                    return added;
                _packageInstById[pkg.id] = pkg;
                _packageInstByName[pkg.name] = pkg;
            }
            return pkg;
        }

        public static GObject CreateObject(string pkgName, string resName)
        {
            UIPackage pkg;
            lock (_packageInstById)
                _packageInstByName.TryGetValue(pkgName, out pkg);
            if (pkg == null)
            {
                Debug.LogError("FairyGUI: package not found - " + pkgName);
                return null;
            }

            PackageItem item;
            if (!pkg._itemsByName.TryGetValue(resName, out item))
            {
                Debug.LogError("FairyGUI: resource not found - " + resName + " in " + pkgName);
                return null;
            }
            return CreateObject(item);
        }

        private static GObject CreateObject(PackageItem item)
        {
            GComponent obj = UIObjectFactory.NewObject(item);
            obj.name = item.name;
            foreach (XML child in item.xml.Elements())
                obj.AddChild(CreateChild(item, child));
            obj.ConstructFromXML(item.xml);
            return obj;
        }

        private static GObject CreateChild(PackageItem owner, XML xml)
        {
            GObject child;
            switch (xml.name)
            {
                case "graph":
                    child = new GGraph();
                    break;
                case "text":
                    child = new GTextField { text = xml.GetAttribute("text") ?? string.Empty };
                    break;
                case "component":
                    string src = xml.GetAttribute("src");
                    if (src == null)
                    {
                        child = new GComponent();
                        break;
                    }
                    PackageItem item = GetItemByURL(src);
                    if (item == null)
                        throw new InvalidDataException("FairyGUI: " + owner.url + " (" + owner.name
                            + ") uses " + src + ", which no added package holds");
                    child = CreateObject(item);
                    break;
                default:
                    throw new InvalidDataException("FairyGUI: " + owner.url + " (" + owner.name
                        + ") has a child of unknown kind <" + xml.name + ">");
            }
            child.name = xml.GetAttribute("name") ?? string.Empty;
            return child;
        }

        /// <summary>
        /// "ui://" + package id (8 characters) + item id.
        /// </summary>
        private static PackageItem GetItemByURL(string url)
        {
            if (url == null || !url.StartsWith("ui://", StringComparison.Ordinal) || url.Length <= 13)
                return null;

            UIPackage pkg;
            lock (_packageInstById)
                _packageInstById.TryGetValue(url.Substring(5, 8), out pkg);
            PackageItem item = null;
            if (pkg != null)
                pkg._itemsById.TryGetValue(url.Substring(13), out item);
            return item;
        }

        private static string Required(XElement element, string attrName, string file)
        {
            string value = (string)element.Attribute(attrName);
            if (string.IsNullOrEmpty(value))
                throw new InvalidDataException("FairyGUI: <" + element.Name.LocalName + "> without "
                    + attrName + " in " + Path.GetFileName(file));
            return value;
        }
    }
}
