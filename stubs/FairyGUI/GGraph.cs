// Stand-in for the FairyGUI UI framework (FairyGUI): a plain shape, such as a background.
namespace FairyGUI
{
    public class GGraph : GObject
    {
    }
}
