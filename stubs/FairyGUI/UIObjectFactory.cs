// Stand-in for the FairyGUI UI framework (FairyGUI): maps an item url to the class built for it.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public class UIObjectFactory
    {
        private static readonly Dictionary<string, Type> _packageItemExtensions = new Dictionary<string, Type>();

        public static void SetPackageItemExtension(string url, Type type)
        {
            if (url == null)
                throw new ArgumentNullException(nameof(url));
            lock (_packageItemExtensions)
                _packageItemExtensions[url] = type;
        }

        /// <summary>
        /// The registered class for the item's url, else the plain class the item says it is.
        /// </summary>
        internal static GComponent NewObject(PackageItem item)
        {
            Type type;
            lock (_packageItemExtensions)
                _packageItemExtensions.TryGetValue(item.url, out type);
            if (type != null)
                return (GComponent)Activator.CreateInstance(type);
            return item.extension == "Button" ? new GButton() : new GComponent();
        }
    }
}
