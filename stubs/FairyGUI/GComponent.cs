// Stand-in for the FairyGUI UI framework (FairyGUI): a component holding its children in layout
// order; generated subclasses bind them by index in ConstructFromXML.
using System;
using System.Collections.Generic;
using FairyGUI.Utils;

namespace FairyGUI
{
    public class GComponent : GObject
    {
        private readonly List<GObject> _children = new List<GObject>();

        public GObject GetChildAt(int index)
        {
            if (index < 0 || index >= _children.Count)
                throw new ArgumentOutOfRangeException(nameof(index),
                    "Invalid child index " + index + ", " + name + " has " + _children.Count + " children");
            return _children[index];
        }

        /// <summary>
        /// Called once the children are in place, with the item's description.
        /// </summary>
        public virtual void ConstructFromXML(XML xml)
        {
        }

        internal void AddChild(GObject child)
        {
            _children.Add(child);
        }
    }
}
