// Stand-in for EasyButtons, an editor add-on that draws inspector buttons: only its namespace is imported.
namespace EasyButtons
{
    public class ButtonAttribute : System.Attribute { }
}
