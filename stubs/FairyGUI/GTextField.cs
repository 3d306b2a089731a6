// Stand-in for the FairyGUI UI framework (FairyGUI): a text, taken from the package description.
namespace FairyGUI
{
    public class GTextField : GObject
    {
        public string text { get; set; } = string.Empty;
    }
}
