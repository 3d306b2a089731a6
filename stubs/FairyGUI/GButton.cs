// Stand-in for the FairyGUI UI framework (FairyGUI): the plain class of a button item.
namespace FairyGUI
{
    public class GButton : GComponent
    {
    }
}
