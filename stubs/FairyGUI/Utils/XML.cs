// Stand-in for the FairyGUI UI framework (FairyGUI.Utils): XML is a thin wrapper over one element
// of a package description, parsed with System.Xml.Linq.
using System.Collections.Generic;
using System.Xml.Linq;

namespace FairyGUI.Utils
{
    public class XML
    {
        internal readonly XElement element;

        internal XML(XElement element)
        {
            this.element = element;
        }

        public string name
        {
            get { return element.Name.LocalName; }
        }

        public string GetAttribute(string attrName)
        {
            return (string)element.Attribute(attrName);
        }

        internal IEnumerable<XML> Elements()
        {
            foreach (var child in element.Elements())
                yield return new XML(child);
        }
    }
}
