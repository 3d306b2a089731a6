// Stand-in for the FairyGUI UI framework (FairyGUI): the base of everything a package builds.
namespace FairyGUI
{
    public class GObject
    {
        public string name = string.Empty;
    }
}
