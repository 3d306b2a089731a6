// Stand-in for the FairyGUI UI framework (FairyGUI): one component item of a package, with the
// description its objects are built from.
using FairyGUI.Utils;

namespace FairyGUI
{
    internal class PackageItem
    {
        public UIPackage owner;
        public string id;
        public string name;
        public string extension;
        public XML xml;

        public string url
        {
            get { return "ui://" + owner.id + id; }
        }
    }
}
