/*
 * Declares a component type with no members or behaviour beyond its base.
 */
namespace privalia
{
    public class CFinger : Component
    {
    }
}
